using System;

namespace Models
{
	/// <summary>
	/// An orb pack of the platform's store: product_id there, its name and price shown in the shop,
	/// and the paid orbs (PaidPurchaseItem) it gives
	/// </summary>
	[Serializable]
	public class MasterData_PurchaseItem : WebModelBase, IPurchasableItemModel
	{
		public string product_id { get; set; }
		public string name;
		public int price;
		public int num;
	}
}
