/*
 * Runs the sell screen on top of the inherited card and gadget inventories. Tapping an entry
 * toggles its selection, up to a configured limit shared by cards and gadgets, and labels show the
 * count, total sell price and hero points. Display filters mark entries that are in a deck or
 * favorited with lock masks, but keep every entry visible. When a detail dialog reports that an
 * entry became a favorite, that entry is unselected. DoSell_IE shows the rarity confirmation,
 * warns when hero points would pass the item's max count, then calls MainUI_SellAPIController, and
 * on success resets the selection and refreshes the inventory.
 */
using Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メインメニューの販売画面の処理.
/// </summary>
public class MainUI_SellController : MainUI_InventoryController
{
    /// <summary>
    /// 選択中のカード数.
    /// </summary>
	public int SelectedEntryCount
	{
		get
		{
			// Cards and gadgets share one limit, so this sum is the value compared against
			// MaxCardSelection.
			return SelectedCardEntries.Count + SelectedGadgetEntries.Count;
		}
	}

    /// <summary>
    /// 選択中アイコンリスト.
    /// </summary>
	List<IconBase> m_SelectIconList = new List<IconBase>();

	public Text SelectedCardCountText;
	public Text SellValueText;
    public Text SellHeroPointText;
	public Button SellButton;

	public MainUI_SellRarityConfirmController RarityConfirmController;
	public MainUI_SellAPIController SellAPIController;

	/// <summary>
	/// Static, so every instance shares it. It is overwritten from the SellMaxCount config on each
	/// activation, with 1 as the fallback passed to GetInt.
	/// </summary>
	static int MaxCardSelection = 10;
	List<UICardEntry> SelectedCardEntries = new List<UICardEntry>();
	List<UIGadgetEntry> SelectedGadgetEntries = new List<UIGadgetEntry>();

	/// <summary>
	/// If any selected card or gadget has a rarity_id of 3 or more, the rarity message in the
	/// confirmation dialog is turned on.
	/// </summary>
	const int MinRarityForConfirmation = 3;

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
		CardInventory.SetDisplayFilter(cardDisplayFilter);
		GadgetInventory.SetDisplayFilter(gadgetDisplayFilter);
		MaxCardSelection = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.SellMaxCount, 1);
		// Reset runs after the limit is loaded, so the count label shows the new maximum.
		Reset();
		// These subscriptions are paired with the removals in OnMenuDeactivate.
		MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
		MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
	}

	public override void OnMenuDeactivate()
	{
		// The DialogManager may have no instance at deactivation, so it is checked before
		// unsubscribing.
		if (ASingleton<DialogManager>.HasInstance())
		{
			MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
			MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
		}
		base.OnMenuDeactivate();
	}

	private void onChangeCardStatus(UICardEntry cardEntry)
	{
		//お気に入り登録時は選択状態であれば解除する
		if (cardEntry.Card.IsFavorite)
		{
			unselectEntry(cardEntry);
			refreshTextValues();
		}
	}

	private void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
	{
		//お気に入り登録時は選択状態であれば解除する
		if (gadgetEntry.Gadget.IsFavorite)
		{
			unselectEntry(gadgetEntry);
			refreshTextValues();
		}
	}

	public override void OnRemoveFromHistory()
	{
		base.OnRemoveFromHistory();
		// The selection is cleared when this menu is removed from history.
		Reset();
	}

	private bool cardDisplayFilter(UICardEntry cardEntry)
	{
		// Lock bits combine: a card that is both in a deck and favorited gets Lock_InDeck together
		// with Lock_InFavorite. SetLockMask is called only when some bit is set. Returning true
		// keeps every card listed.
		var lockMask = UICardEntry.LockMask.None;
		//カードボックスカードはデッキに使われているならロック
		var lock_in_deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsUserCard(cardEntry.Card.id);
		if (lock_in_deck)
		{
			lockMask |= UICardEntry.LockMask.Lock_InDeck;
		}
		//カードボックスカードはお気に入り登録されていたらロック
		var lock_in_favorite = cardEntry.Card.IsFavorite;
		if (lock_in_favorite)
		{
			lockMask |= UICardEntry.LockMask.Lock_InFavorite;
		}

		if (lockMask != UICardEntry.LockMask.None)
		{
			cardEntry.SetLockMask(lockMask);
		}
		return true;
	}

	private bool gadgetDisplayFilter(UIGadgetEntry cardEntry)
	{
		// Same rule for gadgets, using the gadget deck check and the gadget favorite flag.
		var lockMask = UIGadgetEntry.LockMask.None;
		//カードボックスカードはデッキに使われているならロック
		var lock_in_deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.AnyDeckContainsGadget(cardEntry.Gadget.id);
		if (lock_in_deck)
		{
			lockMask |= UIGadgetEntry.LockMask.Lock_InDeck;
		}
		//カードボックスカードはお気に入り登録されていたらロック
		var lock_in_favorite = cardEntry.Gadget.IsFavorite;
		if (lock_in_favorite)
		{
			lockMask |= UIGadgetEntry.LockMask.Lock_InFavorite;
		}

		if (lockMask != UIGadgetEntry.LockMask.None)
		{
			cardEntry.SetLockMask(lockMask);
		}
		return true;
	}

	private void Reset()
	{
		// unselectEntry removes the entry at index 0 each time, so each loop ends once its list is
		// empty. This also renumbers and clears the selected icons.
		while (SelectedCardEntries.Count > 0)
		{
			unselectEntry(SelectedCardEntries[0]);
		}
		SelectedCardEntries.Clear();

		while (SelectedGadgetEntries.Count > 0)
		{
			unselectEntry(SelectedGadgetEntries[0]);
		}
		SelectedGadgetEntries.Clear();

		// unselectEntry has already removed the icons; this loop empties whatever is left.
		while(m_SelectIconList.Count > 0)
		{
			m_SelectIconList.Remove(m_SelectIconList[0]);
		}
		m_SelectIconList.Clear();

		refreshTextValues();
	}

	/// <summary>
	/// 売却合計金額を取得.
	/// </summary>
	/// <returns>The sell value.</returns>
	/// <param name="cardToSell">Cards to sell.</param>
	public static int GetSellValue(List<UICardEntry> cardToSell, List<UIGadgetEntry> gadgetToSell)
	{
		var sellTotal = 0;
		// An entry whose Card is null adds nothing; each price comes from
		// ApiConstants.GetSellPrice.
		for (int i = 0; i < cardToSell.Count; i++)
		{
			if ( cardToSell != null)
			{
				if ( cardToSell[i].Card != null)
				{
					sellTotal += ApiConstants.GetSellPrice(cardToSell[i].Card);
				}
			}
		}
		for (int i = 0; i < gadgetToSell.Count; i++)
		{
			if ( gadgetToSell != null)
			{
				if ( gadgetToSell[i].Gadget != null)
				{
					sellTotal += ApiConstants.GetSellPrice(gadgetToSell[i].Gadget);
				}
			}
		}
		return sellTotal;
	}

    /// <summary>
    /// 売却ヒーローポイント合計を取得.
    /// </summary>
    /// <returns>The sell value.</returns>
    /// <param name="cardToSell">Cards to sell.</param>
    public static int GetSellHeroPointValue(List<UICardEntry> cardToSell, List<UIGadgetEntry> gadgetToSell)
    {
        // Walks the lists the same way as GetSellValue but sums
        // ApiConstants.GetSellHeroPointValue. DoSell_IE also uses it to predict the medal total.
        var sellTotal = 0;
        for (int i = 0; i < cardToSell.Count; i++)
        {
            if (cardToSell != null)
            {
                if (cardToSell[i].Card != null)
                {
                    sellTotal += ApiConstants.GetSellHeroPointValue(cardToSell[i].Card);
                }
            }
        }
        for (int i = 0; i < gadgetToSell.Count; i++)
        {
            if (gadgetToSell != null)
            {
                if (gadgetToSell[i].Gadget != null)
                {
                    sellTotal += ApiConstants.GetSellHeroPointValue(gadgetToSell[i].Gadget);
                }
            }
        }
        return sellTotal;
    }

	private void refreshBubbleCounter(MenuTypes currMenuType)
	{
		// The bubble counts the other type: on the card view it shows selected gadgets, and on the
		// gadget view it shows selected cards.
		if (currMenuType == MenuTypes.Card)
		{
			SwitchButtonController.SetCounter(SelectedGadgetEntries.Count);
		}
		else if (currMenuType == MenuTypes.Gadget)
		{
			SwitchButtonController.SetCounter(SelectedCardEntries.Count);
		}
	}

	protected override void OnSwitchToMenuType(MenuTypes newMenuType)
	{
		base.OnSwitchToMenuType(newMenuType);
		refreshBubbleCounter(newMenuType);
	}

	private void refreshTextValues()
	{
		// For example, 3 cards and 2 gadgets with a limit of 10 show "5 / 10". The sell button is
		// enabled only when the count is above zero.
		SelectedCardCountText.text = string.Format("{0} / {1}", SelectedEntryCount.ToString(), MaxCardSelection);
		SellValueText.text = GetSellValue(SelectedCardEntries, SelectedGadgetEntries).ToString();
        SellHeroPointText.text = GetSellHeroPointValue(SelectedCardEntries, SelectedGadgetEntries).ToString();
		refreshBubbleCounter(CurrentMenuType);
		SellButton.interactable = SelectedEntryCount > 0;
	}

	private bool unselectEntry(UICardEntry cardEntry)
	{
		if (SelectedCardEntries.Contains(cardEntry))
		{
			SelectedCardEntries.Remove(cardEntry);
			// Removing the entry from m_SelectIconList and then renumbering closes the gap.
			// Unselecting the 2nd of 3 entries turns the 3rd into number 2.
			m_SelectIconList.Remove(cardEntry);
			UpdateSelectNumber();
			cardEntry.SetSelectedIcon(false);
			return true;
		}
		return false;
	}

	private bool selectEntry(UICardEntry cardEntry)
	{
		// At the limit the tap is ignored and false is returned, so the labels are not refreshed.
		if (SelectedEntryCount < MaxCardSelection)
		{
			cardEntry.SetSelectedIcon(true);
			SelectedCardEntries.Add(cardEntry);
			m_SelectIconList.Add(cardEntry);
			// The new entry's number is the total count after adding, which is its 1-based
			// position at the end of m_SelectIconList.
			cardEntry.SetSelectNumbger(SelectedEntryCount);
			return true;
		}
		return false;
	}

	private bool unselectEntry(UIGadgetEntry cardEntry)
	{
		if (SelectedGadgetEntries.Contains(cardEntry))
		{
			SelectedGadgetEntries.Remove(cardEntry);
			// Gadgets share m_SelectIconList with cards, so removing a gadget also renumbers the
			// cards that come after it.
			m_SelectIconList.Remove(cardEntry);
			UpdateSelectNumber();
			cardEntry.SetSelectedIcon(false);
			return true;
		}
		return false;
	}

	private bool selectEntry(UIGadgetEntry cardEntry)
	{
		if (SelectedEntryCount < MaxCardSelection)
		{
			cardEntry.SetSelectedIcon(true);
			SelectedGadgetEntries.Add(cardEntry);
			m_SelectIconList.Add(cardEntry);
			cardEntry.SetSelectNumbger(SelectedEntryCount);
			return true;
		}
		return false;
	}

	protected void OnTapped_CardEntry(UICardEntry cardEntry)
	{
		var modified = false;
		// Tapping toggles the entry: a selected entry is removed, and any other entry is added if
		// the limit allows.
		if (SelectedCardEntries.Contains(cardEntry))
		{
			modified = unselectEntry(cardEntry);
		}
		else
		{
			modified = selectEntry(cardEntry);
		}
		if (modified)
		{
			refreshTextValues();
		}
	}

	protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
	{
		var modified = false;
		if (SelectedGadgetEntries.Contains(gadgetEntry))
		{
			modified = unselectEntry(gadgetEntry);
		}
		else
		{
			modified = selectEntry(gadgetEntry);
		}
		if (modified)
		{
			refreshTextValues();
		}
	}

	public void OnTap_Reset()
	{
		Reset();
	}

	public void OnTap_Sell()
	{
		if (SelectedEntryCount > 0)
		{
			StartCoroutine(DoSell_IE());
		}
	}

	private IEnumerator DoSell_IE()
	{
        var in_rarity = false;
        // This only decides whether the rarity message is shown; the dialog appears either way.
        if (SelectedCardEntries.FindAll(x => x.Card.Card.rarity_id >= MinRarityForConfirmation).Count > 0 || SelectedGadgetEntries.FindAll(x => x.Gadget.Gadget.rarity_id >= MinRarityForConfirmation).Count > 0)
        {
            in_rarity = true;
        }

		RarityConfirmController.DoDialog(SelectedCardEntries, SelectedGadgetEntries, in_rarity);
		// Waits frame by frame until the dialog closes. A LastResult of false, meaning cancel,
		// stops the sale.
		while (RarityConfirmController.IsOpen)
		{
			yield return null;
		}
		if (!RarityConfirmController.LastResult)
		{
			yield break;
		}

        //hero medal
        var medalData = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(MasterData_Item.Items.HeroPoint);
        // If the hero point item is missing from master data, the overflow check is skipped.
        if (medalData != null)
        {
            var currMedals = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(MasterData_Item.Items.HeroPoint);
            // Example: holding 990 medals and gaining 20 from the sale gives 1010. With a
            // max_count of 999 the warning appears, and only a NO answer stops the sale.
            var simulatedResult = currMedals + GetSellHeroPointValue(SelectedCardEntries, SelectedGadgetEntries);
            if (simulatedResult > medalData.max_count)
            {
                var message = string.Format(Localization.Get("CardSell_MedalOverCount_Text"), medalData.max_count);
                DialogManager.OpenDialog_YESNO(Localization.Get("Generic_Dialog_Title"), message, null, null);
                while (MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen)
                {
                    yield return null;
                }
                if (MonoSingleton<DialogManager>.GetInstance.YESNOController.LastResult == DialogYESNOController.Results.NO)
                {
                    yield break;
                }
            }
        }


		// If nothing was sent, DoSellAPI returns null and Success stays false. On success, Reset
		// unselects the sold entries and RefreshEntries rebuilds the inventory.
		yield return SellAPIController.DoSellAPI(SelectedCardEntries, SelectedGadgetEntries);
		if (SellAPIController.Success)
		{
			Reset();
			RefreshEntries();
		}
	}

	private void UpdateSelectNumber()
	{
		// Numbers are 1-based positions in selection order, counted across both cards and gadgets.
		for (int i = 0; i < m_SelectIconList.Count; i++)
		{
			m_SelectIconList[i].SetSelectNumbger(i + 1);
		}
	}
}
