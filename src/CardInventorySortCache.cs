/*
 * Publishes the temporary sort and filter into the card container's shared static sort and filter
 * on confirmation.
 */
using UnityEngine;

public class CardInventorySortCache : ACardSortCache
{
    public override void ReadyToConfirm()
    {
        base.ReadyToConfirm();

        MainUI_CardEntryContainer.CardSort.Copy(TempCardSort);
        MainUI_CardEntryContainer.CardFilter.Copy(TempCardFilter);
    }
}
