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
	}
}
