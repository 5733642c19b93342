/*
 * Drives the bundle download scene. Start subscribes to the downloader's error events, starts
 * DoDownload_IE, and either launches the slideshow on tutorial download steps or opens a tips
 * dialog. The coroutine waits for WorldManager, starts the download, feeds progress to the gauge,
 * waits for the slideshow to finish, advances the tutorial, and then loads MainScene. Any download
 * or parse error stops the coroutine and shows an OK dialog that resets the game.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleSceneController : ASceneController
{
    public AssetBundleBatchDownloader BundleDownloader;
    public AssetBundleLoadingADVController ADVController;
    public UIGauge DLGauge;

	void Start()
	{
        BundleDownloader.OnWWWError += OnWWWError;
        // Parse errors and network errors go to the same handler.
        BundleDownloader.OnParseError += OnWWWError;

        StartCoroutine(DoDownload_IE());

        var currTutorialStep = SimpleSingleton<TutorialManager>.GetInstance.CurrentStep;
        var isASBundleStep = (currTutorialStep == TutorialManager.TutorialSteps.Download_01 || currTutorialStep == TutorialManager.TutorialSteps.Download_02) ? true : false;
        if (isASBundleStep) {
            ADVController.LaunchAnim();
        } else {
            DialogManager.OpenDialog_Tips();
        }
	}

    void OnWWWError(string error)
    {
        Debug.LogError(error);
        DialogManager.CloseDialog_Tips();
        DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR") , OnPressedOkAfterError, true);
        // This stops DoDownload_IE, so MainScene is not loaded. The slideshow runs on another
        // component and keeps going.
        StopAllCoroutines();
    }

    void OnPressedOkAfterError()
    {
        ResetSceneController.ResetGame();
    }

    void RefreshDisplay(float totalProgress)
    {
        DLGauge.SetValue(totalProgress);
    }

    IEnumerator DoDownload_IE()
    {
        yield return new WaitUntil(() => MonoSingleton<WorldManager>.GetInstance.IsReady == true);

        BundleDownloader.LaunchDownloadProcess();

        RefreshDisplay(0);
        while (BundleDownloader.IsDone == false) {
            // TotalProgress is read only once the bundle count is known, so the gauge holds at 0
            // until then.
            if (BundleDownloader.TotalBundle > 0) {
                RefreshDisplay(BundleDownloader.TotalProgress);
            }
            yield return 0;
        }
        RefreshDisplay(1);

        // If the slideshow was never launched, IsPlaying is false and this continues at once.
        yield return new WaitUntil(() => ADVController.IsPlaying == false);

        var currTutorialStep = SimpleSingleton<TutorialManager>.GetInstance.CurrentStep;
        if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished == false) {
            var isASBundleStep = (currTutorialStep == TutorialManager.TutorialSteps.Download_01 || currTutorialStep == TutorialManager.TutorialSteps.Download_02) ? true : false;
            if (isASBundleStep) {
                // The download step is marked finished before the next tutorial is tried.
                SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();
            }

            yield return SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
        }

        // WorldManager readiness is checked again before the scene change.
        if (MonoSingleton<WorldManager>.GetInstance.IsReady == true) {
            DialogManager.CloseDialog_Tips();
            WorldManager.LoadLevel("MainScene", true);
        }
    }
}
