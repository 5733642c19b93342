/*
 * Runs the point-exchange shop: three pooled lists for characters, gadgets and items built from
 * master shop data, tabs that show one list at a time, and the buy flow. Refresh refills each pool
 * with the shops that are in their period and below their locally stored exchange limit, and shows
 * the player's free gacha point balance. Tapping an entry checks holding limits, asks for
 * confirmation and sends a shop/buy request. OnReceivedApiResult then updates the stored count,
 * merges the rewards and refreshes the lists, while exchangeItemName and shop_id carry the pending
 * purchase from the confirm callback to that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_ExchangePointController : AUIMenuEventListener
{
    [SerializeField]
    private UIExchangePointEntry entryPrefab;

    [SerializeField]
    private Transform entryCharaHolder;

    [SerializeField]
    private Transform entryGadgetHolder;

    [SerializeField]
    private Transform entryItemHolder;

    [SerializeField]
    private Button CharaButton;

    [SerializeField]
    private Button GadgetButton;

    [SerializeField]
    private Button ItemButton;

    [SerializeField]
    private GameObject CharaButtonSelect;

    [SerializeField]
    private GameObject GadgetButtonSelect;

    [SerializeField]
    private GameObject ItemButtonSelect;

    [SerializeField]
    private Text HeroMedal;

    [SerializeField]
    private GameObject CharaView;

    [SerializeField]
    private GameObject GadgetView;

    [SerializeField]
    private GameObject ItemView;

    /// <summary>
    /// Entries shown by the latest Refresh across all three pools; cleared and rebuilt on each
    /// Refresh.
    /// </summary>
    private List<UIExchangePointEntry> entries = new List<UIExchangePointEntry>();
    /// <summary>
    /// One pool per tab, each parented to its own holder, so each view lists only its own category.
    /// </summary>
    private PoolSystem<UIExchangePointEntry> entryPoolForChara = new PoolSystem<UIExchangePointEntry>();
    private PoolSystem<UIExchangePointEntry> entryPoolForGadget = new PoolSystem<UIExchangePointEntry>();
    private PoolSystem<UIExchangePointEntry> entryPoolForItem = new PoolSystem<UIExchangePointEntry>();

    /// <summary>
    /// Reward name captured when a purchase is confirmed and used in the result dialog.
    /// </summary>
    private string exchangeItemName = string.Empty;

    #region MonoBehavior Functions
    private APIGenericController apiController;

    /// <summary>
    /// Shop of the request in flight; set back to 0 once a result has been handled.
    /// </summary>
    private int shop_id;

    public override UnityEngine.Coroutine Initialize()
    {
        apiController = this.GetComponent<APIGenericController>();

        // Pools are created here the first time; later GenerateEntries calls skip any pool already
        // initialized.
        this.GenerateEntries();

        // The item tab starts selected, and OnMenuActivate restores the same default each time.
        this.ItemButtonSettings(true);
        this.CharaButtonSettings(false);
        this.GadgetButtonSettings(false);

        return null;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        this.ItemButtonSettings(true);
        this.CharaButtonSettings(false);
        this.GadgetButtonSettings(false);

        Refresh();
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
    }

    // キャラクターの交換所画面
    private void CharaButtonSettings(bool isSetting)
    {
        // buttonの表示の切り替え
        CharaButtonSelect.SetActive(isSetting);
        // buttonの押せる押せないの切り替え
        CharaButton.interactable = (isSetting == false);
        // viewの表示の切り替え
        CharaView.SetActive(isSetting);
    }

    // ギアの交換所画面
    private void GadgetButtonSettings(bool isSetting)
    {
        // buttonの表示の切り替え
        GadgetButtonSelect.SetActive(isSetting);
        // buttonの押せる押せないの切り替え
        GadgetButton.interactable = (isSetting == false);
        // viewの表示の切り替え
        GadgetView.SetActive(isSetting);
    }

    // アイテムの交換所画面
    private void ItemButtonSettings(bool isSetting)
    {
        // buttonの表示の切り替え
        ItemButtonSelect.SetActive(isSetting);
        // buttonの押せる押せないの切り替え
        ItemButton.interactable = (isSetting == false);
        // viewの表示の切り替え
        ItemView.SetActive(isSetting);
    }

    // Listの更新
    private void Refresh()
    {
        this.GenerateEntries();

        // Pools are deactivated and refilled from current master data each time, so shops that
        // went out of period or reached their limit drop out of the lists.
        entries.Clear();

        entryPoolForChara.DeactivateAll();
        entryPoolForChara = SettingList(WebModelData.GetInstance.MasterData.Shops.GetExchangePointForCharaShopList, entryPoolForChara);

        entryPoolForGadget.DeactivateAll();
        entryPoolForGadget = SettingList(WebModelData.GetInstance.MasterData.Shops.GetExchangePointForGadgetShopList, entryPoolForGadget);

        entryPoolForItem.DeactivateAll();
        entryPoolForItem = SettingList(WebModelData.GetInstance.MasterData.Shops.GetExchangePointForItemShopList, entryPoolForItem);

        // The balance is the free gacha point count, formatted with a counter suffix.
        HeroMedal.text = string.Format("{0}枚", WebModelData.GetInstance.UserInfos.GetFreeGachaPoints());
    }

    /// <summary>
    /// Listの番号を作成する
    /// </summary>
    private PoolSystem<UIExchangePointEntry> SettingList(List<Models.MasterData_Shop> shoplist, PoolSystem<UIExchangePointEntry> entryPool)
    {
        // shopIDで昇順して表示させたい
        shoplist.Sort((a, b) => a.shop_id - b.shop_id);

        // The list is sorted by ascending shop_id first. index counts only the shown entries, and
        // each shown entry is moved to that sibling position so the visible order follows the
        // sort.
        int index = 0;
        foreach (var shop in shoplist)
        {
            var entry = entryPool.Get();

            Models.Shop_Model model = new Models.Shop_Model();
            model.shopID = shop.shop_id;

            bool currentPeriod = WebModelData.GetInstance.MasterData.Shops.CurrentPeriodCheck(shop.shop_id);
						bool show = false;

						// A max_cnt of 0 means no limit. Otherwise the entry shows only while the
						// stored exchange count is below max_cnt. Example: with max_cnt 3, a
						// stored count of 2 shows the entry and 3 hides it.
						if (shop.max_cnt == 0)
                show = true;
						else if (PlayerPrefsHelper.GetLimitExchangeItem(shop.shop_id) < shop.max_cnt)
							show = true;

            // For a hidden shop, the entry taken with Get is neither initialized nor added to
            // entries.
            if (show && currentPeriod)
            {
                entry.Initialize(model);
                // The handler is added each time an entry is shown; Initialize drops the one an
                // earlier Refresh added.
                entry.OnTapEntry += OnTap_Entry;

                entry.transform.SetSiblingIndex(index);

                entries.Add(entry);
                entry.gameObject.SetActive(true);

                index++;
            }
        }

        // Returns the same pool it was given.
        return entryPool;
    }
    #endregion

    // 必要な分のEntryを出しておく
    private void GenerateEntries()
    {
        if (!entryPoolForChara.IsInitialized)
        {
            // The pool is sized from the list's count when it is first created; later Refresh
            // calls do not resize it.
            int size = WebModelData.GetInstance.MasterData.Shops.GetExchangePointForCharaShopList.Count;
            entryPoolForChara.GeneratePoolFromPrefab(this.entryPrefab, size, this.entryCharaHolder);
        }

        if (!entryPoolForGadget.IsInitialized)
        {
            int size = WebModelData.GetInstance.MasterData.Shops.GetExchangePointForGadgetShopList.Count;
            entryPoolForGadget.GeneratePoolFromPrefab(this.entryPrefab, size, this.entryGadgetHolder);
        }

        if (!entryPoolForItem.IsInitialized)
        {
            int size = WebModelData.GetInstance.MasterData.Shops.GetExchangePointForItemShopList.Count;
            entryPoolForItem.GeneratePoolFromPrefab(this.entryPrefab, size, this.entryItemHolder);
        }
    }

    // Entryがタップされたときのイベント
    private void OnTap_Entry(UIEntry<Models.Shop_Model> entry)
    {
        // Balance after the exchange, computed up front for the confirm text. Example: 500 points
        // and a consume_num of 300 give 200.
        var afterNum = WebModelData.GetInstance.UserInfos.GetFreeGachaPoints() - entry.Model.MasterShop.consume_num;
        var shopObject = WebModelData.GetInstance.MasterData.ShopObjects.ShopObjects.Find(x => x.shop_id == entry.Model.MasterShop.shop_id);
        // A shop with no matching shop object does nothing on tap.
        if (shopObject != null)
        {
            if (shopObject.ObjectType == ApiConstants.ObjectTypes.Item)
            {
                // An item exchange is refused with a dialog when the current count plus the
                // granted num would exceed the item's max_count. An item missing from master data
                // ends the tap with no dialog.
                var item = WebModelData.GetInstance.MasterData.Items.GetItemForItemID(shopObject.object_id);
                if (item != null)
                {
                    // 上限値以上だったら交換できない
                    if (WebModelData.GetInstance.UserInfos.GetItemCount(item.Item) + shopObject.num > item.max_count)
                    {
                        string dialog = Localization.Get("Shop_ExchangePoint_Dialog_HavingLimit");
                        DialogManager.OpenDialog_OK(dialog, null);
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else if (shopObject.ObjectType == ApiConstants.ObjectTypes.Ticket)
            {
                // チケット上限値を超えている場合は交換できない
                var maxCount = 3;
                // Rare lessons and unused tickets share a cap of 3. Example: 2 rare lessons, 1
                // unused ticket and num 1 make 4, which exceeds 3, so the limit dialog opens.
                var currentCount = WebModelData.GetInstance.UserInfos.GetRareLessons().Length + WebModelData.GetInstance.UserInfos.GetUnUsedTickets().Length;
                if ((maxCount) < (currentCount + shopObject.num))
                {
                    // NGだった場合はリミットに達している旨のダイアログを出して終了とする
                    string dialog = Localization.Get("Shop_ExchangePoint_Dialog_HavingLimit");
                    DialogManager.OpenDialog_OK(dialog, null);
                    return;
                }
            }

            string result = string.Format(Localization.Get("Shop_ExchangePoint_Dialog_Ready"), entry.Model.MasterShop.consume_num, afterNum);
            // Nothing is sent until the player confirms. The confirm callback subscribes the
            // result handler, requests one unit of the shop, and records the reward name and shop
            // ID for the result.
            DialogManager.OpenDialog_ConfirmReward(shopObject, result, () =>
            {
                apiController.OnReceivedApiResult += this.OnReceivedApiResult;
                var buyHash = new Hashtable();
                buyHash.Add("shop_id", entry.Model.shopID);
                buyHash.Add("num", 1);
                apiController.LaunchRequest("shop/buy", buyHash);
                exchangeItemName = Models.RewardInfo.GetRewardName(shopObject);
                this.shop_id = entry.Model.shopID;
            });
        }
    }

    private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        // Unsubscribes first, so the handler runs once for each subscription made in the confirm
        // callback.
        apiController.OnReceivedApiResult -= this.OnReceivedApiResult;

        var shoplist = WebModelData.GetInstance.MasterData.Shops.shops;

        if (errorCode == ApiConstants.RequestErrors.NONE)
        {
            // The stored count rises by one only for shops with a non-zero max_cnt. Example: a
            // stored count of 2 with max_cnt 3 becomes 3, and the next Refresh hides the entry.
            var num = PlayerPrefsHelper.GetLimitExchangeItem(shop_id) + 1;
            foreach (Models.MasterData_Shop shop in shoplist)
            {
                if (shop.shop_id == this.shop_id && shop.max_cnt != 0)
                {
                    PlayerPrefsHelper.SetLimitExchangeItem(this.shop_id, num);
                    break;
                }
            }

            // Rewards from the response are merged into user data before the header and the lists
            // are refreshed.
            UpdateUserInfo(data, shop_id);

			// 交換したものの名前をダイアログ表示
			var message = string.Format(Localization.Get("Shop_ExchangePoint_Dialog_Result"), exchangeItemName);

			exchangeItemName = string.Empty;
			shop_id = 0;

			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(message, null);
			this.Refresh();
        }
        else if (errorCode == ApiConstants.RequestErrors.ERROR_OVER_MAX_LIMIT)
        {
            // The server reports the limit as reached, so the stored count is set to max_cnt and
            // Refresh hides the entry.
            foreach (Models.MasterData_Shop shop in shoplist)
            {
                if (shop.shop_id == this.shop_id)
                {
                    PlayerPrefsHelper.SetLimitExchangeItem(this.shop_id, shop.max_cnt);
                    break;
                }
            }
			var message = string.Format(Localization.Get("Shop_ExchangePoint_Dialog_AlreadyLimit"));
			exchangeItemName = string.Empty;
			shop_id = 0;

			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(message, null);
			this.Refresh();
		}
        else
        {
			// Any other error only clears the pending purchase; the lists are not refreshed.
			exchangeItemName = string.Empty;

			shop_id = 0;
        }
    }

    // 必要な情報を再取得して、ユーザ情報を更新する
    private void UpdateUserInfo(Hashtable data, int shopID)
    {
        WebModelData.GetInstance.UserInfos.MergeItemsFromHashtable(data);
        WebModelData.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
        WebModelData.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);
        WebModelData.GetInstance.UserInfos.MergeTicketsFromHashtable(data);
    }

    #region [PrivateMethod]
    // オーブ条件判定
    private bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount)
    {
        // True when the free purchase item count is at least the given amount.
        int orbCount = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem);
        if (orbCount >= nessesaryOrbCount)
        {
            return true;
        }

        return false;
    }

    // BOX容量条件判定
    private bool AbleToCallAPI_ConditionCardBoxSize(int cardBoxSizeLimit)
    {
        // True when the card inventory size is below the limit.
        int cardBoxSize = WebModelData.GetInstance.UserInfos.GetCardInventorySize();
        if (cardBoxSize < cardBoxSizeLimit)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region [PROTOTYPE] オーブの追加購入画面を呼び出す

    private void OpenDialog_PurchaseOrb()
    {
        DialogManager.OpenDialog_Shop();
    }

    #endregion

    #region Changeカテゴリ
    public void OnTapCategoryForCharacter()
    {
        SoundManager.PlayCommonSE(Constants.UISEType.Change);

        ChangeView(Models.MasterData_Shop.ShopType.Shop_ExchangePointForChara);
    }

    public void OnTapCategoryForGadget()
    {
        SoundManager.PlayCommonSE(Constants.UISEType.Change);

        ChangeView(Models.MasterData_Shop.ShopType.Shop_ExchangePointForGadget);
    }

    public void OnTapCategoryForItem()
    {
        SoundManager.PlayCommonSE(Constants.UISEType.Change);

        ChangeView(Models.MasterData_Shop.ShopType.Shop_ExchangePointForItem);
    }

    private void ChangeView(Models.MasterData_Shop.ShopType category)
    {
        // Each case shows one tab's select marker and view and makes its button non-interactable,
        // so the open tab can't be tapped again; the other two tabs are reset. A value matching no
        // case leaves the tabs unchanged.
        switch (category)
        {
            //キャラである
            case Models.MasterData_Shop.ShopType.Shop_ExchangePointForChara:
                // 表示の切り替え
                this.CharaButtonSettings(true);
                // 表示の切り替え
                this.GadgetButtonSettings(false);
                // 表示の切り替え
                this.ItemButtonSettings(false);
                break;
            //ギアである
            case Models.MasterData_Shop.ShopType.Shop_ExchangePointForGadget:
                // 表示の切り替え
                this.CharaButtonSettings(false);
                // 表示の切り替え
                this.GadgetButtonSettings(true);
                // 表示の切り替え
                this.ItemButtonSettings(false);
                break;
            //アイテムである
            case Models.MasterData_Shop.ShopType.Shop_ExchangePointForItem:
                // 表示の切り替え
                this.CharaButtonSettings(false);
                // 表示の切り替え
                this.GadgetButtonSettings(false);
                // 表示の切り替え
                this.ItemButtonSettings(true);
                break;
        }
    }
    #endregion
}
