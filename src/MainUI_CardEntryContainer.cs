/*
 * Scene singleton that owns every card entry widget, one per user card, drawn from a pool sized to
 * the card inventory. Static CardFilter and CardSort are shared across lists. ApplyFilterAndSort
 * rebuilds or re-sorts the filtered list lazily, only when their IsApplied flags are cleared.
 * Cards added later are inserted straight into their sorted position, and the static Add, Remove
 * and Refresh helpers do nothing when no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Models;

public class MainUI_CardEntryContainer : SimpleSingleton<MainUI_CardEntryContainer> {
	public static CardInventory_Filter  CardFilter =  new CardInventory_Filter();
	public static CardInventory_Sort    CardSort =    new CardInventory_Sort();

	private PoolSystem<UICardEntry> CardEntryPool = new PoolSystem<UICardEntry>();

	public UICardEntry CardEntryPrefab;
	public UICardEntry RemoveCardEntryPrefab;
	public UICardEntry RemoveCardEntry                          { get; private set; }

	public Transform Holder;

	/// <summary>
	/// Maps each user card to its single entry, so adding the same card twice is ignored.
	/// </summary>
	private Dictionary<UserCard, UICardEntry> Cards = new Dictionary<UserCard, UICardEntry>();

	private List<UICardEntry> CardEntries = new List<UICardEntry>();
	/// <summary>
	/// Holds only entries passing CardFilter, kept in CardSort order.
	/// </summary>
	private List<UICardEntry> SortedCardEntries = new List<UICardEntry>();

	protected override void Awake()
    {
		CardFilter.Clear();

		// The pool is pre-built at the inventory size.
		var maxUnits = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();

		// Clear, previous scene's residues.
		CardEntryPool.GeneratePoolFromPrefab(CardEntryPrefab, maxUnits, Holder);

		// Generates Remove entry.
		var removeEntryGo = GameObject.Instantiate(RemoveCardEntryPrefab.gameObject, Holder, false);
        removeEntryGo.GetComponent<RectTransform>().Stretch();
		RemoveCardEntry = removeEntryGo.GetComponent<UICardEntry>();
		
		StartCoroutine(GenerateEntries());
	}

	IEnumerator GenerateEntries() {
		// All the work runs before the only yield, so the loading lock is held just while the
		// entries are generated.
		WorldManager.GetInstance.AddLoadingLock(this);
		for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.card.Count; i++) {
			AddEntry(MonoSingleton<WebModelData>.GetInstance.UserInfos.card[i]);
		}
		WorldManager.GetInstance.ReleaseLoadingLock(this);
        yield break;
    }

	public UICardEntry GenerateNewEntry(UserCard userCard) {
		var entry = CardEntryPool.Get();
		entry.Initialize(userCard);
		entry.SetInteractive(true);
		entry.gameObject.SetActive(true);

		return entry;
	}

	void AddEntry(UserCard userCard) {
		UICardEntry entry = null;
		if (!Cards.TryGetValue(userCard, out entry)) {
			entry = GenerateNewEntry(userCard);
			Cards.Add(userCard, entry);
			CardEntries.Add(entry);
			if (CardFilter.FilterPredicate(entry)) {
				// BinarySearch returns the bitwise complement of the insertion point when no equal
				// entry exists. For example, -3 becomes 2, which keeps the list sorted.
				var index = SortedCardEntries.BinarySearch(entry, CardSort.GetComparison());
				if (index < 0) {
					index = ~index;
				}
				SortedCardEntries.Insert(index, entry);
			}
		}
	}

	void RemoveEntry(UserCard userCard) {
		UICardEntry entry = null;
		if (Cards.TryGetValue(userCard, out entry)) {
			// The entry is deactivated rather than destroyed.
			entry.gameObject.SetActive(false);
			Cards.Remove(userCard);
			CardEntries.Remove(entry);
			SortedCardEntries.Remove(entry);
		}
	}

	public bool HasFilterOrSortChanges() {
		return !CardFilter.IsApplied || !CardSort.IsApplied;
	}

    public void ApplyFilterAndSort() {
        // When the filter changed, every entry is first sent back to Holder, the filtered list is
        // rebuilt from all entries, then sorted, and both flags are marked applied.
        if (!CardFilter.IsApplied) {
			GetCards().ForEach(x => HideCardEntry(x));
			SortedCardEntries = GetCards().FindAll(CardFilter.FilterPredicate);
            CardFilter.SetApplied();

			SortedCardEntries.Sort(CardSort.GetComparison());
			CardSort.SetApplied();
		}

		// A sort-only change just re-sorts the existing filtered list.
		if (!CardSort.IsApplied) {
			SortedCardEntries.Sort(CardSort.GetComparison());
			CardSort.SetApplied();
		}
    }

    public List<UICardEntry> GetCards() {				
		return CardEntries;
	}

	public List<UICardEntry> GetFilteredSortedCards() {
		ApplyFilterAndSort();
		return SortedCardEntries;
	}

	public void HideCardEntry(UICardEntry cardEntry) {
		// Hiding only reparents to this container's Holder; the entry's active state is left
		// unchanged.
		cardEntry.transform.SetParent(Holder);
	}

    private void RefreshCardEntry(UserCard userCard) {
		UICardEntry entry = null;
		if (Cards.TryGetValue(userCard, out entry)) {
			entry.Refresh();
		}
    }

	public static void AddUserCard(UserCard userCard) {
		if (HasInstance()) {
			GetInstance.AddEntry(userCard);
		}
	}

	public static void RemoveUserCard(UserCard userCard) {
		if (HasInstance()) {
			GetInstance.RemoveEntry(userCard);
		}
	}

	public static void RefreshCardEntryForUserCard(UserCard userCard) {
		if (HasInstance()) {
			GetInstance.RefreshCardEntry(userCard);
		}
	}
}
