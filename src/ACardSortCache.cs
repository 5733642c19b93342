/*
 * Holds a temporary card sort and filter that can be edited before being committed. Subclasses
 * override ReadyToConfirm to publish them, and Confirm or ConfirmWithArgs notify listeners;
 * ConfirmWithArgs passes the current temporary objects.
 */
using UnityEngine;

public abstract class ACardSortCache
{
    public event System.Action OnConfirm;
    public event System.Action<CardInventory_Sort, CardInventory_Filter> OnConfirmWithArgs;

	CardInventory_Sort      tempCardSort = new CardInventory_Sort();
    CardInventory_Filter    tempCardFilter = new CardInventory_Filter();

	public CardInventory_Sort TempCardSort    { get { return tempCardSort; } set { tempCardSort = value; } }
	public CardInventory_Filter TempCardFilter  { get { return tempCardFilter; } set { tempCardFilter = value; } }

	public void Confirm()
    {
        if (OnConfirm != null)
        {
            OnConfirm();
        }
    }

    public void ConfirmWithArgs()
    {
        if (OnConfirmWithArgs != null)
        {
            OnConfirmWithArgs(tempCardSort, tempCardFilter);
        }
    }

    public void Clear()
    {
        // Clear restores the defaults: sort by Element with an emptied filter.
        tempCardSort.SetSort(CardInventory_Sort.Sorts.Element);
        tempCardFilter.Clear();
    }

    public virtual void ReadyToConfirm()
    {

    }
}
