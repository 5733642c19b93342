using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gacha price master, master file key "GachaPrices"
	/// </summary>
	[Serializable]
	public class MasterData_GachaPrices : AMasterDataTable<MasterData_GachaPrice>
	{
		/// <summary>
		/// The prices of that gacha, in master order
		/// </summary>
		public List<MasterData_GachaPrice> GetPricesForGachaID(int gachaID)
		{
			return rows.FindAll(x => x.gacha_id == gachaID);
		}
	}
}
