using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The loading tips, master file key "Tips"
	/// </summary>
	[Serializable]
	public class MasterData_Tips : AMasterDataTable<MasterData_Tip>
	{
		public List<MasterData_Tip> Tips
		{
			get { return rows; }
		}

		/// <summary>
		/// Any one tip, null when there are none
		/// </summary>
		public MasterData_Tip GetRandomTips()
		{
			if (rows.Count == 0)
			{
				return null;
			}
			return rows[UnityEngine.Random.Range(0, rows.Count)];
		}
	}
}
