using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The reply of shop/buy for stamina: the item counts it changed, the new stamina and its time
	/// </summary>
	[Serializable]
	public class Shop_BuyItemResponseModel : WebModelBase
	{
		public List<UserItemInfo> item = new List<UserItemInfo>();
		public long stamina;
		public long stamina_ts;
	}
}
