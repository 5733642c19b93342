using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The quest drop master, master file key "QuestDrops"
	/// </summary>
	[Serializable]
	public class MasterData_QuestDrops : AMasterDataTable<MasterData_DropObject>
	{
		/// <summary>
		/// A new list of the quest's drops in id order, empty when it has none
		/// </summary>
		public List<MasterData_DropObject> GetDropsForQuestID(int questID)
		{
			List<MasterData_DropObject> drops = rows.FindAll(x => x.quest_id == questID);
			drops.Sort((x, y) => x.id.CompareTo(y.id));
			return drops;
		}
	}
}
