/*
 * Loads or downloads master data for the version given in CurrentVersionInfo. IsMasterLoaded is
 * set once that call completes. Progress reads directly from the master data object so a gauge can
 * poll it.
 */
using System.Collections;
using UnityEngine;

public class MasterDataController : MonoBehaviour
{
    public bool IsMasterLoaded { get; private set; }

    public float Progress {
        get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Progress; }
    }

	public Coroutine DoMasterDataLoad()
	{
        // The flag is cleared before starting, so a poll right after this call does not see a
        // previous load as finished.
        IsMasterLoaded = false;

		return StartCoroutine( LoadMasterData_IE() );
	}

    IEnumerator LoadMasterData_IE()
    {
        yield return MonoSingleton<WebModelData>.GetInstance.MasterData.LoadOrDownloadMaster( 
            MonoSingleton<WebModelData>.GetInstance.CurrentVersionInfo.MasterDataVersion );

        IsMasterLoaded = true;
    }
}
