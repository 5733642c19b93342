using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The character level master, master file key "CharacterLevels"
	/// </summary>
	[Serializable]
	public class MasterData_CharacterLevels : AMasterDataTable<MasterData_CharacterLevel>
	{
		public List<MasterData_CharacterLevel> CharacterLevels
		{
			get { return rows; }
		}

		public MasterData_CharacterLevel GetLevel(int level)
		{
			return rows.Find(x => x.level == level);
		}

		/// <summary>
		/// The highest level of the master, 1 when it is empty
		/// </summary>
		public int MaxLevel
		{
			get
			{
				int max = 1;
				foreach (MasterData_CharacterLevel row in rows)
				{
					max = Math.Max(max, row.level);
				}
				return max;
			}
		}
	}
}
