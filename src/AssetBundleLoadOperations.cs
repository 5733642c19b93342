/*
 * Defines the load operations that AssetBundleDownloader.Update polls each frame after they
 * register through AddInProgressOperation; an operation's Update returns true to stay polled and
 * false to leave the list. Bundle-backed operations wait until AssetBundleManager reports the
 * bundle and its dependencies loaded, then start a Unity AsyncOperation through the m_Request
 * setter. The simulated ones start a scene or Resources load directly. Since MoveNext returns
 * !IsDone(), a coroutine can yield return an operation and resume once it finishes, its request
 * was null, or an error was recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public abstract class AssetBundleLoadOperation : IEnumerator
{
    /// <summary>
    /// Empty or null when there is no failure, which is why every check uses IsNullOrEmpty.
    /// </summary>
    protected string m_DownloadingError = string.Empty;

    public abstract bool Update();

    protected AssetBundleLoadOperation()
    {
    }

    #region IEnumerator Interface
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Unity's coroutine scheduler calls MoveNext once per frame for a yielded IEnumerator, so
        /// a coroutine yielding an operation waits until IsDone is true.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }


        
    #endregion


    /// <summary>
    /// An operation with a recorded error counts as done, releasing waiting coroutines; the error
    /// is logged on each such call.
    /// </summary>
    public virtual bool IsDone()
    {
        if (!string.IsNullOrEmpty(m_DownloadingError))
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }
        return false;

    }
}

/// <summary>
/// LOAD ASSET BUNDLE ASYNC
/// </summary>
public abstract class AssetBundleLoadAsynOperation : AssetBundleLoadOperation
{
    /// <summary>
    /// Set only by the m_Request setter: true after a null request was assigned.
    /// </summary>
    protected bool m_InvalidRequest;


    private AsyncOperation _request;
    protected AsyncOperation m_Request
    {
        get
        {
            return _request;
        }

        set
        {
            _request = value;
            // A null request marks the operation invalid, which IsDone treats as finished instead
            // of waiting indefinitely.
            m_InvalidRequest = _request == null;
        }
    }

    protected abstract string AssetName
    {
        get;
    }

      
    /// <summary>
    /// Every derived operation registers here, before its own constructor body runs.
    /// </summary>
    public AssetBundleLoadAsynOperation()
    {
        AssetBundleDownloader.AddInProgressOperation(this);
    }

    /// <summary>
    /// Checked in order: invalid request, recorded error (logged with AssetName), finished request;
    /// the base check runs only when none of them applies.
    /// </summary>
    public override bool IsDone()
    {
        bool done = false;


        if (m_InvalidRequest)
        {
            done = true;
        }
        else if (!string.IsNullOrEmpty(m_DownloadingError))
        {
            done = true;
            Debug.LogError("download error : " + AssetName + " : " + m_DownloadingError);

        }
        else if (m_Request != null &&
            m_Request.isDone)
        {
            done = true;
        }
        if (!done)
        {
            return base.IsDone();
        }
        else
        {
            return done;
        }
    }
}

/// <summary>
/// LOAD BUNDLE DEPENDENCY
/// </summary>
public class AssetBundleLoadBundleOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    bool isBundleLoaded = false;


    /// <summary>
    /// Has no AsyncOperation; it completes once the bundle and all its dependencies are registered.
    /// </summary>
    public AssetBundleLoadBundleOperation(string bundleName)
    {
        m_AssetBundleName = bundleName;
        AssetBundleDownloader.AddInProgressOperation(this);
    }



    #region inherited method


    /// <summary>
    /// Returns false as soon as the bundle is loaded, so the downloader drops it; the error out
    /// parameter is refreshed on every call.
    /// </summary>
    public override bool Update()
    {
        isBundleLoaded = AssetBundleManager.IsAssetBundleLoaded(m_AssetBundleName, out m_DownloadingError,true);

        return !isBundleLoaded;
    }

    /// <summary>
    /// True after Update has once seen the bundle loaded; before that only a recorded error ends
    /// the wait.
    /// </summary>
    public override bool IsDone()
    {
        if (isBundleLoaded)
        {
            return true;
        }

        return base.IsDone();
    }
    #endregion
}

public class AssetBundleLoadLevelOperation : AssetBundleLoadAsynOperation
{
    protected string m_AssetBundleName = string.Empty;
    protected string m_LevelName = string.Empty;
 

    /// <summary>
    /// The scene load is not started here but on the first Update after the bundle is loaded.
    /// </summary>
    public AssetBundleLoadLevelOperation(string assetbundleName, string levelName)
    { 
        AssetLoader.Log("asset op load level additive from bundle : " + levelName);
        m_AssetBundleName = assetbundleName;
        m_LevelName = levelName;
    }

    protected override string AssetName
    {
        get
        {
            return string.Format("{0} : {1}", m_AssetBundleName, m_LevelName);
        }
    }

    public override bool Update()
    {
        if (m_Request != null)
        {
            return false;
        }

        bool loaded = AssetBundleManager.IsAssetBundleLoaded(m_AssetBundleName, out m_DownloadingError, true);

        if (loaded)
        {
            // Additive mode keeps already open scenes; if LoadSceneAsync returns null, the setter
            // marks the operation invalid and therefore done.
            m_Request = SceneManager.LoadSceneAsync(m_LevelName, LoadSceneMode.Additive);
            AssetLoader.Log("bundle loaded, load level additive : " + m_LevelName);
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool IsDone()
    {
        if (base.IsDone())
        {
        }

        return base.IsDone();
    }
}


/// <summary>
/// simule LOAD ASSET BUNDLE ASYNC for loading asset asynchronously from resources
/// </summary>
public class AssetBundleSimulatedLoadLevelOperation : AssetBundleLoadAsynOperation
{
   
    protected string m_LevelName = string.Empty;
    
    public AssetBundleSimulatedLoadLevelOperation(string levelName)
    {
        AssetLoader.Log("asset op SIMULATED load level additive " + levelName);

        m_LevelName = levelName;
    }


    protected override string AssetName
    {
        get
        {
            return string.Format("{0}", m_LevelName);
        }
    }

    /// <summary>
    /// Starts the scene load on its first tick and leaves the polling list at once; IsDone then
    /// follows m_Request.
    /// </summary>
    public override bool Update()
    {
        if (m_Request != null)
        {
            return false;
        }

        
        m_Request = SceneManager.LoadSceneAsync(m_LevelName, LoadSceneMode.Additive);
            
        return false;
        
    }
}

public static class ExtensionTest
{
    /// <summary>
    /// Returns null both for a null operation and for one whose load has not finished.
    /// </summary>
    public static T GetAsset<T>(this AssetBundleLoadAssetOperation<T> op) where T : UnityEngine.Object
    {
        if (op != null)
        {
            return op.GetAssetUnsafe();
        }

        return null;
    }
}

/// <summary>
/// LOAD ASSET ASYN OPERATION
/// </summary>

public abstract class AssetBundleLoadAssetOperation<T> : AssetBundleLoadAsynOperation
where T : UnityEngine.Object
{
    /// <summary>
    /// Does not wait: returns null until the load has finished.
    /// </summary>
    public abstract T GetAssetUnsafe();
}


/// <summary>
/// simule LOAD ASSET ASYN OPERATION for loading asset asynchronously from resources
/// </summary>
public class AssetBundleLoadAssetOperationSimulation<T> : AssetBundleLoadAssetOperation<T>
where T : UnityEngine.Object
{
    ResourceRequest resourceRequest = null;
    string resourcePath = string.Empty;
    
    public AssetBundleLoadAssetOperationSimulation(string resourceAssetPath)
    {
        AssetLoader.Log("asset op from resources " + resourceAssetPath);

        resourcePath = resourceAssetPath;
        // The Resources load starts here, so no polling is needed and Update returns false on the
        // first tick.
        resourceRequest = Resources.LoadAsync<T>(resourceAssetPath);

        m_Request = resourceRequest;
    }

    protected override string AssetName
    {
        get
        {
            return resourcePath;
        }
    }
    
    /// <summary>
    /// The asset is cast with 'as', so an object of another type also yields null.
    /// </summary>
    public override T GetAssetUnsafe()
    {
        if ((resourceRequest != null) && resourceRequest.isDone)
            return resourceRequest.asset as T;
        else
            return null;
    }

    public override bool Update()
    {
         return false;
    }
}


public class AssetBundleLoadAssetOperationFull<T> : AssetBundleLoadAssetOperation<T>
    where T : UnityEngine.Object
{
    protected string m_AssetBundleName;

    protected string m_AssetName;

    protected AssetBundleRequest bundleRequest;

    /// <summary>
    /// Only stores names; the asset load starts from Update once the bundle is loaded.
    /// </summary>
    public AssetBundleLoadAssetOperationFull(string bundleName, string assetName)
    {
        AssetLoader.Log("asset op from bundle " + bundleName + "      asset : " + assetName);
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
    }

    protected override string AssetName
    {
        get 
        {
            return string.Format("{0} : {1}", m_AssetBundleName, m_AssetName); 
        }
    }

    public override T GetAssetUnsafe()
    {
        if ((bundleRequest != null) && bundleRequest.isDone)
            return bundleRequest.asset as T;
        else
            return null;

    }

    public override bool Update()
    {
        if (m_Request != null)
        {
            return false;
        }


        bool loaded = AssetBundleManager.IsAssetBundleLoaded(m_AssetBundleName, out m_DownloadingError,true);

        if (loaded)
        {
            
            AssetLoader.Log("asset bundle loaded : " + m_AssetBundleName  +". try load asset : " + m_AssetName);

            // GetAssetFromBundleAsync returns null when, for example, the bundle lacks the asset
            // name; m_Request then marks the operation invalid, IsDone turns true and
            // GetAssetUnsafe returns null.
            bundleRequest = AssetBundleManager.GetAssetFromBundleAsync<T>(m_AssetBundleName, m_AssetName);
            m_Request = bundleRequest;
            
            return false;
        }
        // Bundle or a dependency not loaded yet, or an error recorded: stays in the polling list.
        return true;
    }
}
