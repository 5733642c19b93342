/*
 * Lists the gadget box extension shop items and buys one on tap. A tap first checks that the
 * extension would not push the box past the max count of the GadgetInventoryMax item. It then
 * checks that free plus paid orbs cover the cost. Only then does it ask for confirmation and post
 * a shop/buy request. The result handler unsubscribes itself, merges items into user data, and
 * shows the new size before rebuilding the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainUI_GadgetBoxExtensionController : AUIMenuEventListener {

    [SerializeField]
    UIGadgetBoxExtensionEntry entryPrefab;

    [SerializeField]
    Transform entryHolder;

    [SerializeField]
    Text maxGadgetBox;

    APIGenericController apiController;

    List<UIGadgetBoxExtensionEntry> entries = new List<UIGadgetBoxExtensionEntry>();
    PoolSystem<UIGadgetBoxExtensionEntry> entryPool = new PoolSystem<UIGadgetBoxExtensionEntry>();

    public override Coroutine Initialize(){
        // The API controller must sit on the same GameObject.
        apiController = GetComponent<APIGenericController>();

        GenerateEntries();

        // Returning null means setup needs no waiting.
        return null;
    }

    public override void OnMenuActivate(){
        base.OnMenuActivate();
        Refresh();
    }

    public override void OnMenuDeactivate(){
        base.OnMenuDeactivate();
    }

    public void OnTap_Contract() 
    {
        DialogWebViewController.Open_SCT();
    }

    /********** UTIL METHODS **********/

    void Refresh() {
        // Pool generation is repeated on every refresh with the current shop list count.
        GenerateEntries();
        entries.Clear();
        entryPool.DeactivateAll();

        maxGadgetBox.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize().ToString();

        foreach (var shopModel in MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetGadgetBoxExtensionShopList) {
            var newEntry = entryPool.Get();

            var entryModel = new Models.Shop_Model();
            // The entry model is given only the shop ID.
            entryModel.shopID = shopModel.shop_id;

            newEntry.Initialize(entryModel);

            // Removing before adding keeps a reused pooled entry from calling OnTap_Entry twice.
            newEntry.OnTapEntry -= OnTap_Entry;
            newEntry.OnTapEntry += OnTap_Entry;

            entries.Add(newEntry);

            newEntry.gameObject.SetActive(true);
        }
    }

    void GenerateEntries() {
        int gadgetBoxExtensionShopCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetGadgetBoxExtensionShopList.Count;
        entryPool.GeneratePoolFromPrefab(entryPrefab, gadgetBoxExtensionShopCount, entryHolder);
    }

    void OnTap_Entry(UIEntry<Models.Shop_Model> entry) {
        string message;

        //Is Gadget Box already has max units?
        if (!AbleToCallAPI_ConditionGadgetBoxSize((int)MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(Models.MasterData_Item.Items.GadgetInventoryMax).max_count, entry.Model)) 
        {
            message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_AlreadyLimit"));
            DialogManager.OpenDialog_OK(message);
            return;
        }

        //Does the player have enough items?
        int nessesaryOrbCount = entry.Model.MasterShop.consume_num;
        if (!AbleToCallAPI_ConditionOrb(nessesaryOrbCount)) 
        {
            message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_NotEnoughOrb"), nessesaryOrbCount);
            // Choosing YES opens the shop so the player can buy orbs.
            DialogManager.OpenDialog_YESNO(message, OpenDialog_PurchaseOrb);
            return;
        }

        message = entry.Model.MasterShop.description + "\n" + string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_Ready"), entry.Model.MasterShop.consume_num);
        //Ask for confirm
        DialogManager.OpenDialog_YESNO(Localization.Get("Generic_Dialog_Title"), message, () => {
            // The handler is subscribed only when the player confirms, and it removes itself on
            // any result, so each request has one subscription.
            apiController.OnReceivedApiResult += OnReceivedApiResult;

            System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData.Add("shop_id", entry.Model.shopID);
            postData.Add("num", 1);
            apiController.LaunchRequest("shop/buy", postData);
        }, null);
    }

    void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, System.Collections.Hashtable data) {
        apiController.OnReceivedApiResult -= OnReceivedApiResult;
        // On an error code, nothing is shown here and the list is not refreshed.
        if (errorCode == ApiConstants.RequestErrors.None) {
            UpdateUserInfo(data);

            int inventorySize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize();
            string message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_Result"), inventorySize);

            MainUI_UserInfoController.Refresh();

            // The list is rebuilt once the player closes the result dialog.
            DialogManager.OpenDialog_OK(message, Refresh);
        }
    }

    void UpdateUserInfo(System.Collections.Hashtable data) {
        MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
    }

    bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount) //0 for free
    {
        int playerOrbCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem)
            + MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem);   //player orb count

        if (playerOrbCount >= nessesaryOrbCount) return true;

        return false;
    }

    bool AbleToCallAPI_ConditionGadgetBoxSize(int gadgetBoxSizeLimit, Models.Shop_Model model)
    {
        int currentInventorySize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize();
        var extensionReward = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.GetShopObjectsForShopID(model.shopID);
        // A shop with no shop objects counts as over the limit, which leads to the already-limit
        // dialog.
        if (extensionReward.Count <= 0) return false;

        // Below the limit plus one means at most the limit. For example, size 90 plus 10 with a
        // limit of 100 passes, while 95 plus 10 fails.
        if (currentInventorySize + extensionReward[0].num < gadgetBoxSizeLimit + 1) return true;

        return false;
    }

    void OpenDialog_PurchaseOrb()
    {
        DialogManager.OpenDialog_Shop();
    }
}
