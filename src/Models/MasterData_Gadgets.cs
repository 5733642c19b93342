using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gadget master, master file key "Gadgets"
	/// </summary>
	[Serializable]
	public class MasterData_Gadgets : AMasterDataTable<MasterData_Gadget>
	{
		public List<MasterData_Gadget> Gadgets
		{
			get { return rows; }
		}

		public MasterData_Gadget GetGadgetForGadgetId(int gadgetID)
		{
			return rows.Find(x => x.gadget_id == gadgetID);
		}
	}
}
