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
	/// Moves on to the next step.
	/// </summary>
	public void SetCurrentStepFinished()
	{
		if (!IsFinished)
			PlayerPrefsHelper.SetTutorialStep((int)CurrentStep + 1);
	}
}
