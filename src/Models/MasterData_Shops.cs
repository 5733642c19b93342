using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The shop master, master file key "Shops"
	/// </summary>
	[Serializable]
	public class MasterData_Shops : AMasterDataTable<MasterData_Shop>
	{
		public List<MasterData_Shop> shops
		{
			get { return rows; }
		}

		public MasterData_Shop GetShopForShopID(int shopID)
		{
			return rows.Find(x => x.shop_id == shopID);
		}

		/// <summary>
		/// The shops that raise the card box size, in master order
		/// </summary>
		public List<MasterData_Shop> GetCardBoxExtensionShopList
		{
			get { return rows.FindAll(x => x.Type == MasterData_Shop.ShopType.CardBoxExtension); }
		}

		/// <summary>
		/// The shops that raise the gadget box size, in master order
		/// </summary>
		public List<MasterData_Shop> GetGadgetBoxExtensionShopList
		{
			get { return rows.FindAll(x => x.Type == MasterData_Shop.ShopType.GadgetBoxExtension); }
		}

		/// <summary>
		/// The hero point exchange shops giving characters (cards), in master order
		/// </summary>
		public List<MasterData_Shop> GetExchangePointForCharaShopList
		{
			get { return rows.FindAll(x => x.Type == MasterData_Shop.ShopType.Shop_ExchangePointForChara); }
		}

		public List<MasterData_Shop> GetExchangePointForGadgetShopList
		{
			get { return rows.FindAll(x => x.Type == MasterData_Shop.ShopType.Shop_ExchangePointForGadget); }
		}

		public List<MasterData_Shop> GetExchangePointForItemShopList
		{
			get { return rows.FindAll(x => x.Type == MasterData_Shop.ShopType.Shop_ExchangePointForItem); }
		}

		/// <summary>
		/// Whether the shop is open now: inside its period (Periods row of type Shop), or always
		/// when it has none
		/// </summary>
		public bool CurrentPeriodCheck(int shopID)
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.IsInPeriod(MasterData_Period.PeriodTypes.Shop, shopID, true);
		}
	}
}
