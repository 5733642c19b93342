/*
 * Static helpers over Unity's SceneManager for scene names and additive loading. The add methods
 * skip a scene whose handle is already valid, which covers scenes still loading as well as loaded
 * ones; the async variant then returns null. The base scene is added only when no BaseContainer
 * singleton exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneHelper
{
    public static void LoadEssentialDependencies()
    {
        LoadBaseSceneIfNeeded();
    }

    public static void LoadBaseSceneIfNeeded()
    {
        if (!ASingleton<BaseContainer>.HasInstance())
            AddSceneIfNotLoaded("BaseScene");
    }

    public static bool IsCurrentSceneName(string sceneName)
    {
        return GetCurrentSceneName() == sceneName;
    }
        
    public static string GetCurrentSceneName()
    {
        // Only the active scene's name; additively loaded scenes are not considered.
        return SceneManager.GetActiveScene().name;
    }

    public static bool IsSceneLoaded(string sceneName)
    {
        Scene foundedScene = SceneManager.GetSceneByName(sceneName);
        // Also requires isLoaded, so a scene still loading gives false here.
        return foundedScene.IsValid() && foundedScene.isLoaded;
    }
    
    public static bool IsSceneLoadedOrLoading(string sceneName)
    {
        Scene foundedScene = SceneManager.GetSceneByName(sceneName);
        if (foundedScene.IsValid())
            return true;

        return false;
    }

    public static void AddSceneIfNotLoaded(string sceneName)
    {
        if (!IsSceneLoadedOrLoading(sceneName))
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }

    public static AsyncOperation AddSceneAsyncIfNotLoaded(string sceneName)
    {
        AsyncOperation result = null;
        if (!IsSceneLoadedOrLoading(sceneName))
        {
        	result = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
        return result;
    }
}
