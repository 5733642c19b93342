using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The shop object master, master file key "ShopObjects"
	/// </summary>
	[Serializable]
	public class MasterData_ShopObjects : AMasterDataTable<MasterData_ShopObject>
	{
		public List<MasterData_ShopObject> ShopObjects
		{
			get { return rows; }
		}

		/// <summary>
		/// What one purchase of that shop gives, in master order; empty when nothing
		/// </summary>
		public List<MasterData_ShopObject> GetShopObjectsForShopID(int shopID)
		{
			return rows.FindAll(x => x.shop_id == shopID);
		}
	}
}
