/*
 * Loads character home models asynchronously into given holders and tracks each one by an integer
 * handle. LoadModel registers an empty entry and returns its handle at once; the coroutine fills
 * in the model when the asset arrives. UnloadModel and SetModelVisible therefore work before or
 * after loading ends: an unload during loading removes the entry so no clone is made, and a
 * visibility change is stored and applied when the model is spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainSceneModelLoader : MonoBehaviour
{
	private int _instanceID = 0;
	private int NewInstanceID
	{
		get
		{
			// Handles start at 1; when the increment reaches int.MaxValue, the value returned is 0
			// and counting starts again.
			_instanceID++;
			if (_instanceID >= int.MaxValue)
			{
				_instanceID = 0;
			}
			return _instanceID;
		}
	}

	private class ModelInstance
	{
		public GameObject Model = null;
		public bool IsVisible = true;
	}

	private Dictionary<int, ModelInstance> ModelsForInstanceIDs = new Dictionary<int, ModelInstance>();

	public int LoadModel(Transform modelHolder, int modelID)
	{
		int modelInstanceID = NewInstanceID;
		// Registering before the load starts makes the handle valid for the other calls straight
		// away.
		ModelsForInstanceIDs.Add(modelInstanceID, new ModelInstance());
		StartCoroutine(Load3DModel_IE(modelHolder, modelInstanceID, modelID));
		return modelInstanceID;
	}

	public bool UnloadModel(int modelInstanceID)
	{
		ModelInstance modelInstance = null;

		bool foundInstance = ModelsForInstanceIDs.TryGetValue(modelInstanceID, out modelInstance);
		if (foundInstance && modelInstance != null)
		{
			if (modelInstance.Model != null)
			{
				modelInstance.Model.gameObject.SetActive(false);
				Destroy(modelInstance.Model);
			}

			ModelsForInstanceIDs.Remove(modelInstanceID);
		}

		// Returns true for any registered handle, even if its model had not finished loading.
		return foundInstance;
	}

	private IEnumerator Load3DModel_IE(Transform modelHolder, int instanceID, int modelID)
	{

        // For example, modelID 105 gives "Models_Characters/105/105_HomeModel".
        string modelPath = string.Format("Models_Characters/{0}/{0}_HomeModel", modelID); 
		var op = AssetLoader.LoadAssetAsync<GameObject>(modelPath);
		yield return op;

		// Validate ModelInstance exists.
		if (!ModelsForInstanceIDs.ContainsKey(instanceID))
		{
			// Abort creation.
			yield break;
		}

		// The handle is checked again after the wait because UnloadModel may have removed it
		// during loading.
		GameObject newModel = AssetLoader.CloneAssetFromAsyncOp<GameObject>(op);
		if (newModel != null)
		{
			// Set to follow scrollview
			newModel.transform.SetParent(modelHolder, false);

			// Layer
			newModel.SetLayerRecursively(modelHolder.gameObject.layer);

			// Set reference
			ModelsForInstanceIDs[instanceID].Model = newModel;

			// Set visibility
			newModel.SetActive(ModelsForInstanceIDs[instanceID].IsVisible);
		}
	}
	public void SetModelVisible( int modelInstanceID, bool visible )
	{
		ModelInstance modelInstance = null;

		bool foundInstance = ModelsForInstanceIDs.TryGetValue(modelInstanceID, out modelInstance);
		if (foundInstance && modelInstance != null)
		{
			modelInstance.IsVisible = visible;
			if (modelInstance.Model != null)
			{
				modelInstance.Model.gameObject.SetActive(visible);
			}
		}
	}
}
