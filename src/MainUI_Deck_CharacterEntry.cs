using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a deck in the deck menus: its main card and the gadgets (sub cards) it holds.
/// Tapping the card or a gadget place reports the slot to the deck menu.
/// </summary>
public class MainUI_Deck_CharacterEntry : MonoBehaviour
{
	/// <summary>
	/// How many gadgets one slot holds.
	/// </summary>
	public const int MaxSubCards = 2;

	public Text MainCardName;
	public Text MainCardLevel;
	public Text SubCardNames;
	public GameObject EmptyContainer;

	/// <summary>
	/// The places of the slot's gadgets, in order (tutorial targets).
	/// </summary>
	public List<Transform> SubCardEntryHolders = new List<Transform>();

	public UserDeckCharacter UserDeckCharacter { get; private set; }
	public int SlotIndex { get; private set; }

	public event Action<MainUI_Deck_CharacterEntry> OnTapped_MainCard;
	public event Action<MainUI_Deck_CharacterEntry, int> OnTapped_SubCard;

	public void Initialize(UserDeckCharacter deckCharacter, int slotIndex)
	{
		UserDeckCharacter = deckCharacter;
		SlotIndex = slotIndex;
		Refresh();
	}

	public void Refresh()
	{
		UserCard card = UserDeckCharacter != null ? UserDeckCharacter.MainCard : null;
		MainCardName.text = card != null && card.Card != null ? card.Card.card_name : "";
		MainCardLevel.text = card != null ? card.level.ToString() : "";
		EmptyContainer.SetActive(card == null);
		List<string> names = new List<string>();
		if (UserDeckCharacter != null)
		{
			foreach (UserGadget gadget in UserDeckCharacter.Gadgets)
			{
				names.Add(gadget.Gadget != null ? gadget.Gadget.gadget_name : "");
			}
		}
		SubCardNames.text = string.Join(", ", names.ToArray());
	}

	public void OnTap_MainCard()
	{
		if (OnTapped_MainCard != null)
		{
			OnTapped_MainCard(this);
		}
	}

	/// <summary>
	/// The gadget place index (0 to MaxSubCards - 1); a place past the held gadgets adds one.
	/// </summary>
	public void OnTap_SubCard(int index)
	{
		if (OnTapped_SubCard != null && index >= 0 && index < MaxSubCards)
		{
			OnTapped_SubCard(this, index);
		}
	}
}
