/*
 * Tracks the materials chosen to feed into WebModelData.CurrentCombineBase: cards or gadgets from
 * CardMenu, and stones with counts from StoneMenu. The total number of entries is capped at
 * MaxSelection. Tap events from the two menus toggle entries in the selected lists. Each change
 * calls refreshTextValues, which recomputes the count text, the price and its color, the exp gain,
 * and the predicted level and luck. m_SelectIconList keeps cards and gadgets in the order they
 * were picked, so each selected icon shows its 1-based position. The detail dialog's status
 * handlers are attached on activation, removed on deactivation, and drop entries that become
 * favorites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;
public class MainUI_Combine_MaterialSelectionController : AUIMenuEventListener
{
    public MainUI_Combine_ObjectMaterialMenu CardMenu;
    public MainUI_Combine_StoneMaterialMenu StoneMenu;
    /// <summary>
    /// Selected cards and gadgets in the order they were picked; stones are not kept here. The
    /// index plus one is the number shown on each icon.
    /// </summary>
    List<IconBase> m_SelectIconList = new List<IconBase>();

    /// <summary>
    /// Counts entries, not quantities: a stone kind counts once whatever its selected count.
    /// </summary>
    const int MaxSelection = 10;

    public Text SelectedEntriesCount;
    public Text PriceText;
    public Text ReceiveExpText;

    public Color CanPayPriceColor = Color.white;
    public Color CanNotPayPriceColor = Color.red;

    public MainUI_Combine_InfoObject LuckObject;
    public MainUI_Combine_InfoObject LevelObject;

    #region カード、ギアのとそれぞれのリスト
    public GameObject _card_list;
    public GameObject _gadget_listr;
    public Image _list_title;
    public Sprite _title_card;
    public Sprite _title_gadget;
    #endregion

    public List<UICardEntry> SelectedCards
    {
        get; private set;
    }

    public List<UIGadgetEntry> SelectedGadgets
    {
        get; private set;
    }

    public List<UIStoneEntry> SelectedStones
    {
        get; private set;
    }

    void Awake()
    {
        SelectedCards = new List<UICardEntry>();
        SelectedGadgets = new List<UIGadgetEntry>();
        SelectedStones = new List<UIStoneEntry>();

        // These hooks are attached once in Awake, unlike the detail dialog hooks, which follow
        // menu activation.
        CardMenu.CardInventory.OnTap_CardEntry += OnTapped_CardEntry;
        CardMenu.GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;
        StoneMenu.OnTapped_StoneCount += OnTapped_Stone;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        // The type of the base picks which inventory list and title sprite are shown. Any type
        // other than Card is treated as a gadget.
        if (MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Card);
            _card_list.SetActive(true);
            _gadget_listr.SetActive(false);
            _list_title.sprite = _title_card;
        }
        else
        {
            MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Gadget);
            _card_list.SetActive(false);
            _gadget_listr.SetActive(true);
            _list_title.sprite = _title_gadget;
        }

        // The sub-menus are activated before refreshTextValues, so the counts and price shown
        // match the entries as they now stand.
        CardMenu.OnMenuActivate();
        StoneMenu.OnMenuActivate();

        CardMenu.transform.SetAsLastSibling();
        refreshTextValues();
        MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
        MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        CardMenu.OnMenuDeactivate();
        StoneMenu.OnMenuDeactivate();
        // Unsubscribing is skipped when no DialogManager instance exists.
        if (ASingleton<DialogManager>.HasInstance())
        {
            MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
            MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
        }
    }

    void onChangeCardStatus(UICardEntry cardEntry)
    {
        // A card marked favorite in the detail dialog is taken out of the selection. If it wasn't
        // selected, unselectEntry does nothing, but the text is refreshed anyway.
        if(cardEntry.Card.IsFavorite)
        {
            unselectEntry(cardEntry);
            refreshTextValues();
        }
    }

    void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
    {
        if(gadgetEntry.Gadget.IsFavorite)
        {
            unselectEntry(gadgetEntry);
            refreshTextValues();
        }
    }

    public override Coroutine Initialize()
    {
        CardMenu.Initialize();
        StoneMenu.Initialize();
        return base.Initialize();
    }

    public void Reset()
    {
        // The loop ends because unselectEntry removes index 0 on each pass. Each removal also
        // renumbers the remaining icons.
        while (SelectedCards.Count > 0)
        {
            unselectEntry(SelectedCards[0]);
        }

        SelectedCards.Clear();
        while (SelectedGadgets.Count > 0)
        {
            unselectEntry(SelectedGadgets[0]);
        }

        SelectedGadgets.Clear();
        while (SelectedStones.Count > 0)
        {
            // Stones are reset by hand, since no unselectEntry overload takes a stone: the shown
            // count goes to 0 and the entry is dropped.
            SelectedStones[0].LockUseTextType(UIStoneEntry.eTextType.CONSUMPTION);
            SelectedStones[0].SetSelectedCount(0);
            SelectedStones.Remove(SelectedStones[0]);
        }

        SelectedStones.Clear();

        while (m_SelectIconList.Count > 0)
        {
            m_SelectIconList.Remove(m_SelectIconList[0]);
        }
        m_SelectIconList.Clear();

        refreshTextValues();
        // The sub-menus are reset after the lists are emptied and the text is refreshed.
        CardMenu.OnReset();
        StoneMenu.OnReset();
    }

    public void OnTap_CardList()
    {
        // Moving the menu to the last sibling draws it in front of the other list.
        CardMenu.transform.SetAsLastSibling();
    }

    public void OnTap_StoneList()
    {
        StoneMenu.transform.SetAsLastSibling();
    }
    
    int currentSelectionCount()
    {
        return SelectedCards.Count + SelectedGadgets.Count + SelectedStones.Count;
    }

    void refreshTextValues()
    {
        // For example, 2 cards and 1 stone kind show "3 / 10".
        SelectedEntriesCount.text = string.Format("{0} / {1}", currentSelectionCount(), MaxSelection);

        int combinePrice = ApiConstants.GetCombinePrice(MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase, SelectedCards, SelectedGadgets, SelectedStones);
        PriceText.text = combinePrice.ToString();

        // The price turns CanNotPayPriceColor when the in-game currency is below the price.
        // Selection is still allowed.
        bool canPay = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetInGameCurrency() >= combinePrice;

        PriceText.color = canPay ? CanPayPriceColor : CanNotPayPriceColor;

        int expGain = ApiConstants.GetCombineExpGain(MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase, SelectedCards, SelectedGadgets, SelectedStones);
        ReceiveExpText.text = expGain.ToString();

        if (MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase != null && MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            UserCard card = MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase as UserCard;

            // Luck is simulated from the selected cards alone. The 0 passed as the maximum differs
            // from the level row, which gets card.MaxLevel.
            int plusLuck = ApiConstants.GetSimulatedLuck(card, SelectedCards);
            LuckObject.InfoUpdate(card.luck, plusLuck, 0, MainUI_Combine_InfoObject.eParamterID.Luck);
            LuckObject.gameObject.SetActiveSafe(true);
            // The predicted level comes from the current level and exp plus expGain, looked up in
            // the level table for the card's level_type.
            int newLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.CardLevels.GetLevelForExpAndType(card.level_type, card.level, card.exp + expGain);
            LevelObject.InfoUpdate(card.level, newLevel, card.MaxLevel, MainUI_Combine_InfoObject.eParamterID.Level);
        }
        else if (MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase != null && MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
        {
            UserGadget gadget = MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase as UserGadget;
            // Gadgets also use the CardLevels table, keyed by the gadget's level_type. Luck is
            // hidden because it is not computed for gadgets.
            int newLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.CardLevels.GetLevelForExpAndType(gadget.level_type, gadget.level, gadget.exp + expGain);
            LevelObject.InfoUpdate(gadget.level, newLevel, gadget.MaxLevel, MainUI_Combine_InfoObject.eParamterID.Level);
            LuckObject.gameObject.SetActiveSafe(false);
        }
        else
        {
            // With no base, only luck is hidden; LevelObject keeps whatever it showed before.
            LuckObject.gameObject.SetActiveSafe(false);
        }
    }


    /// <summary>
    /// Returns true only if the card was selected. The remaining icons are renumbered before this
    /// icon is cleared.
    /// </summary>
    public bool unselectEntry(UICardEntry cardEntry)
    {
        if (SelectedCards.Contains(cardEntry))
        {
            SelectedCards.Remove(cardEntry);
            m_SelectIconList.Remove(cardEntry);
            UpdateSelectNumber();
            cardEntry.SetSelectedIcon(false);
            return true;
        }
        return false;
    }

    public bool unselectEntry(UIGadgetEntry gadgetEntry)
    {
        if (SelectedGadgets.Contains(gadgetEntry))
        {
            SelectedGadgets.Remove(gadgetEntry);
            m_SelectIconList.Remove(gadgetEntry);
            UpdateSelectNumber();
            gadgetEntry.SetSelectedIcon(false);
            return true;
        }
        return false;
    }

    bool selectEntry(UICardEntry cardEntry)
    {
        // For example, with 9 entries selected a 10th is accepted. An 11th returns false, so the
        // tap handler skips the refresh.
        if (currentSelectionCount() < MaxSelection)
        {
            cardEntry.SetSelectedIcon(true);
            SelectedCards.Add(cardEntry);
            m_SelectIconList.Add(cardEntry);
            // Numbered by its place among the cards and gadgets, as UpdateSelectNumber numbers
            // them; stones are not counted.
            cardEntry.SetSelectNumbger(m_SelectIconList.Count);

            return true;
        }
        return false;
    }

    bool selectEntry(UIGadgetEntry gadgetEntry)
    {
        if (currentSelectionCount() < MaxSelection)
        {
            gadgetEntry.SetSelectedIcon(true);
            SelectedGadgets.Add(gadgetEntry);
            m_SelectIconList.Add(gadgetEntry);
            gadgetEntry.SetSelectNumbger(m_SelectIconList.Count);

            return true;
        }
        return false;
    }

    /// <summary>
    /// A tap toggles the card. Text refreshes only when the selection actually changed, so a
    /// refused pick at the cap does not refresh.
    /// </summary>
    void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        bool changesMade = false;
        if (SelectedCards.Contains(cardEntry))
        {
            changesMade = unselectEntry(cardEntry);
        }
        else
        {
            changesMade = selectEntry(cardEntry);
        }
        if (changesMade)
        {
            refreshTextValues();
        }
    }

    /// <summary>
    /// Mirrors OnTapped_CardEntry for gadgets, sharing the same cap and numbering list.
    /// </summary>
    void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        bool changesMade = false;
        if (SelectedGadgets.Contains(gadgetEntry))
        {
            changesMade = unselectEntry(gadgetEntry);
        }
        else
        {
            changesMade = selectEntry(gadgetEntry);
        }
        if (changesMade)
        {
            refreshTextValues();
        }
    }

    /// <summary>
    /// A count of zero removes the stone; a positive count adds it if new or just updates the shown
    /// count. A new stone kind is refused once MaxSelection entries are selected.
    /// </summary>
    void OnTapped_Stone(UIStoneEntry stoneEntry, int num)
    {
        stoneEntry.LockUseTextType(UIStoneEntry.eTextType.CONSUMPTION);
        stoneEntry.SetSelectedCount(num);

        // A stone already selected with a positive count stays in the list; only its shown count
        // changes.
        if(SelectedStones.Contains(stoneEntry))
        {
            if (num == 0)
            {
                SelectedStones.Remove(stoneEntry);
            }
        }
        else if(num > 0)
        {
            if (currentSelectionCount() < MaxSelection)
            {
                SelectedStones.Add(stoneEntry);
            }
            else
            {
                stoneEntry.SetSelectedCount(0);
            }
        }
        // Runs on every stone tap, even when the selection did not change.
        refreshTextValues();
    }

    public void OnTap_Clear()
    {
        Reset();
    }

    public void OnTap_Confirm()
    {
        // Confirming only goes back a menu; the selected lists are left as they are.
        MonoSingleton<UIMenuManager>.GetInstance.Back();
    }

    /// <summary>
    /// Renumbers from 1 in pick order. For example, with picks A, B, C, removing B gives A=1 and
    /// C=2.
    /// </summary>
    private void UpdateSelectNumber()
    {            
        for (int i = 0; i < m_SelectIconList.Count; i++)
        {
            m_SelectIconList[i].SetSelectNumbger( i + 1 );
        }
    }
}
