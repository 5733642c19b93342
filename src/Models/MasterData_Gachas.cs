using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gacha master, master file key "Gachas"
	/// </summary>
	[Serializable]
	public class MasterData_Gachas : AMasterDataTable<MasterData_Gacha>
	{
		public List<MasterData_Gacha> Gachas
		{
			get { return rows; }
		}
	}
}
