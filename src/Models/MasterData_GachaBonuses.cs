using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gacha bonus master, master file key "GachaBonuses"
	/// </summary>
	[Serializable]
	public class MasterData_GachaBonuses : AMasterDataTable<MasterData_GachaBonus>
	{
		/// <summary>
		/// The bonuses of that bonus id; empty for 0 or an unknown id
		/// </summary>
		public List<MasterData_GachaBonus> GetBonusForBonusID(int bonusID)
		{
			return rows.FindAll(x => x.bonus_id == bonusID);
		}
	}
}
