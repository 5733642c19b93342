/*
 * Lays out the shared pool of card entries under Holder as a filtered list. On refresh it takes
 * the filtered, sorted entries from MainUI_CardEntryContainer and runs the optional displayFilter
 * on each. Shown entries are reparented and ordered, and the rest are hidden. An optional remove
 * entry goes first when DisplayRemoveEntry is set. Callers set the filter and customize delegates
 * before a refresh. While the list is displayed, a status change from the card detail dialog
 * re-runs the filter on that one entry. Subclasses react to taps by overriding OnTapped_CardEntry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ACardListController : AListController
{
    public Transform Holder;
    [NonSerialized]
    public List<UICardEntry> cardEntries;

    public bool IsRefreshed { get; private set; }

    /// <summary>
    /// Read only by OnRefreshEntries, so a change takes effect on the next refresh.
    /// </summary>
    public bool DisplayRemoveEntry { get; private set; }
    protected override UIList_SortButtonController.SortTypes SortType { get { return UIList_SortButtonController.SortTypes.Card; } }
    /// <summary>
    /// The number of cards the user owns, against MaxEntryCount, the inventory size.
    /// </summary>
    protected override int TotalEntryCount { get { return WebModelData.GetInstance.UserInfos.card.Count; } }
    protected override int MaxEntryCount { get { return WebModelData.GetInstance.UserInfos.GetCardInventorySize(); } }
    DisplayFilter displayFilter;
    CustomizeCard customizeCard;

    public void SetRemoveEntryVisible(bool display)
    {
        this.DisplayRemoveEntry = display;
    }
    protected override void OnSetDisplayed(bool setDisplayed)
    {
        if (setDisplayed)
        {
            MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus += OnCardDetail_StatusChange;
        }
        else
        {
            // SortButtonController can be null, so the detach is done only when it exists.
            if (SortButtonController != null)
            {
                SortButtonController.OnSortConfirmed -= OnConfirmSort;
            }

            MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus -= OnCardDetail_StatusChange;
        }
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        RefreshEntries();
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
    }

    void OnCardDetail_StatusChange(UICardEntry cardEntry)
    {
        // Events that arrive while the list is inactive, or that carry a null entry, are ignored.
        if (this.isActiveAndEnabled && cardEntry != null)
        {
            // The mask is cleared first because filters only add lock flags; without this, a lock
            // that no longer applies would stay on the entry.
            cardEntry.ClearLockMask();

            if (displayFilter != null)
            {
                bool result = displayFilter(cardEntry);
                if (!result)
                {
                    // Only hiding happens here; an entry that now passes the filter is left as it
                    // is until the next refresh.
                    MainUI_CardEntryContainer.GetInstance.HideCardEntry(cardEntry);
                }
            }
        }
    }

    protected virtual void CustomizeCardEntry(UICardEntry cardEntry)
    {
        if (customizeCard != null)
        {
            customizeCard(cardEntry);
        }
    }

    /// <summary>
    /// Each added entry takes sibling index 'ordered', which then increases. The remove entry, when
    /// shown, is therefore index 0 and the first card is index 1.
    /// </summary>
    void AddEntry(UICardEntry entry, ref int ordered)
    {
        entry.transform.SetParent(Holder);
        // UIGridRenderTexture calculates the positions using their name i.e. card_# so we must do this here and not on the MainUI_CardEntryContainer.OnCardEntryCreation
        entry.transform.SetSiblingIndex(ordered);
        entry.transform.localScale = Vector3.one;
        // Handlers are cleared before OnTapped is attached, so an entry reused across refreshes or
        // lists gets one tap handler, not several.
        entry.ClearEvents();
        entry.OnTapped += OnTapped_CardEntry;

        entry.gameObject.SetActive(true);
        ++ordered;
    }

    protected override void OnRefreshEntries()
    {
        // Stays false while the list is being rebuilt, so readers can tell whether the entries are
        // complete.
        IsRefreshed = false;
        int displayCount = 0;

        cardEntries = MainUI_CardEntryContainer.GetInstance.GetFilteredSortedCards();
        displayCount = 0;

        int ordered = 0;
        UICardEntry removeCardEntry = MainUI_CardEntryContainer.GetInstance.RemoveCardEntry;
        if (DisplayRemoveEntry)
        {
            // The remove entry is placed before the loop and never goes through displayFilter or
            // CustomizeCardEntry.
            AddEntry(removeCardEntry, ref ordered);
        }
        else
        {
            MainUI_CardEntryContainer.GetInstance.HideCardEntry(removeCardEntry);
        }

        for (int i = 0; i < cardEntries.Count; ++i)
        {
            bool display = true;
            cardEntries[i].ClearLockMask();

            if (displayFilter != null)
            {
                display = displayFilter(cardEntries[i]);
            }

            // The level display is switched off on entries that are filtered out.
            cardEntries[i].LevelObject.SetActive(display);

            if (display)
            {
                AddEntry(cardEntries[i], ref ordered);

                // Customizing runs after AddEntry, so the entry is already parented and has its
                // tap handler.
                CustomizeCardEntry(cardEntries[i]);
                displayCount++;
            }
            else
            {
                MainUI_CardEntryContainer.GetInstance.HideCardEntry(cardEntries[i]);
            }
        }

        IsRefreshed = true;
    }

    protected override void OnConfirmSort()
    {
        // The list is rebuilt only when the container reports a change to the filter or sort
        // settings.
        if (MainUI_CardEntryContainer.GetInstance.HasFilterOrSortChanges())
        {
            RefreshEntries();
        }
    }

    protected virtual void OnTapped_CardEntry(UICardEntry cardEntry) { }

    public void SetCustomizeFunction(CustomizeCard newCustomizeCard)
    {
        customizeCard = newCustomizeCard;
    }

    public void SetDisplayFilter(DisplayFilter newDisplayFilter)
    {
        displayFilter = newDisplayFilter;
    }
    public void ClearDisplayFilter()
    {
        SetDisplayFilter(null);
    }

    public void SetPressTime(float time)
    {
        // Applies to every entry from the last refresh, including ones the filter hid.
        if (this.cardEntries.Count > 0)
        {
            foreach (UICardEntry card in this.cardEntries)
            {
                card.SetPressTriggerTime(time);
            }
        }
    }

    /// <summary>
    /// Returning false hides the entry. Filters in this program also use the call to set lock masks
    /// and return true.
    /// </summary>
    public delegate bool DisplayFilter(UICardEntry card);
    public delegate void CustomizeCard(UICardEntry card);
}
