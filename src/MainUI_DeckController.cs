using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Base of the deck menus: one MainUI_DeckEntry per deck of the user (padded to MaxDeckCount),
/// the current deck (UserInfos.CurrentDeckIndex) shown, the others hidden; the arrows page through
/// them and make the shown deck the current one.
/// </summary>
public class MainUI_DeckController : AUIMenuEventListener
{
	public MainUI_DeckEntry DeckEntryPrefab;
	public Transform DeckHolder;

	public List<MainUI_DeckEntry> DeckEntries = new List<MainUI_DeckEntry>();

	public MainUI_DeckEntry CurrentDeckEntry
	{
		get
		{
			int index = WebModelData.GetInstance.UserInfos.CurrentDeckIndex;
			return index < DeckEntries.Count ? DeckEntries[index] : null;
		}
	}

	/// <summary>
	/// The entries are built as soon as the menu's scene is loaded, so that they can be reached
	/// (the deck-edit tutorial points at them) before the menu is first shown.
	/// </summary>
	void Awake()
	{
		RefreshDecks();
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		RefreshDecks();
	}

	public void RefreshDecks()
	{
		UserInfos infos = WebModelData.GetInstance.UserInfos;
		infos.GenerateDecks();
		UserDeck current = infos.CurrentDeck;
		while (DeckEntries.Count < infos.deck.Count)
		{
			MainUI_DeckEntry entry = Instantiate(DeckEntryPrefab.gameObject).GetComponent<MainUI_DeckEntry>();
			entry.transform.SetParent(DeckHolder, false);
			entry.OnTapped_MainCard += OnTapped_MainCard;
			entry.OnTapped_SubCard += OnTapped_SubCard;
			DeckEntries.Add(entry);
		}
		for (int i = 0; i < DeckEntries.Count; i++)
		{
			bool shown = i < infos.deck.Count;
			if (shown)
			{
				DeckEntries[i].Initialize(infos.deck[i]);
			}
			DeckEntries[i].gameObject.SetActive(shown && infos.deck[i] == current);
		}
	}

	public void OnTap_NextDeck()
	{
		changeDeck(1);
	}

	public void OnTap_PreviousDeck()
	{
		changeDeck(-1);
	}

	void changeDeck(int step)
	{
		UserInfos infos = WebModelData.GetInstance.UserInfos;
		if (infos.deck.Count == 0)
		{
			return;
		}
		infos.CurrentDeckIndex = (infos.CurrentDeckIndex + step + infos.deck.Count) % infos.deck.Count;
		RefreshDecks();
	}

	protected virtual void OnTapped_MainCard(MainUI_Deck_CharacterEntry entry)
	{
	}

	protected virtual void OnTapped_SubCard(MainUI_Deck_CharacterEntry entry, int index)
	{
	}
}
