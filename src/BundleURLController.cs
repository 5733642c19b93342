/*
 * Fetches the asset bundle base URL from a text file named by platform and version, and stores the
 * response text in GameConfig. On a network error it logs, shows a generic network error dialog
 * that resets the game, and leaves IsURLSet false. Callers yield on RefreshBundleURL and then
 * check IsURLSet.
 */
using System.Collections;
using UnityEngine;

public class BundleURLController : MonoBehaviour
{
    public bool IsURLSet { get; private set; }
    public bool IsRefreshing { get; private set; }

	public Coroutine RefreshBundleURL()
	{
        // A call made during a refresh returns null and leaves both flags as they are.
        if (!IsRefreshing)
        {
            IsURLSet = false;
            return StartCoroutine( RefreshBundleURL_IE() );
        }
		return null;
	}

    IEnumerator RefreshBundleURL_IE()
    {
        IsURLSet = false;
        IsRefreshing = true;

        string platform = AssetBundleManager.GetCurrentPlatformFolderName();
        string version = "1.0.0";
        if (!IsURLSet)
        {
            yield return DoProcess_IE(platform, version);
        }
        IsRefreshing = false;
    }

    IEnumerator DoProcess_IE(string platform, string version)
    {
        // The file name is platform, a dot, then the version, e.g. platform "Android" with version
        // "1.0.0" gives "Android.1.0.0.txt" under the base address.
        string bundleURL = string.Format("{0}{1}.{2}.txt", "https://init.game-api.example/", platform, version);
        WWW bundleRequest = new WWW(bundleURL);
        yield return bundleRequest;
        
        if (bundleRequest.error != null)
        {
            Debug.LogError(bundleRequest.error);

            string message = Localization.Get("ERROR_MSG_GENERIC_NETWORK");
            DialogManager.OpenDialog_OK(message, ResetSceneController.ResetGame);
        }
        else
        {
            // The whole response body is used as the URL as-is, without trimming.
            string url = bundleRequest.text;
            GameConfig.SetBundleURI(url);
            IsURLSet = true;
        }
    }
}
