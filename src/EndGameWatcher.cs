/*
 * Decides when a battle is won or lost and passes the outcome to BattlePhaseManager. On Start the
 * component disables itself, subscribes to phase changes and builds its win and lose condition
 * lists from the selected quest's main mission. When the phase becomes Battle, every condition
 * receives OnLevelLoaded and the component re-enables itself so that Update runs. On each frame in
 * battle all conditions are updated, but only a master client that has not just changed master
 * checks for a win and then a loss, and calls SetWin or SetLose. Sending an outcome also stops any
 * further checking.
 */
using UnityEngine;
using System.Collections.Generic;

using Models;


public class EndGameWatcher : MonoBehaviour 
{
	/// <summary>
	/// Gates the checks in Update. It is set on entering battle and cleared once an outcome is
	/// sent, so the result is not reported again on later frames.
	/// </summary>
	private bool CheckEndGame = false;

	/// <summary>
	/// A win needs every entry here to be verified, while a single verified lose entry is enough to
	/// lose.
	/// </summary>
	private List<AEndGameCondition> WinConditions = new List<AEndGameCondition>();
	private List<AEndGameCondition> LoseConditions = new List<AEndGameCondition>();


	
	private void Start()
	{

		CheckEndGame = false;
		// The component starts disabled so Update is not called until OnPhaseChange sees the
		// Battle phase.
		enabled = false;

		SimpleSingleton<BattlePhaseManager>.GetInstance.OnChangePhase += OnPhaseChange;

		InitializeEndGameConditions();
	}

	/// <summary>
	/// Rebuilds both lists from scratch. A null mission, which happens when no quest is selected,
	/// falls back to a single extermination win condition.
	/// </summary>
	private void InitializeConditionsFromMission(MasterData_Quest_Mission mission)
	{
		WinConditions.Clear();
		LoseConditions.Clear();

		if(mission == null)
		{
			WinConditions.Add(new EndGameCondition_Extermination());
			return;
		}

		// Survive and ItemCollection pass mission.value1 to their condition. The three
		// extermination types and AreaProtection all share the extermination condition.
		switch(mission.ObjectiveType)
		{
			case MasterData_Quest_Mission.ObjectiveTypes.BossExtermination:
			case MasterData_Quest_Mission.ObjectiveTypes.NormalExtermination:
			case MasterData_Quest_Mission.ObjectiveTypes.OtherExtermination:
			{
				WinConditions.Add(new EndGameCondition_Extermination());
				break;
			}

			case MasterData_Quest_Mission.ObjectiveTypes.SafeArea:
			{
				WinConditions.Add(new EndGameCondition_TargetArea());
				break;
			}
			case MasterData_Quest_Mission.ObjectiveTypes.AreaProtection:
			{
				WinConditions.Add(new EndGameCondition_Extermination());
				break;
			}
			case MasterData_Quest_Mission.ObjectiveTypes.Survive:
			{
				WinConditions.Add(new EndGameCondition_Timer(mission.value1, EndGameCondition_Timer.TimerDesign.Survive));
				break;
			}
			// Protection objectives add no condition here, so they reach the fallback below, log
			// an error and get an extermination win.
			case MasterData_Quest_Mission.ObjectiveTypes.Protection_1:
			case MasterData_Quest_Mission.ObjectiveTypes.Protection_2:
			{
				break;
			}
			case MasterData_Quest_Mission.ObjectiveTypes.ItemCollection:
			{
				WinConditions.Add(new EndGameCondition_Item(mission.value1));
				break;
			}
		}

		// Empty lists would make checkWin succeed at once, because Exists on an empty list is
		// false. This block keeps at least one condition in place.
		if(WinConditions.Count == 0 && LoseConditions.Count==  0)
		{
			Debug.LogError("NO END GAME CONDITIONS SET !");
			WinConditions.Add(new EndGameCondition_Extermination());
		}

	}

	private void InitializeEndGameConditions()
	{
		MasterData_Quest_Mission mission = null;

		if(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			var missionId = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.main_mission_id;
			mission = MonoSingleton<WebModelData>.GetInstance.MasterData.QuestMissions.GetMissionForMissionID(missionId);
		}

		InitializeConditionsFromMission(mission);
	}
	
	/// <summary>
	/// Conditions are notified before checking is enabled, so none of them is updated or evaluated
	/// before its OnLevelLoaded runs.
	/// </summary>
	private void OnPhaseChange(BattlePhaseManager.States newPhase)
	{
		if(newPhase == BattlePhaseManager.States.Battle)
		{
			WinConditions.ForEach(x => x.OnLevelLoaded());
			LoseConditions.ForEach(x => x.OnLevelLoaded());

			onEnterBattle();
		}
		
	}

	private void onEnterBattle()
	{

		CheckEndGame = true;
		this.enabled = true;
	}

	private void endGame()
	{
		this.enabled = false;
		CheckEndGame = false;
	}


	/// <summary>
	/// Win needs the map loader to be settled on its last map, not mid-switch, and no win condition
	/// may be unverified.
	/// </summary>
	private bool checkWin()
	{
		if(!SimpleSingleton<BattleMapLoader>.GetInstance.IsSwitchingMap && SimpleSingleton<BattleMapLoader>.GetInstance.IsOnLastMap)
		{
			if(!WinConditions.Exists(x=> !x.IsVerified))
			{
				return true;
			}
		}
		return false;
	}

	private bool checkLose()
	{
		//	if there's no more playable entities left , return true
		if (!SimpleSingleton<PlayerManager>.GetInstance.HasAnyValidEntity())
		{
			return true;
		}

		// Any one verified lose condition ends the battle as a loss.
		for(int a = 0; a < LoseConditions.Count;a++)
		{
			if(LoseConditions[a].IsVerified)
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Also callable from the Inspector context menu. It disables checking first so that Update
	/// cannot report a second outcome.
	/// </summary>
	[ContextMenu("Force WIN")]
	public void setWin()
	{
		endGame();
		SimpleSingleton<BattlePhaseManager>.GetInstance.SetWin();
	}

	[ContextMenu("Force LOSE")]
	public void setLose()
	{
		endGame();
		SimpleSingleton<BattlePhaseManager>.GetInstance.SetLose();
	}

	// Update is called once per frame
	void Update () 
	{
		// Nothing runs, condition updates included, until WorldManager reports ready.
		if(!MonoSingleton<WorldManager>.GetInstance.IsReady) { return; }

		if(SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle && CheckEndGame)
		{

			// Conditions are updated on every client, even though only the master decides the
			// outcome below.
			LoseConditions.ForEach(x => x.Update());
			WinConditions.ForEach(x => x.Update());

			// The master skips judging while ChangedMasterClient is set. Win is checked first, so
			// if both hold on the same frame the battle is won.
			if(NetworkManager.IsMasterClient && !SimpleSingleton<BattleNetworkManager>.GetInstance.ChangedMasterClient)
			{
				if(checkWin())
				{
					setWin();
				}
				else if (checkLose())
				{
					setLose();
				}
			}
		}
	}



}
