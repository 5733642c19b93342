/*
 * Stone list for combine materials. Tapping a stone the user owns at least one of opens
 * StoneCountController at that stone. Confirming the count sends the stone and the count through
 * OnTapped_StoneCount to the selection controller.
 */
using UnityEngine;
using System;

public class MainUI_Combine_StoneMaterialMenu : MainUI_StoneController
{
    public UIStoneCountController StoneCountController;

    public Action<UIStoneEntry, int> OnTapped_StoneCount;
    UIStoneEntry SelectedEntry;

    void Awake()
    {
        StoneCountController.OnTapped_Confirm += OnTap_CountConfirm;
    }

    public void OnReset()
    {
        StoneCountController.Reset();
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        StoneCountController.Reset();
    }

    protected override void OnTap_StoneEntry(UIStoneEntry stoneEntry)
    {
        // Stones with a total count of 0 ignore taps.
        if(stoneEntry.TotalCount > 0)
        {
            SelectedEntry = stoneEntry;
            if (SelectedEntry != null)
            {
                // The picker opens at the stone's position, given 0, the stone's current
                // SelectedCount and its TotalCount.
                StoneCountController.Initialize(stoneEntry.transform.position, 0, stoneEntry.SelectedCount, stoneEntry.TotalCount);
            }
        }
    }

    /// <summary>
    /// Sends the chosen count together with the last stone that opened the picker. The picker's
    /// confirm event calls this through the handler attached in Awake.
    /// </summary>
    public void OnTap_CountConfirm(int count)
    {
        if (OnTapped_StoneCount != null)
        {
            OnTapped_StoneCount(SelectedEntry, count);
        }
    }
}
