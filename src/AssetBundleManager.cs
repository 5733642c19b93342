using System.Collections.Generic;
using UnityEngine;
public static class AssetBundleManager
{
    public const string PlatformFolderName_Android = "android";
    public const string PlatformFolderName_iOS = "ios";

    public class AssetBundleContainer
    {
        public AssetBundle Bundle;
    }

    private static Dictionary<string, AssetBundleContainer> AssetBundles = new Dictionary<string, AssetBundleContainer>();

    public static AssetBundleManifest Manifest { get; private set; }
    public static AssetBundleManifest ManifestUncrypted { get; private set; }

    public static RuntimePlatform GetCurrentPlatform()
    {

        RuntimePlatform platform = RuntimePlatform.OSXEditor;
#if UNITY_EDITOR
        platform = Application.platform;
#elif UNITY_WEBGL
        platform = RuntimePlatform.WebGLPlayer;
#elif UNITY_STANDALONE_OSX
        platform = RuntimePlatform.OSXPlayer;
#elif UNITY_STANDALONE_LINUX
        platform = RuntimePlatform.LinuxPlayer;
#elif UNITY_TIZEN
        platform = RuntimePlatform.TizenPlayer;
#elif UNITY_WSA
        platform = RuntimePlatform.WSAPlayerARM;
        if (UnityEngine.WSA.Application.platform == UnityEngine.WSA.ApplicationPlatform.WindowsPlayer)
            platform = RuntimePlatform.WindowsPlayer;
#elif UNITY_PLAYSTATION_4
        platform = RuntimePlatform.PS4;
#elif UNITY_XBOXONE
        platform = RuntimePlatform.XboxOne;
#elif UNITY_TIZEN
        platform = RuntimePlatform.TizenPlayer;
#elif UNITY_IOS_TV
		platform = RuntimePlatform.tvOS;
#elif UNITY_IOS
        platform = RuntimePlatform.IPhonePlayer;
#elif UNITY_ANDROID
        platform = RuntimePlatform.Android;
#endif
        return platform;
    }

    public static string GetCurrentPlatformFolderName()
    {
        string platform = string.Empty;
#if UNITY_ANDROID
        platform = PlatformFolderName_Android;
#elif UNITY_IOS
		platform = PlatformFolderName_iOS;
#endif
        return platform.ToLower();
    }

    public static bool IsReady
    {
        get
        {
            return (Manifest != null &&
                    ManifestUncrypted != null);
        }
    }

    public static void SetAssetManifest(AssetBundleManifest manifest,
                                                      AssetBundleManifest manifestUncrypted)
    {
        Manifest = manifest;
        ManifestUncrypted = manifestUncrypted;
    }

    public static void ClearManifests()
    {
        Manifest = null;
        ManifestUncrypted = null;
    }

    public static void Reset()
    {
        UnloadAllAssetBundles();
        ClearManifests();
    }
    public static AssetBundleContainer[] GetAllLoadedBundleContainers()
    {
        AssetBundleContainer[] bundles = new AssetBundleContainer[AssetBundles.Count];
        AssetBundles.Values.CopyTo(bundles,0);
        return bundles;

    }
    public static void AddAssetBundle(AssetBundle bundle)
    {
        if (AssetBundles.ContainsKey(bundle.name))
        {
            Debug.LogError("Trying to add an already loaded bundle with name : " + bundle.name);
            return;
        }

       AssetBundleManager.AssetBundleContainer container = new AssetBundleManager.AssetBundleContainer();

        container.Bundle = bundle;

        string name = bundle.name;

        AssetBundles.Add(name, container);

    }

    private static void LoadOrDownloadAssetBundle(string assetBundleName, bool needToBeLoaded)
    {
        string error = string.Empty;
        // Check if bundle is already loaded
        if (IsAssetBundleLoaded(assetBundleName, out error,false))
        {
            return;
        }

        AssetBundleDownloader.GetInstance.DownloadAndLoadAssetBundle(assetBundleName,needToBeLoaded);
    }

    public static void DownloadAssetBundle(string assetBundleName)
    {
        LoadOrDownloadAssetBundle(assetBundleName, false);
    }

    public static void LoadAssetBundle(string assetBundleName)
    {
        LoadOrDownloadAssetBundle(assetBundleName, true);
    }


    public static void UnloadAssetBundle(string assetBundleName)
    {
        if (AssetBundles.ContainsKey(assetBundleName))
        {
            AssetBundles[assetBundleName].Bundle.Unload(true);
            AssetBundles.Remove(assetBundleName);
        }
    }

    public static void UnloadAllAssetBundles()
    {
        foreach (string key in AssetBundles.Keys)
        {
            AssetBundles[key].Bundle.Unload(true);
        }
        AssetBundles.Clear();
    }

    public static void UnloadNonStaticBundles()
    {
        List<string> removingKeys = new List<string>();
        foreach (string key in AssetBundles.Keys)
        {
            bool isStaticBundle =  AssetBundleBatchDownloader.IsStaticBundle(key);
            if (!isStaticBundle)
            {
                AssetBundles[key].Bundle.Unload(true);
                removingKeys.Add(key);
            }
        }

        for (int i = 0; i < removingKeys.Count; i++)
        {
            AssetBundles.Remove(removingKeys[i]);
        }
    }

    public static bool IsAssetBundleLoaded(string assetBundleName, out string error, bool checkDependencies)
    {
        List<string> parentList = new List<string>();
        return IsAssetBundleLoaded(assetBundleName, out error, checkDependencies, ref parentList);
    }

    private static bool IsAssetBundleLoaded(string assetBundleName, out string error, bool checkDependencies, ref List<string> parentBundles)
    {
        
        error = string.Empty;

        //  the bundle is loaded
        if (AssetBundles.ContainsKey(assetBundleName))
        {
        
            parentBundles.Add(assetBundleName);

            // check if dependencies are also loaded
            if (checkDependencies)
            {
                string[] deps = null;
            
                bool depenciesExists = AssetBundleDownloader.Dependencies.TryGetValue(assetBundleName,out deps);
                if (depenciesExists)
                {
                    for (int i = 0; i < deps.Length; i++)
                    {
                        if (parentBundles.Contains(deps[i]))
                        {
                            continue;
                        }

                        bool isLoaded = IsAssetBundleLoaded(deps[i],out error, true, ref parentBundles);
                        if (!isLoaded)
                        {
                            return false;
                        }
                    }
                }


            }
                

            return true;
        }
        else
        {
            // the bundle is not loaded, check if there was any errors while downloading or processing it
            AssetBundleDownloader.GetInstance.HasErrorForBundle(assetBundleName,out error);

            return false;
        }

       
        
    }

    private static bool CanLoadFromBundle(string assetBundleName, string assetName)
    {
    
        if (string.IsNullOrEmpty(assetName) || string.IsNullOrEmpty(assetBundleName))
        {
            return false;
        }

        string err = string.Empty;
        
        if (!IsAssetBundleLoaded(assetBundleName, out err,true))
        {
            return false;
        }
        
         if (!AssetBundles[assetBundleName].Bundle.Contains(assetName))
        {
            return false;
        }

        return true;
    }

    public static AssetBundleRequest GetAssetFromBundleAsync<T>(string assetBundleName, string assetName)
    {
        if (!CanLoadFromBundle(assetBundleName,assetName))
        {
            return null;
        }
            

        return AssetBundles[assetBundleName].Bundle.LoadAssetAsync<T>(assetName);
    }


    public static T GetAssetFromBundle<T>(string assetBundleName, string assetName) where T : Object
    {
        if (!CanLoadFromBundle(assetBundleName, assetName))
        {
            return null;
        }

        return AssetBundles[assetBundleName].Bundle.LoadAsset<T>(assetName);
    }
}
