using System;

namespace Models
{
	/// <summary>
	/// One way to draw a gacha: draw_count draws for consume_num of the item consume_item_id; the
	/// bonus_id rows of GachaBonuses come with it
	/// </summary>
	[Serializable]
	public class MasterData_GachaPrice : WebModelBase
	{
		public int gacha_id;
		public int draw_count;
		public int consume_item_id;
		public int consume_num;
		public int bonus_id;

		/// <summary>
		/// The item paid, an item id of the item master
		/// </summary>
		public int ConsumeItem
		{
			get { return consume_item_id; }
		}

		public MasterData_GachaPrice Clone()
		{
			return (MasterData_GachaPrice)MemberwiseClone();
		}
	}
}
