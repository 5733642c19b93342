using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The quest sub-mission master, master file key "QuestSubMissions"
	/// </summary>
	[Serializable]
	public class MasterData_Quest_SubMissions : AMasterDataTable<MasterData_Quest_SubMission>
	{
		public List<MasterData_Quest_SubMission> QuestSubMissions
		{
			get { return rows; }
		}

		/// <summary>
		/// A new list of the quest's sub-missions, in sub_mission_id order
		/// </summary>
		public List<MasterData_Quest_SubMission> GetSubMissionsForQuestID(int questID)
		{
			List<MasterData_Quest_SubMission> list = rows.FindAll(x => x.quest_id == questID);
			list.Sort((a, b) => a.sub_mission_id.CompareTo(b.sub_mission_id));
			return list;
		}
	}
}
