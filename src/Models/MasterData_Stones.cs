using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The stone master, master file key "Stones"
	/// </summary>
	[Serializable]
	public class MasterData_Stones : AMasterDataTable<MasterData_Stone>
	{
		public List<MasterData_Stone> Stones
		{
			get { return rows; }
		}

		public MasterData_Stone GetStoneForStoneID(int stoneID)
		{
			return rows.Find(x => x.stone_id == stoneID);
		}
	}
}
