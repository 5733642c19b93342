/*
 * Sends a gacha draw request for one price. On success, it stores the drawn cards, gadgets, stones
 * and bonuses for the caller to read and merges them into user data. DoAPI resets Success and most
 * lists first, so once its coroutine finishes, Success tells whether this draw's response arrived
 * as a success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
public class MainUI_Gacha_APIController : APIMonoBehaviour {

    MasterData_GachaPrice GachaPrice;

    [NonSerialized]
    public List<UserCard> NewCards     = new List<UserCard>();
    [NonSerialized]
    public List<UserGadget> NewGadgets = new List<UserGadget>();
    [NonSerialized]
    public List<UserStone> NewStones   = new List<UserStone>();
    [NonSerialized]
    public List<MasterData_GachaBonus> NewBonuses = new List<MasterData_GachaBonus>();

    public bool Success { get; private set; }

    public Coroutine DoAPI(MasterData_GachaPrice gachaPrice){
        Success = false;
        // Kept so OnApiSuccess can look up the bonus for this price.
        GachaPrice = gachaPrice;

        if (NewCards != null) {
            NewCards.Clear();
        }
        if (NewGadgets != null) {
            NewGadgets.Clear();
        }
        if (NewStones != null) {
            NewStones.Clear();
        }

        System.Collections.Hashtable postData = new System.Collections.Hashtable();
        postData.Add("gacha_id",gachaPrice.gacha_id);
        postData.Add("draw_count",gachaPrice.draw_count);

        // Posts gacha_id and draw_count to gacha/draw and returns the request's coroutine for the
        // caller to yield on.
        return DoAPI("gacha/draw", postData, true);
    }

    protected override void OnApiSuccess(System.Collections.Hashtable data) {
        base.OnApiSuccess(data);

        Success = true;

        // The card and gadget lists are replaced by the ones UserInfos returns as it adds them.
        NewCards = MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
        NewGadgets = MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);

        NewStones.Clear();

        if (data != null) {
            if (data.ContainsKey("stone_get")) {
                System.Collections.ArrayList stone_getList = data["stone_get"] as System.Collections.ArrayList;
                // Each stone_get element is loaded into a UserStone, its count is set in user
                // data, and it is recorded as new.
                for (int i = 0; i < stone_getList.Count; i++) {
                    UserStone us = new UserStone();
                    System.Collections.Hashtable stone_get = stone_getList[i] as System.Collections.Hashtable;
                    us.LoadData(stone_get);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.SetStoneCount(us.id, us.num);
                    NewStones.Add(us);
                }
            }
        }

        // Uses the price saved in DoAPI to find the bonuses linked to its bonus_id.
        NewBonuses = MonoSingleton<WebModelData>.GetInstance.MasterData.GachaBonuses.GetBonusForBonusID(GachaPrice.bonus_id);

        MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeStonesFromHashtable(data);

        MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);

        MainUI_UserInfoController.Refresh();
    }
}
