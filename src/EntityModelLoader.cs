using UnityEngine;
using System;
using System.Collections;

public class EntityModelLoader: MonoBehaviour
{
    public bool IsLoaded { get { return LoadedModel != null; } }
    public event Action<ModelInfos> OnModelLoaded;
    public ModelInfos ModelInfos { get; protected set; }
    public GameObject LoadedModel { get; protected set; }
    public GameObject LoadedDeadModel { get; protected set; }

    /// <summary>
    /// A handler added after loading runs at once, so subscribers get the model info whether they
    /// subscribe before or after the load.
    /// </summary>
    public void AddModelLoadedEvent(Action<ModelInfos> newLoadedModelEvent)
    {
        //Add it to the loaded model event stream
        OnModelLoaded += newLoadedModelEvent;

        //If the model is already loaded than execute that function immediately
        if (IsLoaded)
            newLoadedModelEvent(ModelInfos);
    }

    public void RemoveModelLoadedEvent(Action<ModelInfos> loadedModelEvent)
    {
        //Remove it from the loaded model event stream
        OnModelLoaded -= loadedModelEvent;
    }

    public virtual Coroutine LoadModelAtPath(string modelPath)
    {
        return StartCoroutine(LoadModel(modelPath));
    }

    protected virtual IEnumerator LoadModel(string modelPath)
    {
        // The loading lock is released after loading whether or not the model was found, so
        // callers waiting on WorldManager are not blocked by a failed path.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
        AssetBundleLoadAssetOperation<GameObject> loadOperation = AssetLoader.LoadAssetAsync<GameObject>(modelPath);
        yield return loadOperation;

        LoadedModel = AssetLoader.CloneAssetFromAsyncOp<GameObject>(loadOperation);
        if (LoadedModel != null)
        {
            //Place the model in the correct spots
            LoadedModel.transform.parent = transform;
            LoadedModel.transform.localPosition = Vector3.zero;
            LoadedModel.transform.localRotation = Quaternion.identity;
            // ModelInfos may be null when the prefab lacks the component; the dead model and the
            // turn speeds read elsewhere then depend on that.
            ModelInfos = LoadedModel.GetComponent<ModelInfos>();
            if (ModelInfos != null)
                ModelInfos.Initialize(); //Initialize the loaded model

            PostModelLoading();
        }
        else
        {
            Debug.LogError("Couldn't load character at : " + modelPath);
        }

        //Let World manager know that this entity is done loading
        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
    }

    private void PostModelLoading()
    {
        //Initialize the loaded dead model
        if (ModelInfos != null && ModelInfos.DeadModel != null)
        {
            // The dead body is built now and kept inactive, so it is ready to be shown later
            // without loading.
            LoadedDeadModel = (GameObject)Instantiate(ModelInfos.DeadModel);
            LoadedDeadModel.transform.SetParent(transform, false);
            LoadedDeadModel.SetActive(false);
        }

        //Set the layer of the entity and all its children to be the same
        if (LoadedModel != null)
        {
            // Layers are copied from this entity so the model and dead model fall under the same
            // collision and culling rules.
            LoadedModel.SetLayerRecursively(gameObject.layer);
        }
        if (LoadedDeadModel != null)
        {
            LoadedDeadModel.SetLayerRecursively(gameObject.layer);
        }

        // Listeners fire only after both models are placed and layered; on a failed load they
        // never fire.
        fireModelLoadedEvent(ModelInfos);
    }
    protected void fireModelLoadedEvent(ModelInfos modelInfos)
    {
        if (OnModelLoaded != null)
        {
            OnModelLoaded(modelInfos);
        }
    }
}
