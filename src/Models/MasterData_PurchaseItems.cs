using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The orb pack master, master file key "PurchaseItems"
	/// </summary>
	[Serializable]
	public class MasterData_PurchaseItems : AMasterDataTable<MasterData_PurchaseItem>
	{
		public List<MasterData_PurchaseItem> PurchaseItems
		{
			get { return rows; }
		}

		public MasterData_PurchaseItem GetPurchaseItemForProductID(string productID)
		{
			return rows.Find(x => x.product_id == productID);
		}
	}
}
