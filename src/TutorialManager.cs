using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial's progress: the step the player is on, kept in the preferences. Must be
/// scene-placed, as SimpleSingleton only finds.
/// </summary>
public class TutorialManager : SimpleSingleton<TutorialManager>
{
	/// <summary>
	/// The steps in the order they are played; Finished follows the last one.
	/// </summary>
	public enum TutorialSteps
	{
		Download_01,
		Download_02,
		Battle_001,
		DeckEdit,
		Battle_002,
		Battle_003,
		Finished,
	}

	public TutorialSteps CurrentStep
	{
		get { return (TutorialSteps)Mathf.Min(PlayerPrefsHelper.GetTutorialStep(), (int)TutorialSteps.Finished); }
	}

	public bool IsFinished
	{
		get { return CurrentStep == TutorialSteps.Finished; }
	}

	/// <summary>
	/// Whether the step the player is on is played in a battle (Battle_001 to Battle_003).
	/// </summary>
	public bool IsBattle()
	{
		TutorialSteps step = CurrentStep;
		return step == TutorialSteps.Battle_001 || step == TutorialSteps.Battle_002 || step == TutorialSteps.Battle_003;
	}

	/// <summary>
	/// Moves on to the next step.
	/// </summary>
	public void SetCurrentStepFinished()
	{
		if (!IsFinished)
			PlayerPrefsHelper.SetTutorialStep((int)CurrentStep + 1);
	}

	/// <summary>
	/// Launches the content of the step the player is now on, when it is launched from here: for a
	/// download step, the slideshow of the bundle scene's AssetBundleLoadingADVController, after
	/// which the step is finished. The other steps' tutorials start themselves in their own scenes
	/// (each ATutorialController checks the step). Yield it to wait until the content has played.
	/// </summary>
	public Coroutine TryLaunchNextTutorial()
	{
		return StartCoroutine(TryLaunchNextTutorial_IE());
	}

	IEnumerator TryLaunchNextTutorial_IE()
	{
		TutorialSteps step = CurrentStep;
		if (step != TutorialSteps.Download_01 && step != TutorialSteps.Download_02)
			yield break;

		AssetBundleSceneController bundleScene = FindObjectOfType<AssetBundleSceneController>();
		if (bundleScene == null || bundleScene.ADVController == null)
			yield break;

		AssetBundleLoadingADVController slideshow = bundleScene.ADVController;
		slideshow.LaunchAnim();
		while (slideshow != null && slideshow.IsPlaying)
			yield return null;

		if (CurrentStep == step)
			SetCurrentStepFinished();
	}
}
