using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop menu that lists card box extension offers and buys one through the "shop/buy" request. Each
/// activation rebuilds the entries from the shop list and shows the current inventory size. A tap
/// first checks the size limit from the item master data and then the combined orb count, showing a
/// limit message or an offer to buy orbs; otherwise it asks for confirmation and sends the request.
/// On success it merges the returned items, refreshes the user info, shows the new size, and
/// rebuilds the list once the dialog is confirmed.
/// </summary>
public class MainUI_CardBoxExtensionController : AUIMenuEventListener
{
    [SerializeField]
    private UICardBoxExtensionEntry entryPrefab;

    [SerializeField]
    private Transform entryHolder;

    [SerializeField]
    private Text maxCardBox;

    private APIGenericController apiController;

    private List<UICardBoxExtensionEntry> entries = new List<UICardBoxExtensionEntry>();

    private PoolSystem<UICardBoxExtensionEntry> entryPool = new PoolSystem<UICardBoxExtensionEntry>();

    public override Coroutine Initialize()
    {
        // The API controller is taken from the same GameObject; GetComponent yields null if none
        // is there.
        apiController = GetComponent<APIGenericController>();

        GenerateEntries();
        return null;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        Refresh();
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
    }

    // Call from dialog
    public void OnTap_Contract()
    {
        DialogWebViewController.Open_SCT();
    }

    private void Refresh()
    {
        GenerateEntries();

        // The tracked list and all pooled entries are cleared before being reused for the current
        // offers.
        entries.Clear();
        entryPool.DeactivateAll();

        maxCardBox.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize().ToString();

        foreach (var sentence in MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetCardBoxExtensionShopList)
        {
            UICardBoxExtensionEntry newEntry = entryPool.Get();

            // Each offer gets a fresh Shop_Model that carries only the shop id; the tap handler
            // later reads its MasterShop.
            Models.Shop_Model newModel = new Models.Shop_Model();
            newModel.shopID = sentence.shop_id;
            newEntry.Initialize(newModel);

            // Removing before adding keeps a reused pooled entry from holding the handler twice;
            // removing a handler that is not attached does nothing.
            newEntry.OnTapEntry -= OnTap_Entry;
            newEntry.OnTapEntry += OnTap_Entry;

            entries.Add(newEntry);

            newEntry.gameObject.SetActive(true);
        }
    }

    private void GenerateEntries()
    {
        // The pool is sized to the number of offers in the master shop list.
        int numOfPrefab = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetCardBoxExtensionShopList.Count;
        entryPool.GeneratePoolFromPrefab(entryPrefab, numOfPrefab, entryHolder);
    }

    private void OnTap_Entry(UIEntry<Models.Shop_Model> entry)
    {
        // Check all conditions
        int CardManagementIncreasedLimit = (int)MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(Models.MasterData_Item.Items.CardInventoryMax).max_count;
        if (!AbleToCallAPI_ConditionCardBoxSize(CardManagementIncreasedLimit, entry.Model))
        {
            string alreadyLimitMessage = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_AlreadyLimit"));
            DialogManager.OpenDialog_OK(alreadyLimitMessage, null);
            return;
        }

        // The size check runs before the orb check, so a full box shows the limit message even
        // when orbs are short.
        int nessesaryOrbCount = entry.Model.MasterShop.consume_num;
        if (!AbleToCallAPI_ConditionOrb(nessesaryOrbCount))
        {
            // The required orb count is put into the localized message.
            string alreadyLimitMessage = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_NotEnoughOrb"), nessesaryOrbCount);
            DialogManager.OpenDialog_YESNO(alreadyLimitMessage, OpenDialog_PurchaseOrb, null);
            return;
        }


        // Call API
        string message = entry.Model.MasterShop.description + "\n" + string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Ready"), entry.Model.MasterShop.consume_num);
        DialogManager.OpenDialog_YESNO(
	        Localization.Get("Generic_Dialog_Title"),
            message,
            () =>
            {
                // Subscribing only on confirmation, with the handler removing itself on the first
                // result, ties each response to one purchase.
                apiController.OnReceivedApiResult += OnReceivedApiResult;

                Hashtable data = new Hashtable();
                data.Add("shop_id", entry.Model.shopID);
                data.Add("num", 1);

                apiController.LaunchRequest("shop/buy", data);
            },
            null
        );
    }

    private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        // The handler unsubscribes on any result; results other than Success do nothing further
        // here.
        apiController.OnReceivedApiResult -= OnReceivedApiResult;

        if (errorCode == ApiConstants.RequestErrors.Success)
        {
            UpdateUserInfo(data);
            int boxMax = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
            string message = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Result"), boxMax);
            MainUI_UserInfoController.Refresh();
            // Refresh runs when the result dialog is confirmed, rebuilding the list against the
            // new size.
            DialogManager.OpenDialog_OK(message, Refresh);
        }
    }

    private void UpdateUserInfo(Hashtable data)
    {
        MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
    }

#region Condition
    private bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount)
    {
        // Free and paid orbs both count: 3 free plus 2 paid is 5, enough for a cost of 5.
        int currentOrbCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem)
                              +
                              MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem);
        if (currentOrbCount >= nessesaryOrbCount)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool AbleToCallAPI_ConditionCardBoxSize(int cardBoxSizeLimit, Models.Shop_Model model)
    {
        int currentSize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();

        var shopObjects = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.GetShopObjectsForShopID(model.shopID);
        // A shop with no objects counts as over the limit, so the limit message is shown.
        if (shopObjects.Count <= 0)
        {
            return false;
        }
        else
        {
            // This means the new size must not exceed the limit: size 290 plus 10 with limit 300
            // gives 300 < 301, allowed, while size 295 is refused.
            if (currentSize + shopObjects[0].num < cardBoxSizeLimit + 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
    #endregion

    private void OpenDialog_PurchaseOrb()
    {
        DialogManager.OpenDialog_Shop();
    }

}
