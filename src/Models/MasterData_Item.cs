using System;

namespace Models
{
	/// <summary>
	/// An item of the item master
	/// </summary>
	[Serializable]
	public class MasterData_Item : WebModelBase
	{
		/// <summary>
		/// The items the code names; each value is the item's item_id
		/// </summary>
		public enum Items
		{
			PaidPurchaseItem = 1,
			FreePurchaseItem = 2,
			InGameCurrency = 3,
			CardInventoryMax = 4,
			GadgetInventoryMax = 5,
			HeroPoint = 6,
			TicketLessonSlot = 7,
			SubGame_Short = 8,
			SubGame_Medium = 9,
			SubGame_Long = 10,
		}

		public int item_id;

		/// <summary>
		/// The most that can be held, 0 for no limit
		/// </summary>
		public int max_count;

		public string name;

		/// <summary>
		/// The item as the code names it
		/// </summary>
		public Items Item
		{
			get { return (Items)item_id; }
		}
	}
}
