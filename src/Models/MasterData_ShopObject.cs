using System;

namespace Models
{
	/// <summary>
	/// What one purchase of a shop gives: num of the object (object_type, object_id). A box
	/// extension gives its size item (CardInventoryMax or GadgetInventoryMax), num being the slots
	/// added
	/// </summary>
	[Serializable]
	public class MasterData_ShopObject : WebModelBase, IRewardInfo
	{
		public int shop_id;
		public int object_type;
		public int object_id { get; set; }
		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
