/*
 * Wraps Resources loading with static per-path caches for single assets and for asset arrays. It
 * also adds cloning, async loading and a way to force material textures into video memory. The
 * caches live until ClearAssets empties them and asks Unity to unload assets that nothing
 * references.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResourceLoader
{
	private static Dictionary<string, UnityEngine.Object> CachedObjects = new Dictionary<string, UnityEngine.Object>();
	private static Dictionary<string, UnityEngine.Object[]> CachedObjectLists = new Dictionary<string, UnityEngine.Object[]>();

	public static void UploadObjectToVRAM(GameObject obj)
	{
		int texWidth = 0;
		// get renderers
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers)
		{
			// get materials
			foreach (Material m in r.sharedMaterials)
			{
				// check main textures
				if (m.mainTexture != null)
				{
					// dirty get width and set width to force upload the texture in VRAM
					texWidth = m.mainTexture.width;
					m.mainTexture.width = texWidth;
				}
			}
		}
	}
	
	public static T LoadAsset<T>(string resourcePath) where T : UnityEngine.Object 
	{
		T theAsset = null;

		// If the asset is not known from the cache
		if(!CachedObjects.ContainsKey(resourcePath))
		{
			// Load it from the Resources folder
			theAsset = Resources.Load<T>(resourcePath);

			// A failed load is cached as null too, so later calls for this path return null
			// without retrying until ClearAssets.
			CachedObjects.Add (resourcePath, theAsset);
		}
		else
		{
			// Else it's previously known
			// Take it from the cache
			theAsset = CachedObjects[resourcePath] as T;
		}

		return theAsset;
	}
	
	public static T[] LoadAssetAll<T>(string resourcePath) where T : UnityEngine.Object 
	{
		T[] assets = null;
		
		if(!CachedObjectLists.ContainsKey(resourcePath))
		{
			assets = Resources.LoadAll<T>(resourcePath);
			CachedObjectLists.Add (resourcePath, assets);
		}
		else
		{
			assets = CachedObjectLists[resourcePath] as T[];
		}
		
		return assets;
	}
	
	public static T LoadAndCloneAsset<T>(string assetPath) where T : UnityEngine.Object 
	{
		T theAsset = null;

		T theOriginalAsset = LoadAsset<T>(assetPath);
		if (theOriginalAsset != null)
		{
			// Instantiate makes a new copy on each call, while the original stays in the cache.
			theAsset = UnityEngine.Object.Instantiate(theOriginalAsset) as T;
		}

		if (theOriginalAsset == null || theAsset == null)
		{
			Debug.LogError("Coudln't load and clone prefab from : " + assetPath);
		}

		return theAsset;
	}
	
	public static ResourceRequest LoadAssetAsync<T>(string assetPath)
	where T : UnityEngine.Object
	{
		ResourceRequest asyncOp = Resources.LoadAsync<T>(assetPath);
		return asyncOp;
	}
	
	public static T LoadAssetFromAsyncOp<T>(ResourceRequest asyncOp)
	where T : UnityEngine.Object
	{
		// asset stays null until the request has finished, so check isDone or wait on the request
		// first.
		return asyncOp.asset as T;
	}


	public static void ClearAssets()
	{
		CachedObjects.Clear ();
		CachedObjectLists.Clear();

		Resources.UnloadUnusedAssets ();
	}
}
