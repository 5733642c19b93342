/*
 * Abstract list controller that lays out pooled gadget entries from the shared
 * MainUI_GadgetEntryContainer under this list's Holder. On each refresh it takes the container's
 * filtered and sorted list and optionally places the remove entry first. It runs each entry
 * through an optional display filter and customize hook, then moves the shown entries in order
 * while sending the rest back to the container. Sort confirmation and gadget detail status
 * changes, subscribed only while displayed, trigger re-filtering or hiding.
 */
using System;
using System.Collections.Generic;
using Models;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public abstract class AGadgetListController : AListController
{
	public Transform Holder;

	[NonSerialized]
	public List<UIGadgetEntry> gadgetEntries;

    public delegate void CustomizeGadget(UIGadgetEntry card);
    public delegate bool DisplayFilter(UIGadgetEntry card);

	/// <summary>
	/// Returns true when an entry should be shown in this list; a null filter shows every entry.
	/// </summary>
	DisplayFilter       displayFilter;
	CustomizeGadget     customizeGadget;

	/// <summary>
	/// False while OnRefreshEntries is rebuilding the layout, true once it finishes.
	/// </summary>
	public bool IsRefreshed { get; private set; }

	public bool DisplayRemoveEntry { get; private set; }

	protected override UIList_SortButtonController.SortTypes SortType { get { return UIList_SortButtonController.SortTypes.Gadget; } }
	protected override int TotalEntryCount { get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.gadget.Count; } }
	protected override int MaxEntryCount { get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize(); } }

	public void SetRemoveEntryVisible(bool display) {
		DisplayRemoveEntry = display;
	}

	/// <summary>
	/// Detail-dialog status changes are only listened to while displayed, and the handler is
	/// removed on hide so that it does not keep this list alive.
	/// </summary>
	protected override void OnSetDisplayed(bool isDisplayed) {
		if (isDisplayed) {
			if (SortButtonController != null) {
				SortButtonController.OnSortConfirmed += OnConfirmSort;
				SortButtonController.SetSortType(UIList_SortButtonController.SortTypes.Gadget);
			}
			MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus += OnCardDetail_StatusChange;
		} else {
			if (SortButtonController != null) {
				SortButtonController.OnSortConfirmed -= OnConfirmSort;
			}
			MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus -= OnCardDetail_StatusChange;
		}
	}

	public override void OnMenuActivate() {
		base.OnMenuActivate();
		RefreshEntries();
	}

	public override void OnMenuDeactivate() {
		base.OnMenuDeactivate();
	}

	/// <summary>
	/// After a status change the entry's lock mask is cleared and the display filter is re-run; an
	/// entry the filter now rejects is returned to the container's holder.
	/// </summary>
	void OnCardDetail_StatusChange(UIGadgetEntry gadgetEntry) {
		if (gadgetEntry != null) {
			gadgetEntry.ClearLockMask();
			if (displayFilter != null) {
				var toRemove = displayFilter(gadgetEntry);
				if (!toRemove) {
					MainUI_GadgetEntryContainer.GetInstance.HideEntry(gadgetEntry);
				}
			}
		}
	}

	protected virtual void CustomizeCardEntry(UIGadgetEntry gadgetEntry) {
		if (customizeGadget != null) {
			customizeGadget(gadgetEntry);
		}
	}

	/// <summary>
	/// Reparents the entry into this list at sibling position ordered, then advances ordered.
	/// Events are cleared before OnTapped is added, so an entry reused across lists reports taps
	/// only to this one.
	/// </summary>
	void AddEntry(UIGadgetEntry entry, ref int ordered) {
		entry.transform.SetParent(Holder);
		entry.transform.SetSiblingIndex(ordered);
		entry.transform.localScale = Vector3.one;
		entry.ClearEvents();
		entry.OnTapped += OnTapped_GadgetEntry;
		entry.gameObject.SetActive(true);
		ordered++;
	}

	/// <summary>
	/// ordered counts placed entries. With the remove entry shown it takes slot 0, and the first
	/// displayed gadget goes to slot 1.
	/// </summary>
	protected override void OnRefreshEntries() {
		IsRefreshed = false;

		int totalEntries = 0;
		gadgetEntries = MainUI_GadgetEntryContainer.GetInstance.GetFilteredSortedEntries();

		totalEntries = 0;

		int ordered = 0;
		var removeButton = MainUI_GadgetEntryContainer.GetInstance.RemoveGadgetEntry;
		if (DisplayRemoveEntry) {
			AddEntry(removeButton, ref ordered);
		} else {
			// The remove entry is shared through the container, so when not shown it must be sent
			// back rather than left under another list.
			MainUI_GadgetEntryContainer.GetInstance.HideEntry(removeButton);
		}

		for (int i = 0; i < gadgetEntries.Count; ++i) {
			bool display = true;
			// Lock masks are reset before filtering so that customization starts from a clean
			// entry.
			gadgetEntries[i].ClearLockMask();
			if (displayFilter != null) {
				display = displayFilter(gadgetEntries[i]);
			}

			// The level object follows the filter result.
			gadgetEntries[i].LevelObject.SetActive(display);

			if (display) {
				AddEntry(gadgetEntries[i], ref ordered);
				CustomizeCardEntry(gadgetEntries[i]);

				++totalEntries;
			} else {
				MainUI_GadgetEntryContainer.GetInstance.HideEntry(gadgetEntries[i]);
			}
		}

		IsRefreshed = true;
	}

	/// <summary>
	/// Rebuilds only if the container's static filter or sort has been marked as not yet applied.
	/// </summary>
	protected override void OnConfirmSort() {
		if (MainUI_GadgetEntryContainer.GetInstance.HasFilterOrSortChanges()) {
			RefreshEntries();
		}
	}

	protected virtual void OnTapped_GadgetEntry(UIGadgetEntry cardEntry) {
	}

	public void SetCustomizeFunction(AGadgetListController.CustomizeGadget newCustomizeGadget) {
		customizeGadget = newCustomizeGadget;
	}

	public void SetDisplayFilter(AGadgetListController.DisplayFilter newDisplayFilter) {
		displayFilter = newDisplayFilter;
	}

	public void ClearDisplayFilter() {
		SetDisplayFilter(null);
	}

	/// <summary>
	/// Applies the press trigger time to every entry from the last refresh, including ones the
	/// display filter hid.
	/// </summary>
	public void SetPressTime(float time) {
		if (gadgetEntries.Count > 0) {
			foreach (var entry in gadgetEntries) {
				entry.SetPressTriggerTime(time);
			}
		}
	}
}
