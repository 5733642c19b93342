/*
 * Inventory menu for picking combine materials. It installs display filters on the card and gadget
 * lists that never hide an entry. Instead they lock entries that are the combine base itself, in
 * any deck, or marked favorite.
 */
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_Combine_ObjectMaterialMenu : MainUI_InventoryController
{
    protected override void Awake()
    {
        base.Awake();

        CardInventory.SetDisplayFilter(cardDisplayFilter);
        GadgetInventory.SetDisplayFilter(gadgetDisplayFilter);
    }

    public void OnReset()
    {
    }

    /// <summary>
    /// Lock flags are OR-ed together. For example, a favorite card in a deck gets Lock_InDeck and
    /// Lock_InFavorite. The mask is set only when at least one flag applies, because the list
    /// clears old masks before it calls the filter.
    /// </summary>
    bool cardDisplayFilter(UICardEntry userCard)
    {
        UICardEntry.LockMask mask = UICardEntry.LockMask.None;

        if (MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase != null)
        {
            if (userCard.Card.id == MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase.id)
            {
                mask |= UICardEntry.LockMask.Lock_Base;
            }
        }

        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsUserCard(userCard.Card.id))
        {
            mask |= UICardEntry.LockMask.Lock_InDeck;
        }

        if (userCard.Card.IsFavorite)
        {
            mask |= UICardEntry.LockMask.Lock_InFavorite;
        }

        if (mask != UICardEntry.LockMask.None)
        {
            userCard.SetLockMask(mask);
        }

        // Always true, so every card stays listed, and the lock only marks it.
        return true;
    }

    bool gadgetDisplayFilter(UIGadgetEntry userGadget)
    {
        UIGadgetEntry.LockMask mask = UIGadgetEntry.LockMask.None;

        // Reads CurrentCombineBase.id without a null check, so this filter needs a combine base to
        // be set.
        if (userGadget.Gadget.id == MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase.id)
        {
            mask |= UIGadgetEntry.LockMask.Lock_Base;
        }

        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsGadget(userGadget.Gadget.id))
        {
            mask |= UIGadgetEntry.LockMask.Lock_InDeck;
        }

        if(userGadget.Gadget.IsFavorite)
        {
            mask |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }

        if (mask != UIGadgetEntry.LockMask.None)
        {
            userGadget.SetLockMask(mask);
        }

        return true;
    }
}
