using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// The tutorial's progress: the step the player is on, kept in the preferences. Must be
/// scene-placed, as SimpleSingleton only finds.
/// </summary>
public class TutorialManager : SimpleSingleton<TutorialManager>
{
	/// <summary>
	/// The steps in the order they are played; Finished follows the last one. The first download
	/// leads straight into the first battle; the second slideshow plays at the bundle scene's next
	/// visit (RefreshAPIScene, after the battle's result), before the main scene's deck edit.
	/// </summary>
	public enum TutorialSteps
	{
		Download_01,
		Battle_001,
		Download_02,
		DeckEdit,
		Battle_002,
		Battle_003,
		Finished,
	}

	/// <summary>
	/// The quest of each battle step: its maps are the stages of the tutorial's bundle pack
	/// (AssetBundleBatchDownloader.BundlePack_Tutorial, "battlescenes/stages/{quest_id}{map, 2 digits}").
	/// </summary>
	static readonly Dictionary<TutorialSteps, int> BattleQuestIDs = new Dictionary<TutorialSteps, int>
	{
		{ TutorialSteps.Battle_001, 1010001 },
		{ TutorialSteps.Battle_002, 1010002 },
		{ TutorialSteps.Battle_003, 1010003 },
	};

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
	/// battle step, its quest, as a solo quest is started (the battle scene then loads, its tutorial
	/// starting itself there). A download step's slideshow plays at the bundle scene's next visit
	/// (AssetBundleSceneController), and the deck-edit step's tutorial starts itself in the main
	/// scene (each ATutorialController checks the step). Yield it to wait until the quest has been
	/// started.
	/// </summary>
	public Coroutine TryLaunchNextTutorial()
	{
		return StartCoroutine(TryLaunchNextTutorial_IE());
	}

	IEnumerator TryLaunchNextTutorial_IE()
	{
		if (IsBattle())
			yield return StartCoroutine(LaunchBattle_IE(CurrentStep));
	}

	/// <summary>
	/// Starts the step's quest alone, with no support, from whatever scene the player is in (a
	/// quest starter of its own is made in that scene when it has none), then goes to the battle.
	/// </summary>
	IEnumerator LaunchBattle_IE(TutorialSteps step)
	{
		MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.GetQuestForID(BattleQuestIDs[step]);
		if (quest == null)
		{
			Debug.LogError("No quest for the tutorial step " + step);
			yield break;
		}

		CurrentQuestModel questModel = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
		questModel.Clear();
		questModel.SelectedQuest = quest;

		BattleQuestStarter starter = BattleQuestStarter.HasInstance() ? BattleQuestStarter.GetInstance : new GameObject("BattleQuestStarter").AddComponent<BattleQuestStarter>();
		yield return starter.LaunchBattleQuest(false);
		if (starter.IsSuccess)
			starter.GoToBattleScene();
	}
}
