/*
 * Tracks enemy containers in three lists: sleeping enemies that are spawned but not yet active,
 * active Enemies, and the essential subset of active enemies. Enemies enter through
 * AddSleepingEnemy, which moves them to layer 11 and ties their death to OnDeactivateEnemy.
 * ActivateEnemy then moves them to the active lists and wakes them. Spawn points are collected
 * again on each map load, so IsEssentialEnemyRemaining can also count essential points that have
 * not spawned yet. Preloading and initial spawning happen only on the master client, while
 * DestroyEnemy and Clear remove entries from all three lists and destroy the GameObjects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EnemyManager : SimpleSingleton<EnemyManager>
{
	public List<AEntityContainer>          Enemies         = new List<AEntityContainer>();
	public List<AEntityContainer>          EssentialEnemies = new List<AEntityContainer>();
	public List<AEntityContainer>          SleepingEnemies = new List<AEntityContainer>();

	public System.Action<AEntityContainer>       OnInitializeEnemy;
	public System.Action<AEntityContainer>         OnActivateEnemy;
	public System.Action<AEntityContainer>        OnDeactivateEnemy;

	private List<SpawnPoint_Enemy> EnemySpawnPoints = new List<SpawnPoint_Enemy>();

	protected override void Awake()
	{
		base.Awake();

		SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded += GetInstance_OnMapLoaded;
        // Also called directly, so spawn points already in the scene are collected without waiting
        // for the next map-load event.
        GetInstance_OnMapLoaded();
    }

    private void GetInstance_OnMapLoaded()
    {
		EnemySpawnPoints.Clear();
		EnemySpawnPoints.AddRange(FindObjectsOfType<SpawnPoint_Enemy>());
    }

    /// <summary>
    /// Returns false when the enemy is already sleeping. The layer change happens before that
    /// check, so it applies in both cases.
    /// </summary>
    public bool AddSleepingEnemy(AEntityContainer enemy)
	{
		bool added = false;

		enemy.gameObject.SetLayerRecursively(11);

		// Registering only on the first add keeps the death handler from being attached twice to
		// the same enemy.
		if(SleepingEnemies.Contains(enemy) == false)
		{
			SleepingEnemies.Add(enemy);

			// Its death reports it defeated.
			if(enemy.Entity != null)
			{
				enemy.Entity.DeathController.OnDeath += () => SetEnemyDefeated(enemy);
			}

			if(OnInitializeEnemy != null)
			{
				OnInitializeEnemy(enemy);
			}

			added = true;
		}

		return added;
	}

	public bool ActivateEnemy(AEntityContainer enemy)
	{
		bool activated = false;

		// Succeeds only for an enemy that is sleeping and not already active, so a repeated call
		// returns false without raising OnActivateEnemy.
		if(SleepingEnemies.Contains(enemy) && Enemies.Contains(enemy) == false)
		{
			SleepingEnemies.Remove(enemy);
			Enemies.Add(enemy);

			// Reads the EntityContainer_Enemy component that EnemyLoader adds at spawn.
			if(enemy.GetComponent<EntityContainer_Enemy>().IsEssential)
			{
				EssentialEnemies.Add(enemy);
			}

			enemy.Loader.WakeUp();

			if(OnActivateEnemy != null)
			{
				OnActivateEnemy(enemy);
			}

			activated = true;
		}

		return activated;
	}

	/// <summary>
	/// Yields on each spawn point's Preload in turn, so the points preload one after another rather
	/// than in parallel.
	/// </summary>
	public IEnumerator PreloadEnemies_IE()
	{
		if(NetworkManager.IsMasterClient)
		{
			SpawnPoint_Enemy[] enemies = FindObjectsOfType<SpawnPoint_Enemy>();
			for(int i = 0; i < enemies.Length; i++)
			{		
				yield return enemies[i].Preload();				
			}
		}
	}

	public void SpawnInitEnemies()
	{
		if(NetworkManager.IsMasterClient)
		{
			SpawnPoint_Enemy[] enemies = FindObjectsOfType<SpawnPoint_Enemy>();
			for(int i = 0; i < enemies.Length; i++)
			{
				if(enemies[i].SpawnOnInit)
				{
					enemies[i].Spawn();
				}
			}
		}
	}

	/// <summary>
	/// Only raises OnDeactivateEnemy. The enemy stays in its lists until DestroyEnemy removes it.
	/// </summary>
	public void SetEnemyDefeated(AEntityContainer enemy)
	{
		if(OnDeactivateEnemy != null)
		{
			OnDeactivateEnemy(enemy);
		}
	}


	public bool DestroyEnemy(AEntityContainer enemy)
	{
		if(enemy != null)
		{
			if(Enemies.Contains(enemy))
			{
				Enemies.Remove(enemy);
			}


			if(EssentialEnemies.Contains(enemy))
			{
				EssentialEnemies.Remove(enemy);
			}

			if(SleepingEnemies.Contains(enemy))
			{
				SleepingEnemies.Remove(enemy);
			}

			GameObject.Destroy(enemy.gameObject);

			return true;
		}

		return false;
	}


	/// <summary>
	/// Compares squared distances. A distance of -1 means nothing has been found yet, and invalid
	/// entries are skipped, so the result is null when no entry is valid. Example: valid entries at
	/// squared distances 9 and 4 return the second one.
	/// </summary>
	private EntityController GetClosestEntityFromPos(Vector3 position, List<AEntityContainer> list)
	{
		EntityController result = null;
		float distance = -1f;

		for (int i = 0; i < list.Count; i++)
		{
			if (!list[i].IsValid())
			{
				continue;
			}

			float tmpDistance = (list[i].Entity.LocalTransform.position - position).sqrMagnitude;

			if (distance < 0 || tmpDistance < distance)
			{
				distance = tmpDistance;
				result = list[i].Entity;
			}
		}

		return result;
	}

	public EntityController GetClosestEnemyFromPos(Vector3 position)
	{
		return GetClosestEntityFromPos(position, Enemies);
	}

	public EntityController GetClosestEssentialEnemyFromPos(Vector3 position)
	{
		return GetClosestEntityFromPos(position, EssentialEnemies);
	}


	/// <summary>
	/// True while any tracked essential enemy is still valid, or while an essential spawn point has
	/// not spawned yet.
	/// </summary>
	public bool IsEssentialEnemyRemaining()
	{
		if (EssentialEnemies.Exists(x => x.IsValid()))
		{
			return true;
		}

		return EnemySpawnPoints.Exists(x => x.IsEssential && !x.IsSpawned);
	}


	public void Clear()
	{
		// Always removes index 0 because DestroyEnemy takes the entry out of the list. The loop
		// ends when the list is empty.
		while(Enemies.Count > 0)
		{
			DestroyEnemy(Enemies[0]);
		}

		while(SleepingEnemies.Count > 0)
		{
			DestroyEnemy(SleepingEnemies[0]);
		}

		Enemies.Clear();
	}



}
