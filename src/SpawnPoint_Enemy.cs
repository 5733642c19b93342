using UnityEngine;
using System.Collections;

/// <summary>
/// Where an enemy of the map appears (master only). Preload loads the enemy asleep at the point;
/// Spawn wakes it, loading it first when it was not preloaded. ModelId is the enemy master's id.
/// </summary>
public class SpawnPoint_Enemy : ASpawnPoint
{
	public int ModelId;
	public bool IsEssential = true;
	public bool SpawnOnInit = true;

	/// <summary>
	/// The loaded enemy, null before Preload or Spawn
	/// </summary>
	public AEntityContainer Enemy { get; private set; }

	/// <summary>
	/// True once Spawn has been called
	/// </summary>
	public bool IsSpawned { get; private set; }

	/// <summary>
	/// False when no enemy is set on the point
	/// </summary>
	public bool IsSpawnDataValid
	{
		get { return ModelId > 0; }
	}

	private EntityLoadOperation loadOperation;

	/// <summary>
	/// Loads the enemy asleep; yield on the result to wait for the load. Null on clients or when
	/// the point has no valid enemy.
	/// </summary>
	public EntityLoadOperation Preload()
	{
		if (loadOperation == null && IsSpawnDataValid && NetworkManager.IsMasterClient)
		{
			loadOperation = SimpleSingleton<EnemyLoader>.GetInstance.SpawnEnemy(this);
			if (loadOperation != null)
			{
				Enemy = loadOperation.GetResult();
			}
		}
		return loadOperation;
	}

	/// <summary>
	/// Spawns once: wakes the preloaded enemy, or loads it and wakes it when loaded.
	/// </summary>
	public void Spawn()
	{
		if (IsSpawned || !IsSpawnDataValid)
		{
			return;
		}
		IsSpawned = true;

		if (Preload() != null)
		{
			SimpleSingleton<EnemyLoader>.GetInstance.StartCoroutine(Activate_IE());
		}
	}

	private IEnumerator Activate_IE()
	{
		yield return loadOperation;

		if (Enemy != null)
		{
			SimpleSingleton<EnemyLoader>.GetInstance.ActivateEnemy(Enemy);
		}
	}
}
