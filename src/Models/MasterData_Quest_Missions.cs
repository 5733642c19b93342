using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The quest mission master, master file key "QuestMissions"
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Missions : AMasterDataTable<MasterData_Quest_Mission>
	{
		public List<MasterData_Quest_Mission> QuestMissions
		{
			get { return rows; }
		}

		public MasterData_Quest_Mission GetMissionForMissionID(int missionID)
		{
			return rows.Find(x => x.mission_id == missionID);
		}
	}
}
