using System;

namespace Models
{
	/// <summary>
	/// A shop of the shop master: what the shop is for (shop_type), the text the shop entry shows,
	/// and the price of one purchase, consume_num of the item consume_item_id. What one purchase
	/// gives is in the ShopObjects master, under the same shop_id
	/// </summary>
	[Serializable]
	public class MasterData_Shop : WebModelBase
	{
		/// <summary>
		/// The screens the shops are listed on, by shop_type
		/// </summary>
		public enum ShopType
		{
			None = 0,
			Stamina = 1,
			CardBoxExtension = 2,
			GadgetBoxExtension = 3,
			Shop_ExchangePointForChara = 4,
			Shop_ExchangePointForGadget = 5,
			Shop_ExchangePointForItem = 6,
		}

		public int shop_id;
		public int shop_type;
		public string description;

		/// <summary>
		/// The item paid (MasterData_Item.Items). The orbs are two items, the free and the paid
		/// ones: a shop asking for either takes their sum, the free orbs first
		/// </summary>
		public int consume_item_id;
		public int consume_num;

		/// <summary>
		/// How many times a user may buy it, 0 for no limit
		/// </summary>
		public int max_cnt;

		/// <summary>
		/// shop_type as the code names it (the nested type takes the name ShopType)
		/// </summary>
		public ShopType Type
		{
			get { return (ShopType)shop_type; }
		}
	}
}
