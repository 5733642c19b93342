using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A quest of the quest master: its name, its stamina cost, its difficulty, whether it is
	/// played solo, online or both, and its main mission (main_mission_id in the quest mission
	/// master)
	/// </summary>
	[Serializable]
	public class MasterData_Quest : WebModelBase
	{
		public enum Difficulties
		{
			Normal = 1,
			Hard = 2,
		}

		public enum MultiTypes
		{
			ALL = 0,
			SoloOnly = 1,
			MultiOnly = 2,
		}

		public int quest_id;
		public string name;
		public int cost;
		public int difficulty = (int)Difficulties.Normal;
		public int multi_type;
		public int main_mission_id;
		public int chapter_id;
		public int sort;

		/// <summary>
		/// The level of the quest's enemies
		/// </summary>
		public int level = 1;

		/// <summary>
		/// The victory stage played after the last map (BattleScenes/VictoryStages/win_id); 0 for
		/// the default one
		/// </summary>
		public int win_id;

		/// <summary>
		/// How many times the player may continue after losing
		/// </summary>
		public int continue_cnt;

		/// <summary>
		/// The hero points a win gives before the rates
		/// </summary>
		public int base_hero_point;

		/// <summary>
		/// The quest whose first win unlocks this one, 0 for a quest open from the start
		/// </summary>
		public int unlock_quest_id;

		/// <summary>
		/// When the quest is open, in server unix seconds; 0 for no limit
		/// </summary>
		public long opened_at;
		public long closed_at;

		public bool IsUnlocked
		{
			get { return IsQuestCleared(unlock_quest_id); }
		}

		public bool IsOpen
		{
			get { return IsInPeriod(opened_at, closed_at); }
		}

		/// <summary>
		/// The quest's sub-missions, in sub_mission_id order
		/// </summary>
		public List<MasterData_Quest_SubMission> QuestSubMissions
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.QuestSubMissions.GetSubMissionsForQuestID(quest_id); }
		}

		/// <summary>
		/// True for 0 (no quest) or a quest the player has won
		/// </summary>
		public static bool IsQuestCleared(int questID)
		{
			if (questID <= 0)
			{
				return true;
			}
			UserQuestModel userQuest = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(questID);
			return userQuest != null && userQuest.win_cnt > 0;
		}

		/// <summary>
		/// True when the server's time is within the period; an end of 0 has no limit
		/// </summary>
		public static bool IsInPeriod(long openedAt, long closedAt)
		{
			long now = ApiManager.GetCurrentServerTimeStamp();
			return openedAt <= now && (closedAt <= 0 || now <= closedAt);
		}

		public Difficulties Difficulty
		{
			get { return (Difficulties)difficulty; }
		}

		public MultiTypes MultiType
		{
			get { return (MultiTypes)multi_type; }
		}

		/// <summary>
		/// Null when the quest mission master has no such mission
		/// </summary>
		public MasterData_Quest_Mission QuestMission
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.QuestMissions.GetMissionForMissionID(main_mission_id); }
		}

		/// <summary>
		/// The campaigns set on this quest, running or not (see MasterData_Quest_Campaign.IsValid)
		/// </summary>
		public List<MasterData_Quest_Campaign> Campaigns
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.QuestCampaigns.GetCampaignsForQuestID(quest_id); }
		}

		/// <summary>
		/// Players a room of the quest takes: 1 for a solo-only quest, else MultiPlayerCount
		/// </summary>
		public int MaxPlayerCount
		{
			get { return MultiType == MultiTypes.SoloOnly ? 1 : MultiPlayerCount; }
		}
		public const int MultiPlayerCount = 4;

		/// <summary>
		/// The area of the quest's chapter, null when either is missing from the master
		/// </summary>
		public MasterData_Area Area
		{
			get
			{
				MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
				MasterData_Chapter chapter = master.Chapters.GetChapterForID(chapter_id);
				return chapter == null ? null : master.Areas.GetAreaForID(chapter.area_id);
			}
		}

		/// <summary>
		/// The maps of the quest in play order (the map group master's rows of this quest)
		/// </summary>
		public List<MasterData_MapGroup> MapGroups
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.MapGroups.GetMapGroupsForQuestID(quest_id); }
		}

		/// <summary>
		/// True while the player has never played the quest
		/// </summary>
		public bool IsNew
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(quest_id) == null; }
		}

		/// <summary>
		/// True once the player has won the quest
		/// </summary>
		public bool IsCleared
		{
			get
			{
				UserQuestModel userQuest = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(quest_id);
				return userQuest != null && userQuest.win_cnt > 0;
			}
		}
	}
}
