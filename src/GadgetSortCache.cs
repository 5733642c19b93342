/*
 * Keeps working copies of the gadget sort and filter so that choices can be edited without
 * touching the list's live settings. It then pushes them to MainUI_GadgetEntryContainer and
 * notifies subscribers.
 */
using UnityEngine;

public class GadgetSortCache {
    public GadgetSortCache()
    {

    }

    //ステートを変えずに表示反映するのに使用。
    private GadgetInventory_Sort tempCardSort = new GadgetInventory_Sort();
    private GadgetInventory_Filter tempCardFilter = new GadgetInventory_Filter();
    public GadgetInventory_Sort TempCardSort
    {
        get { return tempCardSort; }
        set { tempCardSort = value; }
    }

    public GadgetInventory_Filter TempCardFilter
    {
        get { return tempCardFilter; }
        set { tempCardFilter = value; }
    }

        /// <summary>
        /// Raises OnConfirm; the null check skips the call when nothing is subscribed.
        /// </summary>
        public void Confirm()
    {
        if (OnConfirm != null)
        {
            OnConfirm();
        }
    }

    /// <summary>
    /// Passes the temporary objects themselves, not copies, so handlers see this cache's state and
    /// can change it.
    /// </summary>
    public void ConfirmWithArgs()
    {
        if (OnConfirmWithArgs != null)
        {
            OnConfirmWithArgs(tempCardSort, tempCardFilter);
        }
    }

    public event System.Action OnConfirm;
    public event System.Action<GadgetInventory_Sort, GadgetInventory_Filter> OnConfirmWithArgs;

    //一時に持つ並び方法に初期値を掛ける
    public void Clear()
    {
        tempCardSort.SetSort(GadgetInventory_Sort.Sorts.Level);
        tempCardFilter.Clear();
    }

    /// <summary>
    /// The container's Copy calls mark its GadgetSort and GadgetFilter unapplied only when a value
    /// differs.
    /// </summary>
    public virtual void ReadyToConfirm()
    {
        MainUI_GadgetEntryContainer.GadgetSort.Copy(TempCardSort);
        MainUI_GadgetEntryContainer.GadgetFilter.Copy(TempCardFilter);
    }
}
