using System.Collections.Generic;
using Models;

/// <summary>
/// The sub-missions of the quest being played, each checked against the battle's statistics when
/// the quest ends.
/// </summary>
public class BattleSubMissionManager : SimpleSingleton<BattleSubMissionManager>
{
	/// <summary>
	/// One sub-mission of the quest: SubMissionIndex is its place in the quest's list (from 0)
	/// </summary>
	public class BattleSubMission
	{
		public int SubMissionIndex { get; private set; }
		public MasterData_Quest_SubMission MasterData { get; private set; }

		public BattleSubMission(int index, MasterData_Quest_SubMission masterData)
		{
			SubMissionIndex = index;
			MasterData = masterData;
		}

		/// <summary>
		/// Whether the battle so far meets the goal
		/// </summary>
		public bool IsSuccess()
		{
			BattleStatisticsManager.StatisticData stats = SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics;
			switch (MasterData.SubMissionType)
			{
				case MasterData_Quest_SubMission.SubMissionTypes.ClearTime:
					return stats.BattleTimer <= MasterData.value1;
				case MasterData_Quest_SubMission.SubMissionTypes.MaxContinue:
					return stats.ContinueUsedCount <= MasterData.value1;
				case MasterData_Quest_SubMission.SubMissionTypes.MaxUnitDown:
					return stats.DefeatedUnitCount <= MasterData.value1;
				case MasterData_Quest_SubMission.SubMissionTypes.MinSkillUse:
					return stats.SkillUsedCount >= MasterData.value1;
			}
			return true;
		}
	}

	public List<BattleSubMission> subMissions = new List<BattleSubMission>();

	void Start()
	{
		subMissions.Clear();
		MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest;
		if (quest != null)
		{
			List<MasterData_Quest_SubMission> questSubMissions = quest.QuestSubMissions;
			for (int i = 0; i < questSubMissions.Count; i++)
			{
				subMissions.Add(new BattleSubMission(i, questSubMissions[i]));
			}
		}
	}
}
