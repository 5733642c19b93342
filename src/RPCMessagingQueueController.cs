/*
 * Pauses Photon's incoming message queue during world and scene loading and resumes it once the
 * battle map is ready. The queue is switched off in Awake and when world loading starts. A
 * single-mode load that ends in BattleScene switches it off and starts WaitLoading_IE, which
 * switches it back on after BattleMapLoader reports it has loaded. SetQueueRunning lets other code
 * set it directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RPCMessagingQueueController : MonoBehaviour
{
    void Awake()
    {
        PhotonNetwork.isMessageQueueRunning = false;
        WorldManager.GetInstance.OnStartWorldLoading += OnStartWorldLoading;
    }

    void OnEnable()
    {
        // The scene hook exists only while this component is enabled, so battle loads that happen
        // while it is disabled do not restart the queue.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // Additive loads are ignored.
        if(loadMode == LoadSceneMode.Single)
        {
            var isBattleScene = SceneHelper.IsCurrentSceneName("BattleScene");
            if (isBattleScene) {
                PhotonNetwork.isMessageQueueRunning = false;
                StartCoroutine(WaitLoading_IE());
            }
        }
    }

    public void SetQueueRunning(bool isRunning)
    {
        PhotonNetwork.isMessageQueueRunning = isRunning;
    }

    void OnStartWorldLoading()
    {
        PhotonNetwork.isMessageQueueRunning = false;
    }

    IEnumerator WaitLoading_IE()
    {
        // With no loader instance, the queue resumes at once. The loop also ends if the instance
        // disappears before loading completes.
        if(ASingleton<BattleMapLoader>.HasInstance()) {
            while (ASingleton<BattleMapLoader>.HasInstance() && SimpleSingleton<BattleMapLoader>.GetInstance.IsLoaded == false) {
                yield return null;
            }
        }
        PhotonNetwork.isMessageQueueRunning = true;
        yield break;
    }
}
