using UnityEngine;

/// <summary>
/// The battle scene's tutorial hub: which action the running battle tutorial teaches now (the
/// level design's graph checks it, IsInBattleTutorialStep) and the actions reported done (the
/// graph's SetTutorialStepCleared), passed on to the sub-tutorial that waits for them. The three
/// sub-tutorials are its own; each plays only at its step. Must be scene-placed, as
/// SimpleSingleton only finds.
/// </summary>
public class BattleTutorialManager : SimpleSingleton<BattleTutorialManager>
{
	/// <summary>
	/// What the player is taught; None while nothing is.
	/// </summary>
	public enum Actions
	{
		None,
		Move,
		Swipe,
		Attack,
		Skill,
		BossSpawnFinished,
	}

	#region fields

	public SubTutorial_Battle001 Battle001;
	public SubTutorial_Battle002 Battle002;
	public SubTutorial_Battle003 Battle003;

	#endregion

	#region method

	/// <summary>
	/// The current action of the sub-tutorial of the step the player is on, None at other steps.
	/// </summary>
	public Actions GetCurrentAction()
	{
		switch (SimpleSingleton<TutorialManager>.GetInstance.CurrentStep)
		{
			case TutorialManager.TutorialSteps.Battle_001:
				return Battle001.CurrentAction;
			case TutorialManager.TutorialSteps.Battle_002:
				return Battle002.CurrentAction;
			case TutorialManager.TutorialSteps.Battle_003:
				return Battle003.CurrentAction;
			default:
				return Actions.None;
		}
	}

	/// <summary>
	/// Ends the wait of the sub-tutorial that waits for the action: Move and Attack in the first
	/// battle, the boss's arrival in the third. The others end on their own (a dodge, a skill, a
	/// tap). A report that comes while no wait runs changes nothing.
	/// </summary>
	public void SetActionCompleted(Actions action)
	{
		switch (action)
		{
			case Actions.Move:
				Battle001.ReceivedEnd_Move();
				break;
			case Actions.Attack:
				Battle001.ReceivedEnd_Attack();
				break;
			case Actions.BossSpawnFinished:
				Battle003.ReceiveAction_BossSpawnFinished();
				break;
		}
	}

	#endregion
}
