/*
 * Loads a container's entity asynchronously. LoadEntity stores the character model and starts a
 * coroutine that holds a world loading lock and fetches an optional per-model entity controller
 * prefab from asset bundles. It then instantiates that prefab, or the serialized EntityPrefab, and
 * loads the visual model. IsEntityControllerLoaded turns true after creation but before the model
 * is ready, while the private fully-loaded flag is set only at the end, so a sleep request made
 * mid-load is applied when loading finishes.
 */
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AEntityContainer))]
public class EntityContainer_Loader : MonoBehaviour
{
    public BattleCharacterModel ModelCharacter { get; private set; }
    public bool IsSleeping { get; private set; }
    public EntityController EntityPrefab;

    public AEntityContainer EntityContainer { get; private set; }

    public int SpawnPointIndex { get; private set; }
    private Transform SpawnPoint;

    public bool IsEntityControllerLoaded { get; private set; }
    private bool IsEntityFullyLoaded { get; set; }

    /// <summary>
    /// Prefab found under the model's EntityController path; null falls back to EntityPrefab.
    /// </summary>
    private EntityController overrideEntityController = null;

    void Awake()
    {
        this.EntityContainer = this.GetComponent<AEntityContainer>();
    }

    public virtual Coroutine LoadEntity(BattleCharacterModel userCharacter)
    {
        this.ModelCharacter = userCharacter;

        return this.StartCoroutine(this.LoadEntity_IE());
    }

    /// <summary>
    /// Example: model_id 12 gives Models_Characters/12/12_BattleModel. Subclasses may override it
    /// to use another path.
    /// </summary>
    public virtual string GetModelPath(BattleCharacterModel model)
    {
        return string.Format("Models_Characters/{0}/{0}_BattleModel", model.model_id);
    }

    public void WakeUp()
    {
        // Acts only when asleep; the spawn FX plays only during battle and only when the entity
        // has an FX controller.
        if (this.IsSleeping)
        {
            this.IsSleeping = false;
            this.gameObject.SetActive(true);

            if (SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle == true
                && this.EntityContainer != null 
                && this.EntityContainer.Entity != null && this.EntityContainer.Entity.FXController != null)
            {
                this.EntityContainer.Entity.FXController.LaunchFX(ModelFXAttacher.FXIds.Spawn);
            }
        }
    }

    public void SetAsleep()
    {
        this.IsSleeping = true;
        // While still loading, the object stays active; LoadEntity_IE deactivates it at the end if
        // IsSleeping is still set.
        if (this.IsSleeping && this.IsEntityFullyLoaded)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void SetEntityToSpawnPoint()
    {
        // Does nothing until both the entity and a spawn point exist, which is why CreateEntity
        // repeats the warp.
        if (this.EntityContainer.Entity != null && this.SpawnPoint != null)
        {
            Vector3 spawnPointPos = this.SpawnPoint != null ? this.SpawnPoint.position : Vector3.zero;
            Vector3 spawnPointForward = this.SpawnPoint != null ? this.SpawnPoint.forward : Vector3.forward;

            this.EntityContainer.Entity.WarpToPosition(spawnPointPos, spawnPointForward);
        }
    }

    public void SetSpawnPoint(Transform spawnPoint, int spawnIndex)
    {
        this.SpawnPointIndex = spawnIndex;
        this.SpawnPoint = spawnPoint;

        this.SetEntityToSpawnPoint();
    }

    public void SetSpawnPoint(Transform spawnPoint)
    {
        this.SetSpawnPoint(spawnPoint, 0);
    }

    private IEnumerator LoadEntityController()
    {
        // Cleared first so that a missing or failed load falls back to EntityPrefab and not to an
        // earlier model's prefab.
        this.overrideEntityController = null;

        if (this.ModelCharacter != null)
        {
            // Example: model_id 12 gives Models_Characters/12/12_EntityController.
            string prefabPath = string.Format("Models_Characters/{0}/{0}_EntityController", this.ModelCharacter.model_id);

            AssetBundleLoadAssetOperation<GameObject> operation = AssetLoader.LoadAssetAsync<GameObject>(prefabPath);

            yield return operation;

            GameObject prefabObj = operation.GetAsset<GameObject>();

            if (prefabObj != null)
            {
                this.overrideEntityController = prefabObj.GetComponent<EntityController>();
            }
        }
    }

    protected virtual IEnumerator LoadEntity_IE()
    {
        // Add loading lock - Loading the entity takes time when using resources
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

        this.IsEntityFullyLoaded = false;
        this.IsEntityControllerLoaded = false;

        yield return this.StartCoroutine(this.LoadEntityController());

        // 1 - Entity
        // This takes 1 or 2 frames
        this.CreateEntity();

        // Once created, entity is flagged as LOADED
        // At this stage, some childs might not be LOADED yet
        this.IsEntityControllerLoaded = true;

        // Waits one frame after creation before the model load starts.
        yield return null;

        // 2 - Model
        // This takes way more time
        if (this.EntityContainer.Entity != null && this.EntityContainer.Entity.ModelLoader != null && this.ModelCharacter != null && this.ModelCharacter.model_id > 0)
        {
            string modelPath = this.GetModelPath(this.ModelCharacter);
            yield return this.EntityContainer.Entity.ModelLoader.LoadModelAtPath(modelPath);
        }
        else
        {
            Debug.LogError("ERROR loading entity");
        }

        // Once created, entity is flagged as LOADED
        // At this stage, all childs are LOADED

        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);

        if (this.IsSleeping)
        {
            this.gameObject.SetActive(false);
        }

        this.IsEntityFullyLoaded = true;
    }

    private EntityController GetEntityControllerPrefab()
    {
        return this.overrideEntityController != null ? this.overrideEntityController : this.EntityPrefab;
    }

    protected virtual void CreateEntity()
    {
        EntityController entityPrefab = this.GetEntityControllerPrefab();
        if (entityPrefab != null)
        {
            var entityObj = GameObject.Instantiate(entityPrefab.gameObject) as GameObject;
            // Parented without keeping its world position, so the entity sits at the loader's
            // local origin until it is warped.
            entityObj.transform.SetParent(this.transform, false);
            EntityController entity = entityObj.GetComponent<EntityController>();

            // NEW : At entity creation, set container as OWNER
            // Don't link to controller yet
            // Allow to Use component OnAwake
            entity.SetContainer(this.EntityContainer);
            entity.SetModelCharacter(ModelCharacter);

            // Now set as OWNER
            this.EntityContainer.SetEntity(entity);

            // Warps again here because SetSpawnPoint may have run before the entity existed.
            this.SetEntityToSpawnPoint();
        }
    }
}
