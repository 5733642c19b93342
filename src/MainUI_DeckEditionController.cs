using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// The DeckEdition menu: tapping a slot's card or gadget place opens Deck_ObjectSelection; the
/// object confirmed there (null removes) is put in the slot, the deck is sent with deck/update and
/// the menu comes back. The first slot's card can be changed but not removed.
/// </summary>
public class MainUI_DeckEditionController : MainUI_DeckController
{
	public MainUI_Deck_APIController APIController;

	private MainUI_Deck_ObjectSelectionController selection;
	private int editingSlot = -1;
	private int editingSubCard = -1;

	protected override void OnTapped_MainCard(MainUI_Deck_CharacterEntry entry)
	{
		editingSlot = entry.SlotIndex;
		editingSubCard = -1;
		MainUI_Deck_ObjectSelectionController.ReplaceToCardSelection(entry.SlotIndex != 0);
		StartCoroutine(ListenToSelection_IE());
	}

	protected override void OnTapped_SubCard(MainUI_Deck_CharacterEntry entry, int index)
	{
		// A slot without a card holds no gadget.
		if (entry.UserDeckCharacter == null || entry.UserDeckCharacter.MainCard == null)
		{
			return;
		}
		editingSlot = entry.SlotIndex;
		editingSubCard = Mathf.Min(index, entry.UserDeckCharacter.gadget_id.Count);
		MainUI_Deck_ObjectSelectionController.ReplaceToGadgetSelection();
		StartCoroutine(ListenToSelection_IE());
	}

	/// <summary>
	/// The selection menu is in its own scene: its events are joined once it is loaded.
	/// </summary>
	IEnumerator ListenToSelection_IE()
	{
		UIMenu menu = null;
		while ((menu = UIMenuManager.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection)) == null)
		{
			yield return null;
		}
		MainUI_Deck_ObjectSelectionController loaded = menu.MenuEventListener as MainUI_Deck_ObjectSelectionController;
		if (loaded != null && loaded != selection)
		{
			selection = loaded;
			selection.OnConfirmCard += onConfirmCard;
			selection.OnConfirmGadget += onConfirmGadget;
		}
	}

	void onConfirmCard(UserCard card)
	{
		if (editingSlot < 0 || editingSubCard >= 0 || (card == null && editingSlot == 0))
		{
			return;
		}
		List<UserDeckCharacter> characters = copyCurrentDeck();
		characters[editingSlot].user_card_id = card != null ? card.id : 0;
		if (card == null)
		{
			characters[editingSlot].gadget_id.Clear();
		}
		StartCoroutine(Save_IE(characters));
	}

	void onConfirmGadget(UserGadget gadget)
	{
		if (editingSlot < 0 || editingSubCard < 0)
		{
			return;
		}
		List<UserDeckCharacter> characters = copyCurrentDeck();
		List<int> gadgets = characters[editingSlot].gadget_id;
		if (gadget == null)
		{
			if (editingSubCard < gadgets.Count)
			{
				gadgets.RemoveAt(editingSubCard);
			}
		}
		else if (editingSubCard < gadgets.Count)
		{
			gadgets[editingSubCard] = gadget.id;
		}
		else
		{
			gadgets.Add(gadget.id);
		}
		StartCoroutine(Save_IE(characters));
	}

	List<UserDeckCharacter> copyCurrentDeck()
	{
		List<UserDeckCharacter> characters = new List<UserDeckCharacter>();
		foreach (UserDeckCharacter character in WebModelData.GetInstance.UserInfos.CurrentDeck.characters)
		{
			UserDeckCharacter copy = new UserDeckCharacter();
			copy.user_card_id = character.user_card_id;
			copy.gadget_id = new List<int>(character.gadget_id);
			characters.Add(copy);
		}
		return characters;
	}

	/// <summary>
	/// Sends the deck; whatever the answer, the selection menu goes back to this one.
	/// </summary>
	IEnumerator Save_IE(List<UserDeckCharacter> characters)
	{
		editingSlot = -1;
		editingSubCard = -1;
		yield return APIController.DoAPI(WebModelData.GetInstance.UserInfos.CurrentDeck.deck_id, characters);
		yield return UIMenuManager.GetInstance.Back();
		RefreshDecks();
	}
}
