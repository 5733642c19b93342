/*
 * Holds the item master's rows and finds one item by id, the named overload casting its enum to
 * the item_id it stands for.
 */
using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The item master, master file key "Items"
	/// </summary>
	[Serializable]
	public class MasterData_Items : AMasterDataTable<MasterData_Item>
	{
		public List<MasterData_Item> Items
		{
			get { return rows; }
		}

		public MasterData_Item GetItemForItemID(int itemID)
		{
			// Null when no row has that id; the first match wins if ids repeat.
			return rows.Find(x => x.item_id == itemID);
		}

		public MasterData_Item GetItemForItemID(MasterData_Item.Items item)
		{
			return GetItemForItemID((int)item);
		}
	}
}
