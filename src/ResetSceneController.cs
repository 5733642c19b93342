/*
 * Game reset: ResetGame force-loads the reset scene. Its Start closes every dialog, clears asset
 * caches and bundle state, and fully disconnects from the network. It then destroys every object
 * except those with a PhotonHandler or UIAPStore component, nonzero hideFlags, or a place in
 * NotResetList, clears memory twice around a frame, and loads build index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// DisconnectedScene専用 これ以外からはシーン遷移しない
/// </summary>
public class ResetSceneController : MonoBehaviour {

    /// <summary>
    /// Objects are kept by reference only: a child of a kept object is found separately and
    /// destroyed unless it is listed or matches another exception.
    /// </summary>
    public List<GameObject> NotResetList;
    
    public static void ResetGame()
    {
        WorldManager.ForceLoadLevel("ResetScene", true);
    }

    private void ClearMemory()
    {
        AssetLoader.ClearCache();
        AssetBundleDownloader.Reset();
        AssetBundleManager.Reset();
        ResourceLoader.ClearAssets();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

	// Use this for initialization
	void Start () {
        DialogManager.CloseAllDialogs();

        // Clear memory
        ClearMemory();

        StartCoroutine(executeResetGameObject());
	}
    
    private IEnumerator executeResetGameObject()
    {
        yield return NetworkManager.FullDisconnect();

        GameObject[] objects = FindObjectsOfType<GameObject>();
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].GetComponent<PhotonHandler>() != null)
                continue;

            if (objects[i].GetComponent<UIAPStore>() != null)
                continue;
            
            if (objects[i].hideFlags != HideFlags.None)
                continue;

            if (NotResetList.Contains(objects[i]))
                continue;                

            Destroy(objects[i]);
        }

        // Clear memory
        ClearMemory();

        yield return null;

        // Clear memory
        ClearMemory();

        SceneManager.LoadScene(0);
    }
}
