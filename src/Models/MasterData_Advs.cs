using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The story scene (ADV) master, master file key "Advs"
	/// </summary>
	[Serializable]
	public class MasterData_Advs : AMasterDataTable<MasterData_Adv>
	{
		public List<MasterData_Adv> Advs
		{
			get { return rows; }
		}
	}
}
