/*
 * Loads Unity assets by path, first from asset bundles when AssetBundleSettings allows it and then
 * from Resources as a fallback. Successful synchronous loads are cached by path. A path splits at
 * its last slash into a lowercased bundle name and an asset name. Async loads return a bundle
 * operation or a simulated one. The helpers run coroutines on the AssetBundleDownloader singleton
 * to fill UI images, and ClearCache empties the cache and unloads unused Resources assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public static class AssetLoader
{
	#region Asset Bundle Loading

	/// <summary>
	/// Example: "UI/Icons/star" gives bundle "ui/icons" and asset "star". A path with no slash
	/// gives empty strings for both, and only the bundle part is lowercased.
	/// </summary>
	private static string GetAssetBundleName(string assetPath, out string assetName)
	{
		string assetBundlePath = string.Empty;
		assetName = string.Empty;
		int slashIndex = assetPath.LastIndexOf('/');

		if (slashIndex >= 0)
		{
			assetBundlePath = assetPath.Substring(0, slashIndex);
			assetName = assetPath.Substring(slashIndex + 1);

			assetBundlePath = assetBundlePath.ToLower();			
		}

		return assetBundlePath;
	}

	/// <summary>
	/// Keyed by the exact path string and shared by all asset types; only TryLoadAsset adds
	/// entries, and only when a load succeeds.
	/// </summary>
	static Dictionary<string, Object> CachedObjects = new Dictionary<string, Object>();

	static bool PrefsLoaded	= false;

	public static void InitValuesFromPreferences()
	{
	}

	private static T TryLoadFromAssetBundle<T>(string assetPath) where T : Object
	{
		//=================================================================================
		// Locate and load the asset bundle that contains the asset we are interested in.

		Log("Try load from asset bundle : " + assetPath);

		T assetObj = default(T);

		// Outside play mode nothing is loaded and null is returned.
		if (Application.isPlaying)
		{
			string assetName = string.Empty;
			string assetBundleName = GetAssetBundleName(assetPath, out assetName);

			assetObj = AssetBundleManager.GetAssetFromBundle<T>(assetBundleName, assetName);
		}

		return assetObj;
	}

	private static T TryLoadFromResources<T>(string assetPath) where T : Object
	{
		//=================================================================================
		// Try to load the asset from the resource folder

		T assetObj = default(T);

		assetObj = Resources.Load<T>(assetPath);

		return assetObj;
	}


	public static AssetBundleLoadBundleOperation LoadBundleAsync(string bundleName)
	{
		//=================================================================================
		// Start loading the asset bundle and return an operation
		// which completes when the bundle is loaded.

		Log("Load bundle async : " + bundleName);

		// Stays null when not playing or when bundles are disabled, so callers must handle a
		// missing operation.
		AssetBundleLoadBundleOperation assetLoader = null;

		if (Application.isPlaying && AssetBundleSettings.UseAssetBundles)
		{
			bundleName = bundleName.ToLowerInvariant();

			AssetBundleManager.LoadAssetBundle(bundleName);

			assetLoader = new AssetBundleLoadBundleOperation(bundleName);
		}

		return assetLoader;
	}

	#endregion

	public static T LoadAsset<T>(string assetPath) where T : Object
	{
		Log("Load asset : " + assetPath);

		T assetObj = default(T);

		bool success = TryLoadAsset(assetPath, out assetObj);

		if(success && assetObj == null)
		{
		}

		return assetObj;
	}

	/// <summary>
	/// Lookup order is the cache, then the bundle if bundles are enabled, then Resources if nothing
	/// was found and fallback is on. A cached entry of another type counts as a miss. The fresh
	/// result is then not cached because the key already exists, so later calls for that type load
	/// it again.
	/// </summary>
	public static bool TryLoadAsset<T>(string assetPath, out T obj) where T : Object
	{
		InitValuesFromPreferences();
		obj = default(T);

		//=================================================================
		// Invalid argument
		if (string.IsNullOrEmpty(assetPath))
		{
			return false;
		}

		//=================================================================
		// Lookup cache if already loaded
		if (CachedObjects.ContainsKey(assetPath))
		{
			var cachedObj = CachedObjects[assetPath] as T;
			if (cachedObj != null)
			{
				obj = cachedObj;
				return true;
			}
		}

		if (AssetBundleSettings.UseAssetBundles)
		{
			obj = TryLoadFromAssetBundle<T>(assetPath);
		}

		if (obj == null && AssetBundleSettings.FallbackOnResources)
		{
			obj = TryLoadFromResources<T>(assetPath);
		}

		if (obj != null && !CachedObjects.ContainsKey(assetPath))
		{
			CachedObjects.Add(assetPath, obj);
		}

		// False for a null or empty path, and when neither source yields the asset.
		return obj != null;
	}

	private static AssetBundleLoadAssetOperation<T> TryLoadFromResourcesAsync<T>(string assetPath) where T : Object
	{
		Log("Try load from resources bundle async : " + assetPath);

		AssetBundleLoadAssetOperation<T> assetLoader = null;

		// Builds a simulated operation over the raw path whether or not any bundle exists.
		assetLoader = new AssetBundleLoadAssetOperationSimulation<T>(assetPath);

		if(assetLoader == null)
		{
		}

		return assetLoader;
	}

	private static AssetBundleLoadAssetOperation<T> TryLoadFromAssetBundleAsync<T>(string assetPath) where T : Object
	{
		Log("Try load from asset bundle async : " + assetPath);

		AssetBundleLoadAssetOperation<T> assetLoader = null;

		if (Application.isPlaying)
		{
			string assetName = string.Empty;
			string assetBundleName = GetAssetBundleName(assetPath, out assetName);

			//=================================================================================
			// Locate and load the asset bundle that contains the asset we are interested in.
			// The returned AssetBundleLoadAssetOperation object
			// will return the appropriate asset when it has completed.

			AssetBundleManager.LoadAssetBundle(assetBundleName);

			assetLoader = new AssetBundleLoadAssetOperationFull<T>(assetBundleName, assetName);
		}

		return assetLoader;
	}

	public static AssetBundleLoadAssetOperation<T> LoadAssetAsync<T>(string assetPath) where T : Object
	{
		Log("Load asset async : " + assetPath);

		AssetBundleLoadAssetOperation<T> assetLoader = null;

		// Bundles are tried only when the manager reports ready. Otherwise, or when not in play
		// mode, the Resources-based operation is used if fallback is enabled; if not, null is
		// returned.
		if (AssetBundleSettings.UseAssetBundles && AssetBundleManager.IsReady)
		{
			assetLoader = TryLoadFromAssetBundleAsync<T>(assetPath);
		}

		if (assetLoader == null && AssetBundleSettings.FallbackOnResources)
		{
			assetLoader = TryLoadFromResourcesAsync<T>(assetPath);
		}

		return assetLoader;
	}

	public static T GetAssetFromAsyncOp<T>(AssetBundleLoadAssetOperation<T> asyncOperation) where T : Object
	{
		T assetObj = null;

		// Operation not started
		if(asyncOperation == null)
		{
			return default(T);
		}

		assetObj = asyncOperation.GetAsset();

		return assetObj;
	}

	/// <summary>
	/// Returns a new instance made by Object.Instantiate from the operation's asset, or null when
	/// the operation is null or holds no asset.
	/// </summary>
	public static T CloneAssetFromAsyncOp<T>(AssetBundleLoadAssetOperation<T> asyncOperation) where T : Object
	{
		T orignalObj = null, clonedObj = null;

		orignalObj = GetAssetFromAsyncOp(asyncOperation);

		if(orignalObj != null)
		{
			clonedObj = Object.Instantiate<T>(orignalObj);
		}

		if(orignalObj == null || clonedObj == null)
		{
		}

		return clonedObj;
	}
	
	/// <summary>
	/// Splits the path the same way as asset loads. With bundles it loads the bundle and wraps a
	/// level operation; without them it runs a simulated level load by the name after the last
	/// slash. Returns null outside play mode.
	/// </summary>
	public static AssetBundleLoadAsynOperation AddLevelAsync(string path)
    {
        AssetBundleLoadAsynOperation loadOp = null;

        if (Application.isPlaying)
        {
            string assetName = string.Empty;
            string bundleName = GetAssetBundleName(path, out assetName);
			
			if (AssetBundleSettings.UseAssetBundles)
			{
				AssetBundleManager.LoadAssetBundle(bundleName);
				loadOp = new AssetBundleLoadLevelOperation(bundleName, assetName);
			}
			else
			{
				//Support for non asset bundles builds
				loadOp = new AssetBundleSimulatedLoadLevelOperation(assetName);
			}
        }

        return loadOp;
    }

	#region helper methods

	/// <summary>
	/// Loads the texture synchronously through the cache path and assigns it even when it is null.
	/// Returns whether a texture was found; a null target does nothing and returns false.
	/// </summary>
	public static bool LoadToRawImageSync(RawImage target, string path)
	{
		bool loaded = false;

		if(target != null)
		{
			Texture res = LoadAsset<Texture>(path);
			target.texture = res;

			loaded = (res != null);
		}

		return loaded;
	}

	/// <summary>
	/// Coroutine convenient method to start load into one target.
	/// </summary>
	/// <returns>The to raw image.</returns>
	/// <param name="target">Target.</param>
	/// <param name="path">Path.</param>
	public static Coroutine LoadToRawImage(RawImage target, string path)
	{
		return LoadToRawImage(target, path, null);
	}

	public static Coroutine LoadToRawImage(RawImage target, string path, System.Action onLoaded)
	{		
		// The coroutine is started on the AssetBundleDownloader singleton, so its lifetime follows
		// that object rather than the target's.
		return SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(LoadToRawImage_IE(target, path, onLoaded));
	}

	/// <summary>
	/// The image stays hidden until the load finishes, so stale or empty art is not shown. A null
	/// operation here leaves the texture empty.
	/// </summary>
	static IEnumerator LoadToRawImage_IE(RawImage target, string path, System.Action onLoaded)
	{
		if(target != null)
		{
			target.enabled = false;

			AssetBundleLoadAssetOperation<Texture> oper = LoadAssetAsync<Texture>(path);
			// A null operation acts as a one-frame wait, after which the image is still re-enabled
			// and onLoaded still runs.
			yield return oper;

			target.texture = GetAssetFromAsyncOp(oper);
			target.enabled = true;

            if (onLoaded != null)
            {
                onLoaded();
            }
		}
	}

	public static Coroutine LoadToSprite(Image target, string path)
	{		
		return SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(LoadToSprite_IE(target, path));
	}

	/// <summary>
	/// Same flow as the texture loader, but for a Sprite and with no completion callback.
	/// </summary>
	static IEnumerator LoadToSprite_IE(Image target, string path)
	{
		if(target != null)
		{
			target.enabled = false;

			AssetBundleLoadAssetOperation<Sprite> oper = AssetLoader.LoadAssetAsync<Sprite>(path);
			yield return oper;
			
			target.sprite = GetAssetFromAsyncOp(oper);
			target.enabled = true;
		}
	}

	#endregion
	
	/// <summary>
	/// The dictionary is cleared first so that UnloadUnusedAssets can free assets the cache was
	/// still referencing.
	/// </summary>
	public static void ClearCache()
	{
		#region Custom Cache

		CachedObjects.Clear();

		#endregion
		Resources.UnloadUnusedAssets();
	}

	public static int GetCachedObjectsCount()
	{
		return CachedObjects.Count;
	}

	#region Logging and errors

	public static void Log(string message)
	{

	}

	#endregion
}
