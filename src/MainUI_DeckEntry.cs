using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One deck in the deck menus: its name and a MainUI_Deck_CharacterEntry per slot (empty slots
/// included, up to MaxCharacters).
/// </summary>
public class MainUI_DeckEntry : MonoBehaviour
{
	/// <summary>
	/// How many characters one deck holds.
	/// </summary>
	public const int MaxCharacters = 3;

	public Text DeckName;
	public MainUI_Deck_CharacterEntry CharacterEntryPrefab;
	public Transform CharacterHolder;

	public List<MainUI_Deck_CharacterEntry> Characters = new List<MainUI_Deck_CharacterEntry>();

	public UserDeck Deck { get; private set; }

	public event Action<MainUI_Deck_CharacterEntry> OnTapped_MainCard;
	public event Action<MainUI_Deck_CharacterEntry, int> OnTapped_SubCard;

	/// <summary>
	/// Shows the deck; slots the deck lacks are added to it empty (user_card_id 0).
	/// </summary>
	public void Initialize(UserDeck deck)
	{
		Deck = deck;
		DeckName.text = Localization.Get("Deck") + " " + deck.deck_id;
		while (deck.characters.Count < MaxCharacters)
		{
			deck.characters.Add(new UserDeckCharacter());
		}
		while (Characters.Count < MaxCharacters)
		{
			MainUI_Deck_CharacterEntry entry = Instantiate(CharacterEntryPrefab.gameObject).GetComponent<MainUI_Deck_CharacterEntry>();
			entry.transform.SetParent(CharacterHolder, false);
			entry.gameObject.SetActive(true);
			entry.OnTapped_MainCard += onTapped_MainCard;
			entry.OnTapped_SubCard += onTapped_SubCard;
			Characters.Add(entry);
		}
		for (int i = 0; i < Characters.Count; i++)
		{
			Characters[i].Initialize(deck.characters[i], i);
		}
	}

	void onTapped_MainCard(MainUI_Deck_CharacterEntry entry)
	{
		if (OnTapped_MainCard != null)
		{
			OnTapped_MainCard(entry);
		}
	}

	void onTapped_SubCard(MainUI_Deck_CharacterEntry entry, int index)
	{
		if (OnTapped_SubCard != null)
		{
			OnTapped_SubCard(entry, index);
		}
	}
}
