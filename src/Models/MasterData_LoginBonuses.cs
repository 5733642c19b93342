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
		/// The bonus given on that counter at that count (a comeback bonus: of that rank), null when none
		/// </summary>
		public MasterData_LoginBonus GetBonus(MasterData_LoginBonus.BonusType type, int count)
		{
			return rows.Find(x => x.event_id == 0 && x.bonus_type == (int)type && (type == MasterData_LoginBonus.BonusType.ComebackLoginCount ? x.rank : x.count) == count);
		}

		public MasterData_LoginBonus GetBonusForBonusID(int bonusID)
		{
			return rows.Find(x => x.bonus_id == bonusID);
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
