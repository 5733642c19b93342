/*
 * Spawns enemy entity containers and wraps their asynchronous loading in operations that a
 * coroutine can yield on. The model-based SpawnEnemy instantiates the container prefab under
 * EnemyHolder, marks it as a villain, puts it to sleep and starts loading. It returns an operation
 * that completes once the entity controller has loaded. The spawn-point overload works only on the
 * master client and adds a post-load step: it sets the spawn point, switches the enemy to AI,
 * registers it as sleeping and broadcasts it. That overload returns an operation that completes
 * only after this step. ActivateEnemy wakes a sleeping enemy on the master and broadcasts the
 * activation.
 */
using UnityEngine;
using System.Collections;

using Models;


/// <summary>
/// This is a yieldable wait: a coroutine yielding it is resumed while MoveNext returns true, that
/// is, until IsDone becomes true.
/// </summary>
public class EntityLoadOperation : IEnumerator
{
    private EntityContainer result;

    public EntityLoadOperation(EntityContainer container)
    {
        this.result = container;
    }

    public virtual EntityContainer GetResult()
    {
        return this.result;
    }

    public virtual bool IsDone()
    {
        return this.result.Loader.IsEntityControllerLoaded;
    }

	#region IEnumerator implementation
	/// <summary>
	/// True means the operation is still waiting. Current stays null because no value is produced
	/// per step.
	/// </summary>
	public bool MoveNext()
	{
		return !IsDone();
	}

	public void Reset(){}

	public object Current {
		get
		{
			return null;
		}
	}
	#endregion
}

/// <summary>
/// Completes only when the load has finished and SetInitialized has been called, so callers also
/// wait for the post-spawn setup.
/// </summary>
public class EntityLoadOperationEx : EntityLoadOperation
{
    private bool isInitialized = false;
    public EntityLoadOperationEx(EntityContainer container) : base(container)
    {

    }

    public void SetInitialized()
    {
        this.isInitialized = true;
    }

    public override bool IsDone()
    {
        return base.IsDone() && this.isInitialized;
    }
}

public class EnemyLoader : SimpleSingleton<EnemyLoader>
{
	public AEntityContainer         EnemyEntityContainerPrefab;
	public Transform EnemyHolder;


	/// <summary>
	/// Returns at once after starting the load. The returned operation reports when the controller
	/// has finished loading.
	/// </summary>
	public EntityLoadOperation SpawnEnemy(BattleCharacterModel enemyCharacter, bool isEssential)
	{
		GameObject entityContainerPrefab = GameObject.Instantiate(EnemyEntityContainerPrefab.gameObject) as GameObject;
		entityContainerPrefab.transform.SetParent(EnemyHolder);

		EntityContainer entityContainer = entityContainerPrefab.GetComponent<EntityContainer>();

		EntityContainer_Enemy entityContainer_Enemy = entityContainerPrefab.AddMissingComponent<EntityContainer_Enemy>();
		// The essential flag is read later by EnemyManager.ActivateEnemy and by
		// NetworkEnemyLoader.BroadcastEntity.
		entityContainer_Enemy.SetEssential(isEssential);


		entityContainer.SetFaction(AEntityContainer.Factions.Villains);

		// The enemy is put to sleep before loading and stays inactive until
		// EnemyManager.ActivateEnemy calls WakeUp.
		entityContainer.Loader.SetAsleep();
		entityContainer.Loader.LoadEntity(enemyCharacter);

		EntityLoadOperation entityLoadOp = new EntityLoadOperation(entityContainer);

		return entityLoadOp;
	}

	/// <summary>
	/// Waits for the internal load and then marks the outer operation initialized, even when no
	/// container came back, so that operation is not left pending on this step.
	/// </summary>
	private IEnumerator PostSpawnEnemy_IE(EntityLoadOperation entityLoadOpInternal, EntityLoadOperationEx entityLoadOp, ASpawnPoint spawnPoint)
	{
		yield return entityLoadOpInternal;

		EntityContainer entityContainer = entityLoadOpInternal.GetResult();
		if(entityContainer != null)
		{
			entityContainer.Loader.SetSpawnPoint(spawnPoint.transform);

			entityContainer.Input.SetAsAI();

			SimpleSingleton<EnemyManager>.GetInstance.AddSleepingEnemy(entityContainer);

			SimpleSingleton<NetworkEnemyLoader>.GetInstance.BroadcastEntity(entityContainer);
		}

        entityLoadOp.SetInitialized();

        yield break;
    }

    /// <summary>
    /// Returns null on non-master clients and when no enemy model exists for the spawn point's
    /// ModelId. The level defaults to 1 when there is no quest model or no selected quest.
    /// </summary>
    public EntityLoadOperation SpawnEnemy(SpawnPoint_Enemy spawnPoint)
	{
		if(NetworkManager.IsMasterClient == false)
		{
			return null;
		}

	    
		EntityLoadOperationEx entityLoadOp = null;

		int level = 1;
		if(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			level = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.level;
		}

		BattleCharacterModel enemyCharacterModel = MasterData_Enemies.GetBattleEnemyModel(spawnPoint.ModelId, level);
		if (enemyCharacterModel != null)
		{
			EntityLoadOperation entityLoadOpInternal = SpawnEnemy(enemyCharacterModel, spawnPoint.IsEssential);

            // The outer operation wraps the same container but also waits for PostSpawnEnemy_IE to
            // finish.
            entityLoadOp = new EntityLoadOperationEx(entityLoadOpInternal.GetResult());

            this.StartCoroutine(PostSpawnEnemy_IE(entityLoadOpInternal, entityLoadOp, spawnPoint));
		}
		else
		{
			Debug.LogError("No enemy character model for ID : " + spawnPoint.ModelId + " on map : " + SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapName);
		}

        return entityLoadOp;
	}


	/// <summary>
	/// Broadcasts only when EnemyManager actually moved the enemy from sleeping to active, so a
	/// repeated call sends nothing.
	/// </summary>
	public void ActivateEnemy(AEntityContainer entityContainer)
	{
		if(!NetworkManager.IsMasterClient)
		{
			return;
		}

		bool isActivated = SimpleSingleton<EnemyManager>.GetInstance.ActivateEnemy(entityContainer);
		if(isActivated)
		{
			SimpleSingleton<NetworkEnemyLoader>.GetInstance.BroadcastEntityActivation(entityContainer);
		}
	}

}
