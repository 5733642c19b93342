/*
 * Drives the evolution-base picker. Both inventories show only entries that can be an evolution
 * base, and deck and favourite locks are marked on them. Tapping an entry opens BaseConfirmation.
 * Confirming stores the chosen card or gadget as WebModelData.CurrentEvolutionBase and replaces
 * the current menu with the Evolution menu. Display filters are set both in Awake and on every
 * menu activation, while tap handlers are attached once in Awake.
 */
using UnityEngine;

internal class MainUI_Evolution_BaseSelectionController : MainUI_InventoryController {
    public UIObjectConfirmationPopUp BaseConfirmation;

    protected override void Awake()
    {
        base.Awake();

        // カードのディスプレイフィルタを設定
        CardInventory.SetDisplayFilter(new ACardListController.DisplayFilter(cardDisplayFilter));

        // カードがタップされた
        CardInventory.OnTap_CardEntry += this.OnTapped_CardEntry;

        // ガジェットのディスプレイフィルタを設定
        GadgetInventory.SetDisplayFilter(new AGadgetListController.DisplayFilter(gadgetDisplayFilter));

        // ガジェットがタップされた
        GadgetInventory.OnTap_GadgetEntry += this.OnTapped_GadgetEntry;
    }

    /// <summary>
    /// Filters are set again here, but event handlers are not, because adding them on each
    /// activation would make each tap run the handlers once more per activation.
    /// </summary>
    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        // カードのディスプレイフィルタを設定
        CardInventory.SetDisplayFilter(new ACardListController.DisplayFilter(cardDisplayFilter));

        // ガジェットのディスプレイフィルタを設定
        GadgetInventory.SetDisplayFilter(new AGadgetListController.DisplayFilter(gadgetDisplayFilter));
    }

    /// <summary>
    /// Lock flags are combined; for example, a favourite card that is in a deck gets Lock_InDeck |
    /// Lock_InFavorite. Locked entries are still shown, since the return value depends only on
    /// CanBeEvolutionBase.
    /// </summary>
    private bool cardDisplayFilter(UICardEntry userCard)
    {
        UICardEntry.LockMask lockMask = UICardEntry.LockMask.None;
        // デッキ編成中
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsUserCard(userCard.Card.id))
        {
            lockMask |= UICardEntry.LockMask.Lock_InDeck;
        }
        // お気に入り
        if (userCard.Card.IsFavorite)
        {
            lockMask |= UICardEntry.LockMask.Lock_InFavorite;
        }
        // SetLockMask is called only when some flag is set; entries without locks are left
        // unchanged.
        if (lockMask != UICardEntry.LockMask.None)
        {
            userCard.SetLockMask(lockMask, false);
        }

        // 進化ベース選択表示フィルタを通す
        return evolutionDisplayFilter(userCard);
    }

    /// <summary>
    /// Follows the same steps as cardDisplayFilter, using the gadget's deck check and lock flags.
    /// </summary>
    private bool gadgetDisplayFilter(UIGadgetEntry userGadget)
    {
        UIGadgetEntry.LockMask lockMask = UIGadgetEntry.LockMask.None;
        // デッキ編成中
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsGadget(userGadget.Gadget.id))
        {
            lockMask |= UIGadgetEntry.LockMask.Lock_InDeck;
        }
        // お気に入り
        if (userGadget.Gadget.IsFavorite)
        {
            lockMask |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }
        if (lockMask != UIGadgetEntry.LockMask.None)
        {
            userGadget.SetLockMask(lockMask, false);
        }

        // 進化ベース選択表示フィルタを通す
        return evolutionDisplayFilter(userGadget);
    }

    private bool evolutionDisplayFilter(UICardEntry cardEntry)
    {
        // 進化ベース可能ならOK
        return cardEntry.Card.CanBeEvolutionBase;
    }

    private bool evolutionDisplayFilter(UIGadgetEntry gadgetEntry)
    {
        // 進化ベース可能ならOK
        return gadgetEntry.Gadget.CanBeEvolutionBase;
    }

    protected void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        // 進化ベース確認ポップアップを開く
        BaseConfirmation.Open(cardEntry.Card);
    }

    protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        // 進化ベース確認ポップアップを開く
        BaseConfirmation.Open(gadgetEntry.Gadget);
    }

    /// <summary>
    /// Dispatches on the runtime type. Null, or any other AEntityData_Leveled subtype, does
    /// nothing.
    /// </summary>
    public void OnConfirmEntry(global::Models.AEntityData_Leveled modelData)
    {
        if (modelData != null)
        {
            if (modelData is global::Models.UserCard)
            {
                OnConfirmEntry_Card(modelData as global::Models.UserCard);
            }
            else if (modelData is global::Models.UserGadget)
            {
                OnConfirmEntry_Gadget(modelData as global::Models.UserGadget);
            }
        }
    }

    /// <summary>
    /// CurrentEvolutionBase is set before ReplaceMenu, so it already holds this card when the
    /// Evolution menu is brought up.
    /// </summary>
    public void OnConfirmEntry_Card(global::Models.UserCard userCard)
    {
        if (userCard != null)
        {
            // 進化ベースを設定
            MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase = userCard;

            // 進化演出確認画面へ遷移
            MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Evolution);
        }
    }

    /// <summary>
    /// Same as the card path, with the gadget stored as CurrentEvolutionBase.
    /// </summary>
    public void OnConfirmEntry_Gadget(global::Models.UserGadget userGadget)
    {
        if (userGadget != null)
        {
            // 進化ベースを設定
            MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase = userGadget;

            // 進化演出確認画面へ遷移
            MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Evolution);
        }
    }
}
