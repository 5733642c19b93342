using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// What the heroes picked up in the battle: the drops (sent at quest/end), the map coins and the
/// objective items of an ItemCollection mission.
/// </summary>
public class BattleDropManager : SimpleSingleton<BattleDropManager>
{
	public List<MasterData_DropObject> ObtainedDrops = new List<MasterData_DropObject>();

	public int MapCoinCount { get; private set; }

	public int ObjectiveItemCount { get; private set; }

	private void Start()
	{
		SimpleSingleton<EnemyManager>.GetInstance.OnDeactivateEnemy += OnEnemyDefeated;
	}

	protected override void OnDestroy()
	{
		if (ASingleton<EnemyManager>.HasInstance())
		{
			SimpleSingleton<EnemyManager>.GetInstance.OnDeactivateEnemy -= OnEnemyDefeated;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// A defeated enemy drops the quest's next drop not taken yet, picked up at once: it flies from
	/// the enemy to the drop icon of its kind (rare for a card or a gadget)
	/// </summary>
	private void OnEnemyDefeated(AEntityContainer enemy)
	{
		MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest;
		if (quest == null)
		{
			return;
		}
		MasterData_DropObject drop = MonoSingleton<WebModelData>.GetInstance.MasterData.QuestDrops.GetDropsForQuestID(quest.quest_id).Find(d => !ObtainedDrops.Exists(o => o.id == d.id));
		if (drop == null)
		{
			return;
		}
		ObtainedDrops.Add(drop);

		Vector3 from = enemy.Entity.LocalTransform.position;
		if (drop.ObjectType == ApiConstants.ObjectTypes.Card || drop.ObjectType == ApiConstants.ObjectTypes.Gadget)
		{
			SimpleSingleton<BattleFXManager>.GetInstance.LaunchRareDropFX(from);
		}
		else
		{
			SimpleSingleton<BattleFXManager>.GetInstance.LaunchCommonDropFX(from);
		}
	}

	/// <summary>
	/// Takes the saved drops and objective item count back
	/// </summary>
	public void LoadData(List<MasterData_DropObject> drops, int objectiveItemCount)
	{
		ObtainedDrops = drops ?? new List<MasterData_DropObject>();
		ObjectiveItemCount = objectiveItemCount;
	}
}
