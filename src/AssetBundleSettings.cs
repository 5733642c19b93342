using UnityEngine;

public static class AssetBundleSettings
{

    public enum DEBUG_Platforms
    {
        Android = 1,
        iOS = 2,
        Custom = 3,
        WebGL = 4
    }

    public enum AssetBundleURLType
    {
        Dev = 0,
        Staging = 1,
        Production = 2,
        Custom = 3

    };

    public const bool DefaultUseAssetBundles = true;
    public const bool DefaultFallbackOnResources = true;

    public const string UseAssetBundlesPrefKey = "UseAssetBundles";
    public const string FallbackOnResourcesPrefKey = "FallBackOnResources";
    public const string AssetBundleURLTypePrefKey = "AssetBundleURLType";
    public const string AssetBundleDebugPlatformKey = "AssetBundlePlatform";
    public const string AssetBundleURLCustomPrefKey = "AssetBundleCustomURL";
    /// <summary>
    /// Replaces '/' in bundle names when they are turned into server file names.
    /// </summary>
    public const string EncryptedBundleSeparator = "+";
    public const string bundleManifestName = "AssetBundleManifest";
    public const string UncryptedManifestFilePostName = "_uncrypted";
    public const string AssetBundleFileExtension = ".u3d";
    public const string AssetBundleCryptPostExtension = "crypt";
    /// <summary>
    /// Must equal AssetBundleFileExtension plus AssetBundleCryptPostExtension, because the name
    /// conversions rely on both suffixes.
    /// </summary>
    public const string AssetBundleCryptExtension = ".u3dcrypt";
    public const string CRCFilePostName = "_crc.txt";
    public const string EncryptedBundleExtension = ".bytes";



    public const string AssetBundleDefaultCreationPath = "/AssetBundle/Bundles-Uncrypted/";
    public const string AssetBundleEncryptedCreationPath = "/AssetBundle/Bundles/";
    public const string AssetBundleResourcePath = "/AssetBundle/Resources/";
    public const string AssetBundleResourceBakPath = "/AssetBundle/Resources_bak/";

    



    /// <summary>
    /// whether to use asset bundles
    /// </summary>
    public static bool UseAssetBundles = true;


    /// <summary>
    /// whether to fallback on resources
    /// </summary>
    public static bool FallbackOnResources = true;



    /// <summary>
    /// platform used in debug
    /// </summary>
    public static DEBUG_Platforms debug_platform = DEBUG_Platforms.Android;



    /// <summary>
    /// set debug file version
    /// </summary>
    public static string debug_version = "1.0.0";
    /// <summary>
    /// set url directory of file bundles in debug
    /// </summary>
    public static string debug_URL = "http://127.0.0.1:8000/Bundles/android/";
    /// <summary>
    /// whether to use encryption for bundles
    /// </summary>
    public static bool UseEncryption = true;



    public static AssetBundleURLType BundleURLType = AssetBundleURLType.Production;



    /// <summary>
    /// full path of our asset bundles project
    /// </summary>
    public static string AssetBundleFullCreationPath = string.Empty;



  

    #region URL MANAGEMENT
    /// <summary>
    /// url used to get the asset bundles, DO NOT CHANGE, handled by asset bundle management
    /// </summary>
    public static string AssetBundleURL { get { return GetAssetBundleURL(); } }

    /// <summary>
    /// Removes the last dotted segment, for example "1.0.0" becomes "1.0".
    /// </summary>
    static string GetVersion()
    {
        string version = "1.0.0";
        int idx = version.LastIndexOf('.');
        version = version.Substring(0, idx);

        return version;
    }

    /// <summary>
    /// Base URL for all bundle downloads. URL names are appended to it directly, so it needs a
    /// trailing separator.
    /// </summary>
    public static string GetAssetBundleURL()
    {
        return GameConfig.AssetBundleURL;
    }

    #endregion



}
