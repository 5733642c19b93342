using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The map group master, master file key "MapGroups"
	/// </summary>
	[Serializable]
	public class MasterData_MapGroups : AMasterDataTable<MasterData_MapGroup>
	{
		/// <summary>
		/// A new list of the quest's maps in sort order, empty when it has none
		/// </summary>
		public List<MasterData_MapGroup> GetMapGroupsForQuestID(int questID)
		{
			List<MasterData_MapGroup> groups = rows.FindAll(x => x.quest_id == questID);
			groups.Sort((x, y) => x.sort.CompareTo(y.sort));
			return groups;
		}
	}
}
