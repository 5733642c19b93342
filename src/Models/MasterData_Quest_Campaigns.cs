using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The quest campaign master, master file key "QuestCampaigns"
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Campaigns : AMasterDataTable<MasterData_Quest_Campaign>
	{
		public List<MasterData_Quest_Campaign> QuestCampaigns
		{
			get { return rows; }
		}

		/// <summary>
		/// A new list of the campaigns set on that quest, empty when there are none
		/// </summary>
		public List<MasterData_Quest_Campaign> GetCampaignsForQuestID(int questID)
		{
			return rows.FindAll(x => x.quest_id == questID);
		}
	}
}
