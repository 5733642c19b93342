/*
 * Lists the cards and gadgets that can serve as a combine base, tags those that are in a deck or
 * favorited with lock flags, and opens a confirmation pop-up on tap. Confirming writes the chosen
 * object into WebModelData.CurrentCombineBase and replaces this menu with the combine screen,
 * which reads that shared value.
 */
using Models;
using UnityEngine;

internal class MainUI_Combine_BaseSelectionController : MainUI_InventoryController
{
    public UIObjectConfirmationPopUp BaseConfirmation;

    protected override void Awake()
    {
        base.Awake();

        CardInventory.SetDisplayFilter(cardDisplayFilter);
        CardInventory.OnTap_CardEntry += OnTapped_CardEntry;

        GadgetInventory.SetDisplayFilter(gadgetDisplayFilter);
        GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        // The filters are set again on each activation as well as in Awake, since deck membership
        // and favorite flags can change between visits.
        CardInventory.SetDisplayFilter(cardDisplayFilter);
        GadgetInventory.SetDisplayFilter(gadgetDisplayFilter);
    }

    /// <summary>
    /// Sets lock flags as a side effect, but only when there is one; the shown result depends only
    /// on CanBeCombineBase, so locked cards are still listed, and tappable: a deck or favorite card
    /// may be a base.
    /// </summary>
    private bool cardDisplayFilter(UICardEntry userCard)
    {
        // Flags combine by bitwise OR: a card that is both in a deck and favorited gets
        // Lock_InDeck and Lock_InFavorite together.
        UICardEntry.LockMask lockInfo = UICardEntry.LockMask.None;
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsUserCard(userCard.Card.id))
        {
            lockInfo |= UICardEntry.LockMask.Lock_InDeck;
        }

        if (userCard.Card.IsFavorite)
        {
            lockInfo |= UICardEntry.LockMask.Lock_InFavorite;
        }

        if (lockInfo != UICardEntry.LockMask.None)
        {
            userCard.SetLockMask(lockInfo, false);
        }

        return combineDisplayFilter(userCard);
    }

    /// <summary>
    /// Works like the card filter: deck and favorite lock flags are set when any apply, and only
    /// CanBeCombineBase decides whether the gadget is listed.
    /// </summary>
    private bool gadgetDisplayFilter(UIGadgetEntry userGadget)
    {
        UIGadgetEntry.LockMask lockInfo = UIGadgetEntry.LockMask.None;
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsGadget(userGadget.Gadget.id))
        {
            lockInfo |= UIGadgetEntry.LockMask.Lock_InDeck;
        }

        if (userGadget.Gadget.IsFavorite)
        {
            lockInfo |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }

        if (lockInfo != UIGadgetEntry.LockMask.None)
        {
            userGadget.SetLockMask(lockInfo, false);
        }

        return combineDisplayFilter(userGadget);
    }

    private bool combineDisplayFilter(UICardEntry cardEntry)
    {
        return cardEntry.Card.CanBeCombineBase;
    }

    private bool combineDisplayFilter(UIGadgetEntry gadgetEntry)
    {
        return gadgetEntry.Gadget.CanBeCombineBase;
    }

    protected void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        // A card is refused only when both its level and its luck are at max; a max-level card
        // with luck left can still be chosen to raise its luck.
        if (!(cardEntry.Card.IsMaxLevel && cardEntry.Card.IsLuckMax))
        {
            BaseConfirmation.Open(cardEntry.Card);
        }
        else
        {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_COMBINE_MATERIAL_SELECT"));
        }
    }

    protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        // Gadgets are checked on level alone, so a max-level gadget is refused.
        if (!gadgetEntry.Gadget.IsMaxLevel)
        {
            BaseConfirmation.Open(gadgetEntry.Gadget);
        }
        else
        {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_COMBINE_MATERIAL_SELECT"));
        }
    }

    /// <summary>
    /// Dispatches on the runtime type; null or any other type does nothing.
    /// </summary>
    public void OnConfirmEntry(AEntityData_Leveled modelData)
    {
        if (modelData != null)
        {
            if (modelData is UserCard)
            {
                OnConfirmEntry_Card(modelData as UserCard);
            }
            else if (modelData is UserGadget)
            {
                OnConfirmEntry_Gadget(modelData as UserGadget);
            }
        }
    }

    private void OnConfirmEntry_Card(UserCard userCard)
    {
        if (userCard != null)
        {
            // Set before the menu swap so the combine screen's refresh on activation finds this
            // base.
            WebModelData.GetInstance.CurrentCombineBase = userCard;
            UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_Combine);
        }
    }

    private void OnConfirmEntry_Gadget(UserGadget userGadget)
    {
        if (userGadget != null)
        {
            WebModelData.GetInstance.CurrentCombineBase = userGadget;
            UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_Combine);
        }
    }
}
