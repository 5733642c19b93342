using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The card and gadget level master, master file key "CardLevels": one row per level of each
	/// level_type
	/// </summary>
	[Serializable]
	public class MasterData_CardLevels : AMasterDataTable<MasterData_CardLevel>
	{
		public List<MasterData_CardLevel> CardLevels
		{
			get { return rows; }
		}

		/// <summary>
		/// The row of that level on that curve, null when the master has none
		/// </summary>
		public MasterData_CardLevel GetCardLevel(int levelType, int level)
		{
			return rows.Find(x => x.level_type == levelType && x.level == level);
		}

		/// <summary>
		/// The level reached from level with exp gained inside it: each level's exp is used up in
		/// turn, e.g. rows of 100 and 150 take level 1 with 300 exp to level 3. It stops at the
		/// first level without a row or with no exp to gain, so the result may pass the object's
		/// own cap; callers clamp it
		/// </summary>
		public int GetLevelForExpAndType(int levelType, int level, long exp)
		{
			MasterData_CardLevel row = GetCardLevel(levelType, level);
			while (row != null && row.exp > 0 && exp >= row.exp)
			{
				exp -= row.exp;
				level++;
				row = GetCardLevel(levelType, level);
			}
			return level;
		}
	}
}
