using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The character master, master file key "Characters"
	/// </summary>
	[Serializable]
	public class MasterData_Characters : AMasterDataTable<MasterData_Character>
	{
		public List<MasterData_Character> Characters
		{
			get { return rows; }
		}

		public MasterData_Character GetCharacterForCharacterID(int characterID)
		{
			return rows.Find(x => x.character_id == characterID);
		}
	}
}
