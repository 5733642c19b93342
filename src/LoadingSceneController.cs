/*
 * Loading-scene driver: Start resets the time scale and loads WorldManager.NextScene
 * asynchronously with activation held back. After any playing voice ends, it waits for the load
 * and the world manager, then frees caches, plays the screen transition and lets the scene
 * activate. Memory is cleared again once loading finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneController : MonoBehaviour
{
    private AsyncOperation ASyncLoadOp;
    
    // Use this for initialization
    void Start()
    {
        // ゲーム停止解除
        TimeManager.GetInstance.SetTimeScale(1.0f, 0f);
        StartCoroutine(LoadLevel_IE(WorldManager.NextScene));
    }

    private void ClearMemory()
    {
        AssetLoader.ClearCache();
        AssetBundleManager.UnloadNonStaticBundles();
        ResourceLoader.ClearAssets();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    private IEnumerator LoadLevel_IE(string nextScene)
    {
        ASyncLoadOp = SceneManager.LoadSceneAsync(nextScene);
        ASyncLoadOp.allowSceneActivation = false;

        while (SoundManager.VoicePlayingCheck())
            yield return null;

        bool launchedFade = false;
        while (!ASyncLoadOp.isDone)
        {
            // Unity's async load stops at progress 0.9 while activation is off, so isDone becomes
            // true only after OnFadeFinished; launchedFade runs this block once.
            if (!launchedFade && ASyncLoadOp.progress >= 0.9f && WorldManager.GetInstance.IsReady)
            {
                launchedFade = true;
                WorldManager.GetInstance.ForceNotReady();

                ClearMemory();
                yield return ScreenManager.GetInstance.LaunchTransition(true);
                OnFadeFinished();
            }

            yield return null;
        }

        ClearMemory();
        yield return null;
        ClearMemory();
    }

    void OnFadeFinished()
    {
        ASyncLoadOp.allowSceneActivation = true;
    }
}
