using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gacha cut-in master, master file key "GachaEffects"
	/// </summary>
	[Serializable]
	public class MasterData_GachaEffects : AMasterDataTable<MasterData_GachaEffect>
	{
		public List<MasterData_GachaEffect> GachaEffects
		{
			get { return rows; }
		}
	}
}
