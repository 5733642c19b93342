using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The quest master, master file key "Quests"
	/// </summary>
	[Serializable]
	public class MasterData_Quests : AMasterDataTable<MasterData_Quest>
	{
		public List<MasterData_Quest> Quests
		{
			get { return rows; }
		}

		public MasterData_Quest GetQuestForID(int questID)
		{
			return rows.Find(x => x.quest_id == questID);
		}
	}
}
