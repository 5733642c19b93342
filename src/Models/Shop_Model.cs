using System;

namespace Models
{
	/// <summary>
	/// A shop entry, named by its shop id in the shop master
	/// </summary>
	[Serializable]
	public class Shop_Model : WebModelBase
	{
		public int shopID;

		/// <summary>
		/// The shop's row in the loaded shop master, null when it has none
		/// </summary>
		public MasterData_Shop MasterShop
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetShopForShopID(shopID); }
		}
	}
}
