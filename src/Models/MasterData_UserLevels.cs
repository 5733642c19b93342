using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The player level master, master file key "UserLevels": one row per level
	/// </summary>
	[Serializable]
	public class MasterData_UserLevels : AMasterDataTable<MasterData_UserLevel>
	{
		public List<MasterData_UserLevel> UserLevels
		{
			get { return rows; }
		}

		/// <summary>
		/// The row of that level, null when the master has none
		/// </summary>
		public MasterData_UserLevel GetUserLevelForLevel(int level)
		{
			return rows.Find(x => x.level == level);
		}
	}
}
