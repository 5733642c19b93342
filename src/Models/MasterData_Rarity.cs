using System;

namespace Models
{
	/// <summary>
	/// The rarity of a card or gadget. The master file has no rarity table: a rarity is known by
	/// its rarity_id alone, and shows as many stars as that id (1 is the lowest), as the list
	/// entries show it
	/// </summary>
	[Serializable]
	public class MasterData_Rarity : WebModelBase
	{
		public int rarity_id;
		public int star_num;

		/// <summary>
		/// Used when a reply fills the model by name
		/// </summary>
		public MasterData_Rarity()
		{
		}

		public MasterData_Rarity(int rarityID)
		{
			rarity_id = rarityID;
			star_num = rarityID;
		}
	}
}
