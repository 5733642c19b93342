using System;

namespace Models
{
	/// <summary>
	/// The count held of one item; id is the item's id in the item master
	/// </summary>
	[Serializable]
	public class UserItemInfo : WebModelBase
	{
		public int id;
		public int num;

		public MasterData_Item.Items ItemID
		{
			get { return (MasterData_Item.Items)id; }
		}
	}
}
