/*
 * Gates scene changes on a ready flag and a list of MonoBehaviours that hold loading locks. A load
 * request waits until no locks remain, unless it is forced. It then marks the world not ready,
 * raises OnStartWorldLoading, awaits the ScreenManager transition and loads either the target or
 * "LoadingScene". After each single-mode scene load, waitLoadingLocks waits until the new locks
 * are released, ends the transition, raises OnEndWorldLoading and sets ready again, which lets the
 * next load through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WorldManager : MonoSingleton<WorldManager>
{
    public static string NextScene { get; private set; }
    public int LoadingLockCount { get { return LockOwners.Count; } }

    List<MonoBehaviour> LockOwners = new List<MonoBehaviour>();
    public bool IsReady { get; private set; }

    public event Action OnStartWorldLoading;
    public event Action OnEndWorldLoading;

    protected override void Awake()
    {
        base.Awake();
        if (IsMarkedForDestroy)
            return;
        StartCoroutine(waitLoadingLocks());
    }

    void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }
    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (mode == UnityEngine.SceneManagement.LoadSceneMode.Single && !isWaitingLock)
        {
            StartCoroutine(waitLoadingLocks());
        }
    }

    public void SimulateSceneChange()
    {
        SceneManager_sceneLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    /// Load even while locks remain, ignoring the ready state
    public static void ForceLoadLevel(string sceneName, bool useLoadingScene)
    {
        MonoSingleton<WorldManager>.GetInstance.executeLoadLevel(sceneName, useLoadingScene, true);
    }

    /// Define the next scene to load, and launch the process
    public static void LoadLevel(string sceneName, bool useLoadingScene)
    {
        MonoSingleton<WorldManager>.GetInstance.executeLoadLevel(sceneName, useLoadingScene, false);
    }

    /// Define the next scene to load, and launch the process
    public static void LoadLevel(string sceneName)
    {
        LoadLevel(sceneName, false);
    }

    // 遷移中扱いにする （次シーン予告
    public void ForceNotReady()
    {
        WorldManager_Log("set NOT READY !");
        IsReady = false;
    }
    // 遷移復帰
    void SetReady()
    {
        WorldManager_Log("set READY !");
        IsReady = true;
    }

    void executeLoadLevel(string sceneName, bool useLoadingScene, bool forceLoading)
    {
        // Not ready means a load or a lock wait is in progress; a request made then is logged as
        // an error and dropped, unless it is forced.
        if (MonoSingleton<WorldManager>.GetInstance.IsReady || forceLoading)
        {
            StartCoroutine(loadLevel_IE(sceneName, useLoadingScene, forceLoading));
        }
        else
            Debug.LogError("Trying to load a scene, but WorldManager is not ready : " + sceneName);
    }

    IEnumerator loadLevel_IE(string sceneName, bool useLoadingScene, bool forceLoading)
    {
        while (LoadingLockCount > 0 && !forceLoading)
            yield return null;

        // A forced load discards every lock, so the wait that follows the scene load is not held
        // by old owners.
        if (forceLoading)
            LockOwners.Clear();

        // With useLoadingScene set, NextScene is the only place the target name is kept while
        // "LoadingScene" loads.
        NextScene = sceneName;
        ForceNotReady();

        if (OnStartWorldLoading != null)
            OnStartWorldLoading();

        yield return MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(true);

        if (!useLoadingScene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
        }
    }

    /// <summary>
    /// Stops a scene load or SimulateSceneChange from starting a second wait while one is already
    /// running.
    /// </summary>
    bool isWaitingLock = false;

	IEnumerator waitLoadingLocks()
	{
        isWaitingLock = true;
        ForceNotReady();

		// Waiting one fixed update before counting lets objects in the new scene add their locks
		// in Awake or Start first.
		yield return new WaitForFixedUpdate();
		while (LoadingLockCount > 0)
		{
			// Destroyed owners compare equal to null in Unity, so they are pruned here instead of
			// holding the lock forever.
			LockOwners.RemoveAll(x => x == null);
			yield return null;
		}

		/// If no loading lock is left, warn everybody we're done loading !
		if(!MonoSingleton<ScreenManager>.GetInstance.IsInTransition)
		{
			MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(false);
		}

        if (OnEndWorldLoading != null)
        {
            OnEndWorldLoading();
        }
        SetReady ();
        isWaitingLock = false;
	}

    public void AddLoadingLock(MonoBehaviour from)
    {
        WorldManager_Log("add loading lock from : " + from.name);
        // The same owner can be added more than once, and List.Remove in ReleaseLoadingLock takes
        // out one entry, so each add needs its own release.
        LockOwners.Add(from);
    }

    public void ReleaseLoadingLock(MonoBehaviour from)
    {
        WorldManager_Log("release loading lock from : " + from.name);
        LockOwners.Remove(from);
    }

    public bool HasLoadingLock(MonoBehaviour from)
    {
        return HasLoadingLock(from, false);
    }
    public bool HasLoadingLock(MonoBehaviour from, bool exclusive)
    {
        // TrueForAll returns true on an empty list, so an exclusive check made while no locks are
        // held returns true; with owners [a, a] it is true for a, and with [a, b] it is false.
        if (exclusive && LockOwners.TrueForAll(x => x == from))
            return true;
        if (!exclusive && LockOwners.Contains(from))
            return true;

        return false;
    }

    void WorldManager_Log(string log)
    {
    }
}
