/*
 * Shows a pop-up list of the player's cards or gadgets that can fill one evolution material slot,
 * and passes the tapped entry to listeners before closing. An openMenu overload records the slot's
 * required object ID, the materials already chosen and the slot's current occupant, then opens the
 * shared view. The inventories wired up in Awake then run the display filter and customize
 * callback on each entry. The filter hides entries of other IDs and locks the rest by reason,
 * while the customize callback marks the slot's current occupant; closing plays the tween
 * backwards and hides the view after its duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainUI_Evolution_ObjectMaterialMenu : MainUI_InventoryController {
    public ScrollRect ScrollRect;
    public UITweener VisibilityTweener;

    /// <summary>
    /// Object ID an entry must match to be listed; both openMenu overloads set it.
    /// </summary>
    private int cardID { get; set; }
    /// <summary>
    /// Minimum luck for a card to stay unlocked; only the card overload sets it, and only
    /// displayFilter reads it.
    /// </summary>
    private int requiredLuck { get; set; }
    private Models.UserCard CurrentSlotUserCard;
    private Models.UserGadget CurrentSlotUserGadget;

    private List<Models.UserCard> SelectedCards = new List<Models.UserCard>();
    /// <summary>
    /// Entries whose selected icon CustomizeCardEntry turned on, kept so OnDisable can turn each
    /// icon off again.
    /// </summary>
    private List<UICardEntry> SelectedCardEntries = new List<UICardEntry>();

    private List<Models.UserGadget> SelectedGadgets = new List<Models.UserGadget>();
    private List<UIGadgetEntry> SelectedGadgetEntries = new List<UIGadgetEntry>();


    public event System.Action<UICardEntry> OnTap_CardEntry;
    public event System.Action<UIGadgetEntry> OnTap_GadgetEntry;

    protected override void Awake() {
        base.Awake();

        // Filters and customize callbacks are registered once here and are called back per entry,
        // so the fields they read must be set by openMenu before the list is shown.
        CardInventory.SetDisplayFilter(this.displayFilter);
        CardInventory.SetCustomizeFunction(this.CustomizeCardEntry);
        CardInventory.OnTap_CardEntry += OnTapped_CardEntry;

        GadgetInventory.SetDisplayFilter(this.displayGadgetFilter);
        GadgetInventory.SetCustomizeFunction(this.CustomizeGadgetEntry);
        GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;
    }

    // 閉じたときにディセーブルにします.
    private void OnDisable() {
        // Clears the marks made while the menu was shown, so the next opening starts with no
        // marked entries.
        for (int i = 0; i < SelectedCardEntries.Count; i++) {
            SelectedCardEntries[i].SetSelectedIcon(false);
        }
        SelectedCardEntries.Clear();

        for (int i = 0; i < SelectedGadgetEntries.Count; i++) {
            SelectedGadgetEntries[i].SetSelectedIcon(false);
        }
        SelectedGadgetEntries.Clear();

        this.OnMenuDeactivate();
    }

    // リセット
    public void Reset() {
        // Playing forward and then rewinding leaves the tweener at its start state, and the view
        // stays hidden until openMenu activates it.
        VisibilityTweener.PlayForward();
        VisibilityTweener.ResetToBeginning();
        VisibilityTweener.gameObject.SetActive(false);
    }

    // メニューを開きます.
    private void openMenu() {
        // Stops a closeMenu_IE that is still waiting on its tween, which would otherwise
        // deactivate the view that is being reopened.
        this.StopAllCoroutines();
        VisibilityTweener.gameObject.SetActive(true);
        VisibilityTweener.PlayForward();
        this.OnMenuActivate();
        this.OnGainFocus();
        // スクロール位置を初期化する
        ScrollRect.normalizedPosition = Vector2.zero;
    }

    // メニューを開きます.
    public void openMenu(Models.IMasterData_ObjectEvolMaterial evolMaterial, List<Models.UserCard> selectedCards, Models.UserCard currentSlotUserCard) {
        this.SetMenuType(MenuTypes.Card);
        this.cardID = evolMaterial.object_id;
        this.requiredLuck = evolMaterial.required_luck;
        this.SelectedCards = selectedCards;
        this.CurrentSlotUserCard = currentSlotUserCard;
        openMenu();
    }

    // メニューを開きます.
    public void openMenu(Models.IMasterData_ObjectEvolMaterial evolMaterial, List<Models.UserGadget> selectedGadgets, Models.UserGadget currentSlotUserGadget) {
        this.SetMenuType(MenuTypes.Gadget);
        this.cardID = evolMaterial.object_id;
        this.SelectedGadgets = selectedGadgets;
        this.CurrentSlotUserGadget = currentSlotUserGadget;
        openMenu();
    }

    // 表示される素材カードの区分用アイコンを作る
    protected void CustomizeCardEntry(UICardEntry cardEntry) {
        // 差し込まれているカードのIDチェック
        if (cardEntry.Card == this.CurrentSlotUserCard) {
            // The == check marks only the entry holding the card now in this slot; every other
            // entry is set unmarked.
            SelectedCardEntries.Add(cardEntry);
            cardEntry.SetSelectedIcon(true);
        }
        else {
            cardEntry.SetSelectedIcon(false);
        }
    }

    // 表示される素材カードの区分用アイコンを作る
    protected void CustomizeGadgetEntry(UIGadgetEntry cardEntry) {
        // 差し込まれているカードのIDチェック
        if (cardEntry.Gadget == this.CurrentSlotUserGadget) {
            SelectedGadgetEntries.Add(cardEntry);
            cardEntry.SetSelectedIcon(true);
        }
        else {
            cardEntry.SetSelectedIcon(false);
        }
    }

    // メニューを閉じます.
    private void closeMenu() {
        this.OnLoseFocus();
        this.StartCoroutine(closeMenu_IE());
    }

    // ボタンからメニューを閉じるときに使います.
    public void OnTap_CloseMenu() {
        closeMenu();
    }

    // メニューを閉じます.
    private IEnumerator closeMenu_IE() {
        VisibilityTweener.PlayReverse();

        // Deactivation waits for the full reverse tween, so the view stays visible while it
        // animates out.
        yield return new WaitForSeconds(VisibilityTweener.duration);
        
        this.OnMenuDeactivate();
        VisibilityTweener.gameObject.SetActive(false);
        yield break;
    }

    // Entryを選択したときに強化カードを選んだ状態で閉じます
    protected void OnTapped_CardEntry(UICardEntry cardEntry) {
        // Listeners get the tapped entry first, and the menu closes whether or not any are
        // subscribed.
        if(this.OnTap_CardEntry != null) {
            OnTap_CardEntry(cardEntry);
        }
        closeMenu();
    }

    // Entryを選択したときに強化カードを選んだ状態で閉じます
    protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry) {
        if(this.OnTap_GadgetEntry != null) {
            OnTap_GadgetEntry(gadgetEntry);
        }
        closeMenu();
    }

    // 資材カードを類別した表の表示フィルタ
    private bool displayFilter(UICardEntry userCard) {
        // Returns false only for entries of another object ID; every matching entry is shown, with
        // each lock reason OR-ed into one mask. Example: a favorite card with luck 3 that sits in
        // a deck, against requiredLuck 5, gets Lock_Luck | Lock_InDeck | Lock_InFavorite.
        UICardEntry.LockMask lockMask = UICardEntry.LockMask.None;

        // base伽藍堂使用済みは使用不可
        if (userCard.Card.id == WebModelData.GetInstance.CurrentEvolutionBase.id) {
            lockMask |= UICardEntry.LockMask.Lock_Base;
        }
        // 対象のカードID以外は表示しない.
        if (userCard.Card.card_id != this.cardID) {
            return false;
        }
        // 必要な運が足りないカードは使用不可.
        if (userCard.Card.luck < this.requiredLuck) {
            lockMask |= UICardEntry.LockMask.Lock_Luck;
        }
        // すでに差し込まれているカードは排除する.
        if (SelectedCards.Contains(userCard.Card)) {
            lockMask |= UICardEntry.LockMask.Lock_Material;
        }
        // デッキにセットされている.
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsUserCard(userCard.Card.id)) {
            lockMask |= UICardEntry.LockMask.Lock_InDeck;
        }
        // お気に入り
        if (userCard.Card.IsFavorite) {
            lockMask |= UICardEntry.LockMask.Lock_InFavorite;
        }
        // SetLockMask is called only when at least one reason applies.
        if (lockMask != UICardEntry.LockMask.None) {
            userCard.SetLockMask(lockMask);
        }
        return true;
    }

    // 資材カードを類別した表の表示フィルタ
    private bool displayGadgetFilter(UIGadgetEntry userCard) {
        // Same rules as displayFilter, except that gadgets have no luck requirement.
        UIGadgetEntry.LockMask lockMask = UIGadgetEntry.LockMask.None;

        // base伽藍堂使用済みは使用不可
        if (userCard.Gadget.id == WebModelData.GetInstance.CurrentEvolutionBase.id) {
            lockMask |= UIGadgetEntry.LockMask.Lock_Base;
        }
        // 対象のギアID以外は表示しない.
        if (userCard.Gadget.gadget_id != this.cardID) {
            return false;
        }
        // すでに差し込まれているカードは排除する.
        if (SelectedGadgets.Contains(userCard.Gadget)) {
            lockMask |= UIGadgetEntry.LockMask.Lock_Material;
        }
        // デッキにセットされている.
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsGadget(userCard.Gadget.id)) {
            lockMask |= UIGadgetEntry.LockMask.Lock_InDeck;
        }
        // お気に入り
        if (userCard.Gadget.IsFavorite) {
            lockMask |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }
        if (lockMask != UIGadgetEntry.LockMask.None) {
            userCard.SetLockMask(lockMask);
        }
        return true;
    }
}
