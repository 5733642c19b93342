/*
 * Base for scene controllers: Awake shows or hides the status bar by the active scene's name, then
 * additively loads the base scene and each listed dependency scene.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ASceneController : MonoBehaviour
{
    public List<string> DependecyScenes = new List<string>();

    protected virtual void Awake()
    {
        RefreshStatusBarDisplay();

        // Essential dependencies load first, and scenes already loaded or loading are skipped, so
        // duplicate names in the list do nothing.
        LoadEssentialDependencies();
        for (int i = 0; i < DependecyScenes.Count; i++)
            SceneHelper.AddSceneIfNotLoaded(DependecyScenes[i]);
    }
    
    public void RefreshStatusBarDisplay()
    {
        bool show = true;
        string sceneName;
        sceneName = SceneHelper.GetCurrentSceneName();
        if (Constants.NoStatusBarScenes.Contains(sceneName))
            show = false;
        
        StatusBarManager.Show(show);
    }
    
    public void LoadEssentialDependencies()
    {
        SceneHelper.LoadEssentialDependencies();
    }
}
