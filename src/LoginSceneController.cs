/*
 * Runs the login scene's startup sequence. The steps are a version check (maintenance sends to
 * another scene), the bundle URL, new-user creation if needed, login, a master data download with
 * a gauge, an optional post-migration sync and deck generation. It then waits for a tap and loads
 * the asset bundle scene. Each step's controller is yielded and its result flag checked; a failed
 * step stops the sequence here.
 */
using System.Collections;
using UnityEngine;

public class LoginSceneController : ASceneController
{
    public UITweener TapToStartContainer;

    public VersionCheckController versionCheckController;
    public BundleURLController bundleURLController;
    public MasterDataController masterDataController;
    public NewUserCreatorController newUserCreatorController;
    public LoginController loginController;
	public Migration_CardAPIController migrationCardController;
	public Migration_ChallengeAPIController migrationChallengeController;

    public UITweener LoadingTweener;

    void Start()
    {
        TapToStartContainer.ResetToBeginning();
        
        // When the account is already logged in, the sequence does not run and only the reset tap
        // prompt is left.
        if (!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
        {
            StartCoroutine(DoLogin_IE());
        }
    }

    IEnumerator DoLogin_IE()
    {
        LoadingTweener.PlayForward();
        yield return versionCheckController.DoVersionCheck(false);
        if (!versionCheckController.IsVersionChecked)
        {
            yield break;
        }
        if (versionCheckController.IsInMaintenance)
        {
            WorldManager.ForceLoadLevel("MaintenanceScene", true);
            yield break;
        }
        
        yield return bundleURLController.RefreshBundleURL();
        if (!bundleURLController.IsURLSet)
        {
            yield break;
        }

        bool hasExistingUser = checkUser();

        if (!hasExistingUser)
        {
            // The loading tween is reversed while the agreement and user-creation UI is shown, and
            // played forward again afterwards.
            LoadingTweener.PlayReverse();
            yield return newUserCreatorController.DoNewUserCreate();
            if (newUserCreatorController.Cancelled)
            {
                yield break; // Cancelled (disagree with conditions)
            }
            LoadingTweener.PlayForward();
        }
        
        // Runs for both new and existing users, since user creation does not log in by itself.
        yield return loginController.DoLogin();
        if (loginController.FailedToLogIn)
        {
            yield break;
        }

        DialogManager.OpenDialog_DownloadGauge();
        // The load is not yielded directly, so the loop below can push the progress into the gauge
        // every frame until IsMasterLoaded turns true.
        masterDataController.DoMasterDataLoad();
        while (!masterDataController.IsMasterLoaded)
        {
            MonoSingleton<DialogManager>.GetInstance.DownloadGaugeController.SetValue( masterDataController.Progress );
            yield return null;
        }
        DialogManager.CloseDialog_DownloadGauge();

		// The migration flag is cleared only after both calls succeed, so a failure leaves it set
		// and both calls run again on the next login.
		if (PlayerPrefsHelper.IsPostMigrationFlagSet())
		{
			yield return migrationCardController.LaunchAPI();
			if (!migrationCardController.IsSuccess)
			{
				yield break;
			}

			yield return migrationChallengeController.LaunchAPI();
			if (!migrationChallengeController.IsSuccess)
			{
				yield break;
			}

			PlayerPrefsHelper.ClearPostMigrationFlag();
		}

		// Decks are generated only after master data and any migration data are in place.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.GenerateDecks();

        LoadingTweener.PlayReverse();
        // Waits out the loading tween's fade before showing the tap prompt.
        yield return new WaitForSeconds(LoadingTweener.duration);
        
        TapToStartContainer.PlayForward();

        // Polls each frame for the first press of mouse button 0.
        while (!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }

        TapToStartContainer.PlayReverse();

        // Login and master data are checked again before the collection is marked and the next
        // scene loads.
        if (MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn && MonoSingleton<WebModelData>.GetInstance.MasterData.IsLoaded)
        {
            // The cards and gadgets held at login count as obtained (the collection shows them).
            MonoSingleton<WebModelData>.GetInstance.UserInfos.card.ForEach(x => x.Card.IsObtained = true);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget.ForEach(x => x.Gadget.IsObtained = true);
            WorldManager.LoadLevel("AssetBundleScene");
        }
    }

    bool checkUser() {
        return MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated;
    }
}
