using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A deck: its number (1-based) and its character slots
	/// </summary>
	[Serializable]
	public class UserDeck : WebModelBase
	{
		public int deck_id;
		public List<UserDeckCharacter> characters = new List<UserDeckCharacter>();

		/// <summary>
		/// The character slots, as the menus name them
		/// </summary>
		public List<UserDeckCharacter> DeckCharacters
		{
			get { return characters; }
		}

		/// <summary>
		/// Whether a slot holds the user card of that id
		/// </summary>
		public bool ContainsUserCard(int userCardID)
		{
			return characters.Exists(x => x != null && x.user_card_id == userCardID);
		}

		/// <summary>
		/// Whether a slot holds the user gadget of that id
		/// </summary>
		public bool ContainsGadget(int userGadgetID)
		{
			return characters.Exists(x => x != null && x.gadget_id != null && x.gadget_id.Contains(userGadgetID));
		}
	}
}
