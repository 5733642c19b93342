using System.Collections;
using System.Collections.Generic;
using Models;

/// <summary>
/// Sends deck/update with a deck's slots; on success the reply's decks replace the local ones.
/// </summary>
public class MainUI_Deck_APIController : APIMonoBehaviour
{
	public bool Succeeded { get; private set; }

	/// <summary>
	/// {deck_id, characters: [{user_card_id (0 for an empty slot), gadget_id: [user gadget ids]}]}
	/// -> {deck: [every deck of the user]}.
	/// </summary>
	public UnityEngine.Coroutine DoAPI(int deckID, List<UserDeckCharacter> characters)
	{
		Succeeded = false;
		Hashtable input = new Hashtable();
		input.Add("deck_id", deckID);
		List<Hashtable> slots = new List<Hashtable>();
		foreach (UserDeckCharacter character in characters)
		{
			Hashtable slot = new Hashtable();
			slot.Add("user_card_id", character.user_card_id);
			slot.Add("gadget_id", character.gadget_id.ToArray());
			slots.Add(slot);
		}
		input.Add("characters", slots.ToArray());
		return DoAPI("deck/update", input, true);
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);
		ArrayList decks = data["deck"] as ArrayList;
		if (decks == null)
		{
			DoError_APISuccessWithParsingError();
			return;
		}
		UserInfos infos = WebModelData.GetInstance.UserInfos;
		foreach (object row in decks)
		{
			UserDeck deck = new UserDeck();
			deck.LoadData(row as Hashtable);
			int index = infos.deck.FindIndex(x => x.deck_id == deck.deck_id);
			if (index >= 0)
			{
				infos.deck[index] = deck;
			}
			else
			{
				infos.deck.Add(deck);
			}
		}
		Succeeded = true;
	}
}
