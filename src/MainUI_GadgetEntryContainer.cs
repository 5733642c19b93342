/*
 * Scene singleton that owns every gadget entry widget, one per user gadget, taken from a pool
 * sized to the gadget inventory. Static GadgetFilter and GadgetSort are shared by every gadget
 * list. A list asking for GetFilteredSortedEntries gets a rebuilt filtered list when the filter
 * changed, or just a re-sort when only the sort changed. Gadgets added later are binary-inserted
 * into the sorted list if they pass the filter. The static helpers silently do nothing before an
 * instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Models;

public class MainUI_GadgetEntryContainer : SimpleSingleton<MainUI_GadgetEntryContainer> {
	public static GadgetInventory_Filter  GadgetFilter =  new GadgetInventory_Filter();
	public static GadgetInventory_Sort    GadgetSort =    new GadgetInventory_Sort();

	private PoolSystem<UIGadgetEntry> GadgetEntryPool = new PoolSystem<UIGadgetEntry>();

	public UIGadgetEntry GadgetEntryPrefab;
	public UIGadgetEntry RemoveGadgetEntryPrefab;
	public UIGadgetEntry RemoveGadgetEntry						{ get; private set; }

	public Transform Holder;

	/// <summary>
	/// One entry per user gadget; a repeated add is ignored.
	/// </summary>
	private Dictionary<UserGadget, UIGadgetEntry> Gadgets = new Dictionary<UserGadget, UIGadgetEntry>();

	private List<UIGadgetEntry> GadgetEntries = new List<UIGadgetEntry>();
	/// <summary>
	/// Subset of GadgetEntries passing GadgetFilter, ordered by GadgetSort; this is what lists lay
	/// out.
	/// </summary>
	private List<UIGadgetEntry> SortedGadgetEntries = new List<UIGadgetEntry>();

	protected override void Awake()
    {
		// The filter is reset on every scene load, but the sort keeps its previous setting.
		GadgetFilter.Clear();

		var maxUnits = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize();

		// Clear, previous scene's residues.
		GadgetEntryPool.GeneratePoolFromPrefab(GadgetEntryPrefab, maxUnits, Holder);

		// Generates Remove entry.
		var removeEntryGo = GameObject.Instantiate(RemoveGadgetEntryPrefab.gameObject, Holder, false);
        // The shared remove entry is created once here and stretched to fill its parent.
        removeEntryGo.GetComponent<RectTransform>().Stretch();
		RemoveGadgetEntry = removeEntryGo.GetComponent<UIGadgetEntry>();
		
		StartCoroutine(GenerateEntries());
	}

	IEnumerator GenerateEntries() {
		// The loading lock surrounds a loop that finishes before the first yield.
		WorldManager.GetInstance.AddLoadingLock(this);

		// A null gadget list simply yields no entries.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget != null) {
			for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget.Count; i++) {
				AddEntry(MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget[i]);
			}
		}

		WorldManager.GetInstance.ReleaseLoadingLock(this);
        yield break;
    }

	public UIGadgetEntry GenerateNewEntry(UserGadget userCard) {
		var entry = GadgetEntryPool.Get();
		entry.Initialize(userCard);
		entry.SetInteractive(true);
		entry.gameObject.SetActive(true);

		return entry;
	}

	void AddEntry(UserGadget userCard) {
		UIGadgetEntry entry = null;
		if (!Gadgets.TryGetValue(userCard, out entry)) {
			entry = GenerateNewEntry(userCard);
			Gadgets.Add(userCard, entry);
			GadgetEntries.Add(entry);
			if (GadgetFilter.FilterPredicate(entry)) {
				// A negative result is the complement of the insertion point, so ~(-1) gives 0 and
				// inserts at the front.
				var index = SortedGadgetEntries.BinarySearch(entry, GadgetSort.GetComparison());
				if (index < 0) {
					index = ~index;
				}
				SortedGadgetEntries.Insert(index, entry);
			}
		}
	}

	void RemoveEntry(UserGadget userCard) {
		UIGadgetEntry entry = null;
		if (Gadgets.TryGetValue(userCard, out entry)) {
			// Removal deactivates the entry and drops it from all three collections.
			entry.gameObject.SetActive(false);
			Gadgets.Remove(userCard);
			GadgetEntries.Remove(entry);
			SortedGadgetEntries.Remove(entry);
		}
	}

	public bool HasFilterOrSortChanges() {
		// True if either static object was changed through Copy since it was last applied.
		return !GadgetFilter.IsApplied || !GadgetSort.IsApplied;
	}

    public void ApplyFilterAndSort() {
        // A filter change sends every entry back to Holder, rebuilds the sorted list from scratch,
        // sorts it and marks both flags applied, so the sort step below is then skipped.
        if (!GadgetFilter.IsApplied) {
			GetEntries().ForEach(x => HideEntry(x));
			SortedGadgetEntries = GetEntries().FindAll(GadgetFilter.FilterPredicate);
            GadgetFilter.SetApplied();

			SortedGadgetEntries.Sort(GadgetSort.GetComparison());
			GadgetSort.SetApplied();
		}

		// When only the sort changed, the current filtered list is re-sorted in place.
		if (!GadgetSort.IsApplied) {
			SortedGadgetEntries.Sort(GadgetSort.GetComparison());
			GadgetSort.SetApplied();
		}
    }

    public List<UIGadgetEntry> GetEntries() {				
		return GadgetEntries;
	}

	public List<UIGadgetEntry> GetFilteredSortedEntries() {
		ApplyFilterAndSort();
		return SortedGadgetEntries;
	}

	public void HideEntry(UIGadgetEntry cardEntry) {
		// Returns an entry to the container's Holder without deactivating it.
		cardEntry.transform.SetParent(Holder);
	}

    private void RefreshEntry(UserGadget userCard) {
		UIGadgetEntry entry = null;
		if (Gadgets.TryGetValue(userCard, out entry)) {
			entry.Refresh();
		}
    }

	public static void AddUserGadget(UserGadget userCard) {
		if (HasInstance()) {
			GetInstance.AddEntry(userCard);
		}
	}

	public static void RemoveUserGadget(UserGadget userCard) {
		if (HasInstance()) {
			GetInstance.RemoveEntry(userCard);
		}
	}

	public static void RefreshGadgetEntryForUserGadget(UserGadget userCard) {
		if (HasInstance()) {
			GetInstance.RefreshEntry(userCard);
		}
	}
}
