using System;

namespace Models
{
	/// <summary>
	/// A character the player owns; id is the user's own id for it, character_id the master id
	/// </summary>
	[Serializable]
	public class UserCharacter : WebModelBase
	{
		public int id;
		public int character_id;
		public int level = 1;
		public long exp;

		/// <summary>
		/// The character's row in the loaded character master, null when it has none
		/// </summary>
		public MasterData_Character Character
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(character_id); }
		}
	}
}
