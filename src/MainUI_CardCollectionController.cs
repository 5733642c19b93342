using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUI_CardCollectionController : AUIMenuEventListener
{
	public MainUI_CardCollectionEntry EntryPrefab;
	public Transform Holder;

	/// <summary>
	/// Entries are kept per card and reused on later refreshes instead of being created again.
	/// </summary>
	private Dictionary<Models.MasterData_Card, MainUI_CardCollectionEntry> EntryForCard = new Dictionary<Models.MasterData_Card, MainUI_CardCollectionEntry>();
	
	public override Coroutine Initialize()
	{
		return StartCoroutine(Initialize_IE());
	}

	private IEnumerator Initialize_IE()
	{
		yield break;
	}

	private MainUI_CardCollectionEntry GenerateNewEntry()
	{
		GameObject newEntryGO = Instantiate(EntryPrefab.gameObject);
		// Set Holder
		newEntryGO.transform.SetParent(Holder, false);
		// get entry
		return newEntryGO.GetComponent<MainUI_CardCollectionEntry>();
	}

	public override void OnMenuActivate()
	{
		// Refreshes before the base activation so entries are filled when the menu shows.
		Refresh();

		base.OnMenuActivate();
	}

	private void Refresh()
	{
		var cards = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.Cards;

		for (int i = 0; i < cards.Count; i++)
		{
			// get new entry else get entry
			MainUI_CardCollectionEntry entry = null;
			bool foundEntry = EntryForCard.TryGetValue(cards[i], out entry);
			// A destroyed entry compares equal to null in Unity; the new entry replaces it under
			// the same key.
			if (!foundEntry || entry == null)
			{
				// Not initialized, generate new entry
				entry = GenerateNewEntry();
				EntryForCard[cards[i]] = entry;
			}
			// if found entry, show with card data.
			entry.Initialize(cards[i], cards[i].IsObtained);

			entry.gameObject.SetActive(true);
		}
	}

	public void OnTap_Help()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_CARDCOLLECTION_HELP, Localization.Get("WebView_Title_Help"), false);
	}
}
