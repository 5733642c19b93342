/*
 * Downloads asset bundles from the configured URL, up to MaxSimultaneousDL at a time, and turns
 * finished ones into bundles registered with AssetBundleManager. DownloadAndLoadAssetBundle
 * filters out duplicates and queues a logical name. AddDownloadFromQueue then starts a
 * UnityWebRequest, records the bundle's dependencies from the uncrypted manifest and requests them
 * with the same load flag. Update polls the requests each frame, sends bundles flagged in
 * BundlesToLoad to the DecryptAndLoadBundles_IE coroutine and unloads the rest, refills free slots
 * and ticks registered load operations. Most collections are static, so they are shared by
 * whatever instance runs and are emptied by Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleDownloader : SimpleSingleton<AssetBundleDownloader>
{
    /// <summary>
    /// FIFO of logical bundle names (slash form) waiting for a free download slot;
    /// AddDownloadFromQueue always takes index 0.
    /// </summary>
    public static List<string> downloadQueue= new List<string>();


    /// <summary>
    /// Names of finished downloads as reported by AssetBundle.name; DownloadAndLoadAssetBundle
    /// compares them with the URL form ("+" separators and crypt extension) to skip download-only
    /// requests for bundles already fetched.
    /// </summary>
    public static List<string> downloadedBundles = new List<string>();

    /// <summary>
    /// Reused each frame by Update to collect finished requests, which are removed only after the
    /// foreach ends because a Dictionary cannot be modified while it is being enumerated.
    /// </summary>
    private List<string> keysToRemove = new List<string>();

    /// <summary>
    /// In-flight requests keyed by logical name; its Count is what AddDownloadFromQueue compares
    /// against MaxSimultaneousDL.
    /// </summary>
    public static Dictionary<string, UnityWebRequest> downloadingWWWs = new Dictionary<string, UnityWebRequest>();

    /// <summary>
    /// Maps a logical name to the logical names of all its dependencies, filled when its download
    /// starts; AssetBundleManager.IsAssetBundleLoaded walks it when asked to check dependencies.
    /// </summary>
    public static Dictionary<string, string[]> Dependencies = new Dictionary<string, string[]>();

    /// <summary>
    /// First failure message per logical name, written by OnError and read through
    /// HasErrorForBundle so load operations can surface it.
    /// </summary>
    private static Dictionary<string, string> Errors = new Dictionary<string, string>();

    /// <summary>
    /// Operations ticked at the end of each Update until their own Update returns false.
    /// </summary>
    private static List<AssetBundleLoadOperation> InProgressOperations = new List<AssetBundleLoadOperation>();

    // Bundle downloaded that need to be loaded after all dependencies are downloaded
    private static Dictionary<string, bool> BundlesToLoad = new Dictionary<string, bool>();

    // decryptation
    private List<AssetBundle> BundleToDecrypt = new List<AssetBundle>();
    /// <summary>
    /// Bundle currently held by the decrypt coroutine, kept in a field so reset can unload it if
    /// the coroutine is stopped midway.
    /// </summary>
    private AssetBundle CurrCryptedBundle;
    /// <summary>
    /// Logical name of the bundle being decrypted, used by DownloadAndLoadAssetBundle to ignore a
    /// second request for it; empty when idle.
    /// </summary>
    private string CurrDecryptingBundleName = string.Empty;
    /// <summary>
    /// True while DecryptAndLoadBundles_IE runs, so Update starts at most one instance of it.
    /// </summary>
    private bool IsDecrypting;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Reset();
    }


    /// <summary>
    /// Does nothing when no instance exists, leaving the static collections untouched in that case.
    /// </summary>
    public static void Reset()
    {
        if (AssetBundleDownloader.HasInstance())
        {
            AssetBundleDownloader.GetInstance.reset();
        }
    }

    private void reset()
    {
        // Stopping coroutines first halts DecryptAndLoadBundles_IE before the bundles it works on
        // are unloaded below.
        StopAllCoroutines();

        foreach (KeyValuePair<string, UnityWebRequest> keyValPair in downloadingWWWs)
        {
            UnityWebRequest www = keyValPair.Value;
            // Abort cancels the transfer and Dispose releases the request; entries are not removed
            // inside the loop because the dictionary is being enumerated, hence the Clear
            // afterwards.
            www.Abort();
            www.Dispose();

        }
        downloadingWWWs.Clear();

        downloadQueue.Clear();
        downloadedBundles.Clear();

        Dependencies.Clear();
        Errors.Clear();
        InProgressOperations.Clear();
        BundlesToLoad.Clear();

        for (int i = 0; i < BundleToDecrypt.Count; i++)
        {
            if (BundleToDecrypt[i] != null)
            {
                BundleToDecrypt[i].Unload(true);
            }
        }
        BundleToDecrypt.Clear();

        if (CurrCryptedBundle != null)
        {
            CurrCryptedBundle.Unload(true);
        }
        CurrCryptedBundle = null;
        CurrDecryptingBundleName = string.Empty;
        IsDecrypting = false;
    }

    /// <summary>
    /// Percent-encodes '+' so the folder separator introduced by GetURLBundleName reaches the
    /// server as a literal plus rather than possibly being read as a space.
    /// </summary>
    public static string customURLEncode(string url)
    {
        return url.Replace("+","%2B");
    }

    /// <summary>
    /// Maps a logical name to its download file name, e.g. "ui/menu" becomes "ui+menu.u3dcrypt"; an
    /// already converted name comes back unchanged because the extension is appended only when
    /// missing.
    /// </summary>
    public static string GetURLBundleName(string assetBundleName)
    {
        assetBundleName = assetBundleName.Replace("/", "+");
        if (!assetBundleName.EndsWith(AssetBundleSettings.AssetBundleCryptExtension))
        {
            assetBundleName += AssetBundleSettings.AssetBundleCryptExtension;
        }
        return assetBundleName;
    }

    /// <summary>
    /// Same conversion with the plain ".u3d" extension, the form ManifestUncrypted is queried with.
    /// </summary>
    static string GetUncryptedURLName(string assetBundleName)
    {
        assetBundleName = assetBundleName.Replace("/", "+");
        if (!assetBundleName.EndsWith(AssetBundleSettings.AssetBundleFileExtension))
        {
            assetBundleName += AssetBundleSettings.AssetBundleFileExtension;
        }
        return assetBundleName;
    }

    /// <summary>
    /// Inverse of both conversions: "ui+menu.u3dcrypt" gives "ui/menu.u3dcrypt", then "ui/menu".
    /// The crypt extension must be removed first; removing ".u3d" first would leave "ui/menucrypt".
    /// </summary>
    public static string GetBundleNameFromURLName(string assetBundleURLName)
    {
        string res = assetBundleURLName;
        res = res.Replace("+", "/");
        res = res.Replace(AssetBundleSettings.AssetBundleCryptExtension, string.Empty) ;
        res = res.Replace(AssetBundleSettings.AssetBundleFileExtension, string.Empty);
        return res;
    }

    /// <summary>
    /// Starts at most one download per call, only when the queue is non-empty and fewer than
    /// MaxSimultaneousDL requests are in flight; with three active requests and a cap of 3 it does
    /// nothing, and Update tries again next frame.
    /// </summary>
    private void AddDownloadFromQueue()
    {
        if (downloadQueue.Count > 0 &&

            downloadingWWWs.Count < MaxSimultaneousDL)
        {

            string assetBundleName = downloadQueue[0];
            downloadQueue.RemoveAt(0);


            string bundleURLName = GetURLBundleName(assetBundleName);
            string url = AssetBundleSettings.GetAssetBundleURL() + bundleURLName;
            string urlEscaped = AssetBundleDownloader.customURLEncode(url);

            // The hash comes from the encrypted manifest under the URL name; an unknown name gives
            // an invalid hash, and the bundle is then dropped from the queue with only a log and
            // no Errors entry.
            Hash128 hash128 = AssetBundleManager.Manifest.GetAssetBundleHash(bundleURLName);

            if (!hash128.isValid)
            {
                Debug.LogError("invalid bundle name : " + assetBundleName);
                return;
            }

            // Passing the manifest hash lets Unity's cache serve a bundle with the same hash
            // instead of downloading it again; a CRC of 0 skips the CRC check.
            UnityWebRequest www = UnityWebRequest.GetAssetBundle(urlEscaped, hash128, 0);
            
            www.Send();


        
            downloadingWWWs.Add(assetBundleName, www);

            Log("Start download : " + bundleURLName + " FROM : " + urlEscaped);

            DialogManager.OpenDialog_DownloadGauge();

            bool needLoad = false;
            // The load flag is read under the URL name, the key DownloadAndLoadAssetBundle writes,
            // and is passed to every dependency, so a bundle to be loaded also gets its
            // dependencies loaded.
            bool keyExists = BundlesToLoad.TryGetValue(bundleURLName, out needLoad);

            string bundleUncryptedURLName = GetUncryptedURLName(assetBundleName);
            string[] deps = null;

            bool depsKeyExists = Dependencies.TryGetValue(assetBundleName, out deps);
            // Dependencies are read from the uncrypted manifest under the ".u3d" name and
            // converted to logical names in the loop below before being stored.
            deps = AssetBundleManager.ManifestUncrypted.GetAllDependencies(bundleUncryptedURLName);

            if (deps.Length > 0)
            {
                for (int i = 0; i < deps.Length; i++)
                {
                    deps[i] = GetBundleNameFromURLName(deps[i]);
                    // Each dependency passes the same duplicate checks; it starts at once if a
                    // slot is still free, otherwise it waits in the queue.
                    DownloadAndLoadAssetBundle(deps[i], needLoad);

                }
            }

            if (!depsKeyExists)
            {
                Dependencies.Add(assetBundleName, deps);
            }
            else
            {
                Dependencies[assetBundleName] = deps;
            }

        }
    }
    /// <summary>
    /// Returns early when the bundle is already registered with AssetBundleManager, when the
    /// manifests are not set, when it is decrypting, waiting to decrypt, in flight or queued, or,
    /// for download-only requests, when it was already downloaded; otherwise it queues the name and
    /// tries to start it at once.
    /// </summary>
    public void DownloadAndLoadAssetBundle(string assetBundleName, bool needLoad)
    {
        string error = string.Empty;

        // Check if bundle is already loaded
        if (AssetBundleManager.IsAssetBundleLoaded(assetBundleName, out error, false))
        {
            Log("asset bundle already loaded : " + assetBundleName);
            return;
        }
        else if (!AssetBundleManager.IsReady)
        {
            Log("asset bundle manager not ready : " + assetBundleName);
            return;
        }

        string assetBundleURLName = GetURLBundleName(assetBundleName);

        // The flag is recorded before the duplicate checks below, so a load request for a bundle
        // already in flight still takes effect when Update sees it finish; a false request never
        // clears an existing true flag.
        if (needLoad)
        {
            // bundle do not exists in dictionnary : means download already done
            // force the boolean
            if (!BundlesToLoad.ContainsKey(assetBundleURLName))
            {
                BundlesToLoad.Add(assetBundleURLName, needLoad);
            }
            else
            {
                BundlesToLoad[assetBundleURLName] = needLoad;
            }

        }
        else // check if already downloaded this asset bundle because it can be in a dependency and we do not need to load it
            if (downloadedBundles.Contains(assetBundleURLName))
        {
            Log("asset bundle already downloaded : " + assetBundleURLName);
            return;
        }

        if (!string.IsNullOrEmpty(CurrDecryptingBundleName) &&
            CurrDecryptingBundleName == assetBundleName)
        {
            Log("asset bundle already is decrypting : " + assetBundleURLName);
            return;
        }

        // Pending decrypt entries carry the URL name, so they are compared with assetBundleURLName
        // rather than the logical name.
        if (BundleToDecrypt.Exists(x => x != null && x.name == assetBundleURLName))
        {
            Log("asset bundle already in decrypt phase : " + assetBundleURLName);
            return;
        }

        if (downloadingWWWs.ContainsKey(assetBundleName))
        {
            Log("asset bundle already in download list : " + assetBundleName);
            return;
        }

        if (downloadQueue.Contains(assetBundleName))
        {
            Log("asset bundle already in download queue : " + assetBundleName);
            return;
        }

        downloadQueue.Add(assetBundleName);
        AddDownloadFromQueue();
    }



    /// <summary>
    /// Unity calls this only while the component is enabled; OnError disables it, so polling stops
    /// after the frame with the first failure.
    /// </summary>
    void Update()
    {
        keysToRemove.Clear();

        bool done = false;
        foreach (KeyValuePair<string, UnityWebRequest> keyValPair in downloadingWWWs)
        {
            UnityWebRequest www = keyValPair.Value;

            if (www.error != null)
            {
                OnError(keyValPair.Key, www.url, www.error);
                continue;
            }


            // Only the first request without an error drives the shared gauge; with three active
            // downloads the gauge shows the first one enumerated.
            if (!done)
            {
                done = true;
                DialogManager.GetInstance.DownloadGaugeController.SetValue(www.downloadProgress);
            }

            if (www.isDone)
            {
                Log("finished downloading : " + keyValPair.Key);
                DialogManager.CloseDialog_DownloadGauge();
                // Prepare this download for deletion
                AssetBundle bundle = (www.downloadHandler as DownloadHandlerAssetBundle).assetBundle;

                if (bundle == null)
                {
                    OnError(keyValPair.Key, www.url, "bundle is null");
                    continue;
                }

                keysToRemove.Add(keyValPair.Key);

                downloadedBundles.Add(bundle.name);

                bool needLoad = false;
                bool keyExists = BundlesToLoad.TryGetValue(bundle.name, out needLoad);

                // A bundle whose URL name is missing from BundlesToLoad leaves needLoad false and
                // is unloaded instead of decrypted.
                if (needLoad)
                {
                    // start decryption of it
                   
                    BundleToDecrypt.Add(bundle);
                    if (!IsDecrypting)
                    {
                        StartCoroutine(DecryptAndLoadBundles_IE());
                    }
                }
                else
                {
                    // no need to decrypt it , just unload it
                    bundle.Unload(true);
                }

                // Handles at most one completed download per frame; other finished requests are
                // picked up on later frames.
                break;
            }
        }

        for (int i = 0; i < keysToRemove.Count; i++)
        {
            string key = keysToRemove[i];
            UnityWebRequest www = downloadingWWWs[key];
            downloadingWWWs.Remove(key);

            www.Dispose();
        }

        // HANDLE WAITING QUEUE
        if (downloadQueue.Count > 0)
        {
            // Refills at most one freed slot per frame.
            AddDownloadFromQueue();
        }


        // The index advances only when an operation is kept, because RemoveAt shifts the next
        // element into position i.
        for (int i = 0; i < InProgressOperations.Count;)
        {
            if (!InProgressOperations[i].Update())
            {
                InProgressOperations.RemoveAt(i);
            }
            else
                i++;
        }
    }

    /// <summary>
    /// Looks the bundle up by logical name; error is null when no failure was recorded.
    /// </summary>
    public bool HasErrorForBundle(string bundleName, out string error)
    {
        bool hasErr = Errors.TryGetValue(bundleName, out error);
        return hasErr;
    }
    /// <summary>
    /// Clears both manifests so AssetBundleManager.IsReady turns false and new download requests
    /// are refused, disables this component and opens a dialog whose action defaults to
    /// ResetSceneController.ResetGame.
    /// </summary>
    private void OnError(string bundleName, string url ,string error)
    {
        string erroMsg = string.Format("Failed downloading bundle {0} from {1}: {2}", bundleName,url, error);

        Debug.LogError("ASSET BUNDLE error : " + erroMsg);

        if (!Errors.ContainsKey(bundleName))
        {
            Errors.Add(bundleName, erroMsg);
        }

        AssetBundleManager.ClearManifests();

        this.enabled = false;

        string text = Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR");
        if (closeGameAction == null)
            closeGameAction = ResetSceneController.ResetGame;
        DialogManager.OpenDialog_OK(text, closeGameAction, true);
    }

    static Action closeGameAction;

    /// <summary>
    /// Handles BundleToDecrypt in FIFO order until it is empty, yielding while assets and bundles
    /// load, so bundles Update adds in the meantime are handled by the same run.
    /// </summary>
    IEnumerator DecryptAndLoadBundles_IE()
    {
        IsDecrypting = true;

        while (BundleToDecrypt.Count > 0)
        {
            CurrCryptedBundle = BundleToDecrypt[0];
            BundleToDecrypt.RemoveAt(0);

            if (CurrCryptedBundle != null)
            {

                // The downloaded bundle's name is in URL form; converting it gives the logical key
                // used by AssetBundleManager and the duplicate check.
                string bundleName = GetBundleNameFromURLName(CurrCryptedBundle.name);

                CurrDecryptingBundleName = bundleName;

                Log("start decrypt : " + bundleName);

                AssetBundle bundle = null;
                if (AssetBundleSettings.UseEncryption)
                {
                    byte[] decryptedData = null;

                    // get the asset data
                    string assetName = CurrCryptedBundle.GetAllAssetNames()[0];
                    AssetBundleRequest op = CurrCryptedBundle.LoadAssetAsync<TextAsset>(assetName);
                    yield return op;

                    // mandatory unload, because Decrypt will load the whole bundle, and unity do not want 2 times the same bundle
                    TextAsset encryptedTextData = op.asset as TextAsset;
                    CurrCryptedBundle.Unload(false);
                    CurrCryptedBundle = null;

                    // decrypt the asset
                    byte[] encryptedData = encryptedTextData.bytes;
                    // A null result skips the memory load, leaving bundle null and taking the
                    // error branch below.
                    decryptedData = AesEncryptor.Decrypt(encryptedData);


                    if (decryptedData != null)
                    {
                        var bundleOp = AssetBundle.LoadFromMemoryAsync(decryptedData);
                        yield return bundleOp;
                        bundle = bundleOp.assetBundle;
                    }

                    encryptedTextData = null;
                    encryptedData = null;

                }
                else
                {
                    bundle = CurrCryptedBundle;
                }

                Log("decrypt finished : " + bundleName);

                if (bundle != null)
                {
                    // load the bundle
                    Log("Add decrypted bundle : " + bundleName);
                    // Renaming to the logical name registers it under the key that
                    // IsAssetBundleLoaded and the load operations look up.
                    bundle.name = bundleName;
                    AssetBundleManager.AddAssetBundle(bundle);
                }
                else
                {
                    // Nothing is added to Errors here, so operations waiting for this bundle
                    // receive no error message.
                    Debug.LogError("Error with bundle : " + bundleName);
                }
            }
            CurrCryptedBundle = null;
            CurrDecryptingBundleName = string.Empty;
           
        }

        // Cleared only once the list is empty, so the next flagged download makes Update start a
        // new run.
        IsDecrypting = false;
        yield break;
    }




    /// <summary>
    /// Called from operation constructors; the operation is then ticked by each following Update
    /// until it returns false.
    /// </summary>
    public static void AddInProgressOperation(AssetBundleLoadOperation operation)
    {
        InProgressOperations.Add(operation);
    }

    /// <summary>
    /// Empty body: every Log call in this class produces no output.
    /// </summary>
    public static void Log(string message)
    {
    }

    static int MaxSimultaneousDL = 3;
}
