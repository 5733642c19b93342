/*
 * Provides a debug-menu page for asset bundle loading settings and a view of what is loaded. Two
 * switches flip flags kept both in AssetBundleSettings and in PlayerPrefs. While bundles are in
 * use, a button cycles the debug platform and a text field edits either a version or a custom URL.
 * Below that, it shows the resulting bundle URL, the names of the loaded bundles and the count of
 * cached objects.
 */
using UnityEngine;

public class AssetBundleWatcher : ADebugWatcher {

    private const float MinLabelWidth = 0f;
    private const float BundleURLWidth = 200f;
    private const float SwitchButtonWidth = 80f;

    private Vector2 scrollViewPos = Vector2.zero;

    public AssetBundleWatcher()
    {
    }

    /// <summary>
    /// The shown value comes from PlayerPrefs, with currValue used only as the default when the key
    /// is missing. A press flips that stored value and writes it to both places. For example, with
    /// the key missing and currValue true, the label shows True; SWITCH then sets currValue to
    /// false and stores 0.
    /// </summary>
    protected void DisplaySwitchButton(string playerPref, ref bool currValue, string label)
    {
        GUILayout.BeginHorizontal();

        bool playerPrefsFallback = (PlayerPrefs.GetInt(playerPref, currValue ? 1 : 0) == 1);
        GUILayout.Label(label, GUILayout.MinWidth(MinLabelWidth));
        GUILayout.Label(playerPrefsFallback.ToString());

        bool button_pressed = GUILayout.Button("SWITCH", GUILayout.MinWidth(SwitchButtonWidth), GUILayout.MaxWidth(SwitchButtonWidth));
        if (button_pressed)
        {
            currValue = !playerPrefsFallback;
            PlayerPrefs.SetInt(playerPref, currValue ? 1 : 0);
        }
        GUILayout.EndHorizontal();
    }

    public override string Title
    {
        get { return "ASSET BUNDLES"; }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Runs once when the page wakes, before any GUI pass reads the settings.
        AssetLoader.InitValuesFromPreferences();
    }

    protected override void OnDisplayGUI()
    {
        DisplaySwitchButton("UseAssetBundles", ref AssetBundleSettings.UseAssetBundles, "Download/Load resource asset bundles ? : ");
        DisplaySwitchButton("FallBackOnResources", ref AssetBundleSettings.FallbackOnResources, "Fallback on runtime resources load ? : ");

        if (AssetBundleSettings.UseAssetBundles)
        {
            GUILayout.BeginHorizontal();

            bool button_pressed = GUILayout.Button(AssetBundleSettings.debug_platform.ToString());
            if (button_pressed)
            {
                // Steps to the next platform and wraps, so stepping past WebGL lands on Android;
                // the choice is saved under AssetBundlePlatform.
                AssetBundleSettings.debug_platform = (AssetBundleSettings.DEBUG_Platforms)((int)AssetBundleSettings.debug_platform + 1);
                if ((int)AssetBundleSettings.debug_platform > (int)AssetBundleSettings.DEBUG_Platforms.WebGL)
                {
                    AssetBundleSettings.debug_platform = AssetBundleSettings.DEBUG_Platforms.Android;
                }
                PlayerPrefs.SetInt("AssetBundlePlatform", (int)AssetBundleSettings.debug_platform);
            }

            // Android and iOS edit a version string, which is not saved here; the other platforms
            // edit a custom URL that is written to PlayerPrefs on every GUI pass.
            if (AssetBundleSettings.debug_platform == AssetBundleSettings.DEBUG_Platforms.Android ||
                AssetBundleSettings.debug_platform == AssetBundleSettings.DEBUG_Platforms.iOS)
            {
                AssetBundleSettings.debug_version = GUILayout.TextField(AssetBundleSettings.debug_version);
            }
            else
            {
                AssetBundleSettings.debug_URL = GUILayout.TextField(AssetBundleSettings.debug_URL);
                PlayerPrefs.SetString("AssetBundleCustomURL", AssetBundleSettings.debug_URL);
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.Label("URL : \n" + AssetBundleSettings.AssetBundleURL);

        scrollViewPos = GUILayout.BeginScrollView(scrollViewPos);
        {
            // Queried on every pass, so the list follows bundles as they load and unload.
            AssetBundleManager.AssetBundleContainer[] bundles = AssetBundleManager.GetAllLoadedBundleContainers();
            GUILayout.Label("LOADED BUNDLES : " + bundles.Length, DebugMenu.Instance.TitleStyle);
            foreach (var bundle in bundles)
            {
                GUILayout.Label(bundle.Bundle.name);
            }

            GUILayout.Label("CACHED OBJECTS : ", DebugMenu.Instance.TitleStyle);
            GUILayout.Label("Total count : " + AssetLoader.GetCachedObjectsCount());
        }
        GUILayout.EndScrollView();
    }
}
