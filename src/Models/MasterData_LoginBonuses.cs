using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The login bonus master, master file key "LoginBonuses"
	/// </summary>
	[Serializable]
	public class MasterData_LoginBonuses : AMasterDataTable<MasterData_LoginBonus>
	{
		public List<MasterData_LoginBonus> LoginBonuses
		{
			get { return rows; }
		}

		/// <summary>
		/// The campaign of that login bonus, 0 when the master has no such bonus
		/// </summary>
		public int GetEventIDFromBonusID(int bonusID)
		{
			MasterData_LoginBonus bonus = rows.Find(x => x.bonus_id == bonusID);
			return bonus != null ? bonus.event_id : 0;
		}
	}
}
