/*
 * Provides a debug-menu page that edits the signed-in account's values through debug server
 * endpoints. GUI helpers draw a value field with step controls. When a value changes, they build a
 * Hashtable body and hand it to DoAPICall, which opens a loading icon, queues the request with
 * ApiManager and records its ID. OnApiResultEvent is subscribed in OnAwake and removed in
 * OnDestroy. It matches replies against those IDs, picks up a user_id when present, refreshes the
 * main user display and closes the icon. Displayed values come from WebModelData when the page is
 * shown, and some setters also write the local model before the request goes out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class APIWatcher : ADebugWatcher {
    /// <summary>
    /// Working copies of the user and item values, refilled from WebModelData by OnBeginDisplay
    /// each time the page is shown.
    /// </summary>
    private int UserLevel;
    private int UserStamina;
    private int ItemFreePurchaseItem;
    private int ItemInGameCurrency;
    private int ItemFreeGachaPoint;
    private int ItemInventoryCount;
    private int GadgetInventoryCount;
    /// <summary>
    /// The login counters start at zero and are never read from the model; they only hold what was
    /// last entered here.
    /// </summary>
    private int ToTalLoginCount;
    private int ContinueLoginCount;
    private int ComebackLoginCount;
    private int ComebackLoginTimesCount;
    private int OffsetDayCount;

    private int LVlAllCards = 1;
    private int LVlAllGadgets = 1;
    private int LVlAllChars = 1;

    private const string Debug_API_URL_KEY = "API_URL_KEY";
    private const string Debug_MASTER_URL_KEY = "MASTER_URL_KEY";

    private Vector2 ScrollViewPos = Vector2.zero;

    /// <summary>
    /// Fixed request bodies, filled once in OnAwake and passed unchanged to DoAPICall on each
    /// press.
    /// </summary>
    private Hashtable unlockQuestData = new Hashtable();
    private Hashtable lockQuestData = new Hashtable();

    private Hashtable cardSetMaxLevel = new Hashtable();
    private Hashtable cardSetMinLevel = new Hashtable();

    private Hashtable gadgetSetMaxLevel = new Hashtable();
    private Hashtable gadgetSetMinLevel = new Hashtable();

    private Hashtable deleteAllLoginInfo = new Hashtable();
    private Hashtable deleteTodayLoginInfo = new Hashtable();

    private Hashtable clearTutorialData = new Hashtable();
    private Hashtable clearLessonData = new Hashtable();

    private Hashtable allMightLessonTicket = new Hashtable();
    private Hashtable aizawaLessonTicket = new Hashtable();

    private bool displayUserDelete = false;

    /// <summary>
    /// Stays -1 until a reply carrying user_id reaches OnApiResultEvent.
    /// </summary>
    private int userID = -1;
    /// <summary>
    /// IDs of requests this page queued that have not been answered yet; each one stands for a
    /// loading icon opened by DoAPICall.
    /// </summary>
    private List<int> CurrentRequestIDs = new List<int>();

    public APIWatcher()
    {
    }

    public override string Title
    {
        get { return "API NETWORK"; }
    }

    #region Override methods
    protected override void OnAwake()
    {
        base.OnAwake();
        // Subscribing here lets replies to this page's requests close their loading icon;
        // OnDestroy removes the handler again.
        ApiManager.GetInstance.OnApiResultEvent += this.OnApiResultEvent;

        unlockQuestData.Add("action", 1);
        lockQuestData.Add("action", 2);

        // The card bodies carry both level_action and luck_action, while the gadget bodies carry
        // only level_action.
        cardSetMaxLevel.Add("level_action", 999999);
        cardSetMaxLevel.Add("luck_action", 999999);
        cardSetMinLevel.Add("level_action", 1);
        cardSetMinLevel.Add("luck_action", 1);
        gadgetSetMaxLevel.Add("level_action", 999999);
        gadgetSetMinLevel.Add("level_action", 1);

        deleteAllLoginInfo.Add("action", 1);
        // Both login-delete bodies leave total and continue at -1 and differ only in action, 1 or
        // 2.
        deleteAllLoginInfo.Add("total", -1);
        deleteAllLoginInfo.Add("continue", -1);

        deleteTodayLoginInfo.Add("action", 2);
        deleteTodayLoginInfo.Add("total", -1);
        deleteTodayLoginInfo.Add("continue", -1);

        allMightLessonTicket.Add("id", 1);
        allMightLessonTicket.Add("num", 1);

        aizawaLessonTicket.Add("id", 2);
        aizawaLessonTicket.Add("num", 1);

        // tutorial
        clearTutorialData.Add("step", ApiConstants.TUTORIAL_END_STEP);
    }

    public override void OnDestroy()
    {
        // HasInstance is checked first so that unsubscribing does not go through GetInstance when
        // the manager is already gone during teardown.
        if (ApiManager.HasInstance())
        {
            ApiManager.GetInstance.OnApiResultEvent -= this.OnApiResultEvent;
        }
    }

    public override void OnBeginDisplay()
    {
        base.OnBeginDisplay();

        // The snapshot is taken each time the page is shown, so values changed elsewhere since the
        // last visit replace whatever was left in these fields.
        UserLevel = WebModelData.GetInstance.UserInfos.level;
        UserStamina = WebModelData.GetInstance.UserInfos.stamina;
        ItemFreePurchaseItem = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem);
        ItemInGameCurrency = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.InGameCurrency);
        // ItemFreeGachaPoint is read from the HeroPoint item.
        ItemFreeGachaPoint = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.HeroPoint);
        ItemInventoryCount = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.CardInventoryMax);
        GadgetInventoryCount = WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.GadgetInventoryMax);
    }

    protected override void OnDisplayGUI()
    {
        // The account's login counters: each SET sends debug/login_info; the offset moves the last
        // login that many days back, so that the next login is a comeback.
        ScrollViewPos = GUILayout.BeginScrollView(ScrollViewPos);
        // Each helper returns the possibly edited value, and storing it back is what keeps an edit
        // across GUI passes, because the int argument is passed by value. Counts range over 0–9999
        // and the offset over 0–365, each with a step of 1.
        ToTalLoginCount = DoUserLoginInfoSet("Total login", ToTalLoginCount, 1, 0, 9999, Models.MasterData_LoginBonus.BonusType.TotalLoginCount);
        ContinueLoginCount = DoUserLoginInfoSet("Continue login", ContinueLoginCount, 1, 0, 9999, Models.MasterData_LoginBonus.BonusType.ContinueLoginCount);
        OffsetDayCount = DoUserLoginInfoSet("Offset day", OffsetDayCount, 1, 0, 365, Models.MasterData_LoginBonus.BonusType.OffsetDayCount);
        // Sends the preset body with action 1 directly, without going through SetUserLoginInfo.
        DoActionButton("DELETE ALL LOGIN INFO", "debug/login_info", deleteAllLoginInfo);
        GUILayout.EndScrollView();
    }
    #endregion

    #region Utils Wacher methods
    private void DoValuedLabelDisplay(string label, int value)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(string.Format(" {0} :\t{1}", label, value), DebugMenu.Instance.BigTextStyle);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// A request goes out only when DoSetValue returns true, so an ordinary redraw sends nothing.
    /// For example, if currValue ends at 11 with changed true, one debug/user request is queued
    /// with the given action and value 11.
    /// </summary>
    private int DoUserActionSet(string label, int currValue, int step, int minValue, int maxValue, ApiConstants.Debug_SetUserActions action)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            SetUserInfos(action, currValue);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }

    /// <summary>
    /// Same pattern as DoUserActionSet, but a change goes to SetUserItem for the given item.
    /// </summary>
    private int DoUserItemSet(string label, int currValue, int step, int minValue, int maxValue, Models.MasterData_Item.Items itemID)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            SetUserItem(itemID, currValue);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }

    /// <summary>
    /// Builds a new body on each change, with level_action set to the chosen level. The card flag
    /// picks between debug/card_set and debug/gadget_set, and only card bodies also carry
    /// luck_action.
    /// </summary>
    private int DoLevelSet(string label, int currValue, int step, int minValue, int maxValue, bool card)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            string api = card ? "debug/card_set" : "debug/gadget_set";
            Hashtable tempData = new Hashtable();
            tempData.Add("level_action", currValue);
            if (card)
                tempData.Add("luck_action", 999999); // Always enabled and max!
            DoAPICall(api, tempData);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }

    /// <summary>
    /// On a change, sends debug/character with the new level; the local model is not updated here.
    /// </summary>
    private int DoCharacterLevelSet(string label, int currValue, int step, int minValue, int maxValue)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            Hashtable tempData = new Hashtable();
            // character 0 will be MOD to all character in back-end
            tempData.Add("character_id", 0);
            tempData.Add("level", currValue);
            DoAPICall("debug/character", tempData);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }

    /// <summary>
    /// Routes a change to SetUserLoginInfo with the bonus type that decides which login field is
    /// set.
    /// </summary>
    private int DoUserLoginInfoSet(string label, int currValue, int step, int minValue, int maxValue,
        Models.MasterData_LoginBonus.BonusType bonusType)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            SetUserLoginInfo(bonusType, currValue);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }

    /// <summary>
    /// The end-of-tutorial event is sent only while the tutorial is unfinished, so a press after
    /// finishing sends only the API call.
    /// </summary>
    private void DoTutorialActionButton(string buttonLabel, string apiURL, Hashtable data = null)
    {
        if (GUILayout.Button(buttonLabel, GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            if (!TutorialManager.GetInstance.IsFinished)
            {
                AdjustStarter.GetInstance.SendEndTutorialEvent();
            }
            // Consuming the event keeps controls drawn later in this pass from reacting to the
            // same click.
            Event.current.Use();
            DoAPICall(apiURL, data);
        }
    }

    private void DoActionButton(string buttonLabel, string apiURL, Hashtable data = null)
    {
        if (GUILayout.Button(buttonLabel, GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            Event.current.Use();
            DoAPICall(apiURL, data);
        }
    }

    /// <summary>
    /// Only level and stamina are mirrored into WebModelData, and that write happens before the
    /// request is queued, without waiting for its reply; other actions change only the server side.
    /// </summary>
    private void SetUserInfos(ApiConstants.Debug_SetUserActions action, int value)
    {
        Hashtable tempData = new Hashtable();
        tempData.Add("action", (int)action);
        tempData.Add("value", value);

        switch (action)
        {
            case ApiConstants.Debug_SetUserActions.UserLevel:
                WebModelData.GetInstance.UserInfos.level = value;
                break;
            case ApiConstants.Debug_SetUserActions.UserStamina:
                WebModelData.GetInstance.UserInfos.SetStamina(value);
                break;
            default:
                break;
        }

        DoAPICall("debug/user", tempData);
    }

    /// <summary>
    /// The local item count is written before the request is queued, so the display changes without
    /// waiting for the reply.
    /// </summary>
    private void SetUserItem(Models.MasterData_Item.Items itemID, int count)
    {
        Hashtable tempData = new Hashtable();
        tempData.Add("id", (int)itemID);
        tempData.Add("num", count);

        WebModelData.GetInstance.UserInfos.SetItemCount(itemID, count);

        DoAPICall("debug/item", tempData);
    }

    /// <summary>
    /// Every body uses action 2 and puts count into one field. The other counters go as -1, and
    /// offset_day as 0 unless the offset itself is being set. For example, ContinueLoginCount with
    /// 5 sends total -1, continue 5, comeback -1, comeback_times -1 and offset_day 0.
    /// </summary>
    private void SetUserLoginInfo(Models.MasterData_LoginBonus.BonusType bonusType, int count)
    {
        Hashtable tempData = new Hashtable();
        tempData.Add("action", 2);

        if (bonusType == Models.MasterData_LoginBonus.BonusType.TotalLoginCount)
        {
            tempData.Add("total", count);
            tempData.Add("continue", -1);
            tempData.Add("comeback", -1);
            tempData.Add("comeback_times", -1);
            tempData.Add("offset_day", 0);
        }

        else if (bonusType == Models.MasterData_LoginBonus.BonusType.ContinueLoginCount)
        {
            tempData.Add("total", -1);
            tempData.Add("continue", count);
            tempData.Add("comeback", -1);
            tempData.Add("comeback_times", -1);
            tempData.Add("offset_day", 0);
        }

        else if (bonusType == Models.MasterData_LoginBonus.BonusType.ComebackLoginCount)
        {
            tempData.Add("total", -1);
            tempData.Add("continue", -1);
            tempData.Add("comeback", count);
            tempData.Add("comeback_times", -1);
            tempData.Add("offset_day", 0);
        }

        else if (bonusType == Models.MasterData_LoginBonus.BonusType.ComebackLoginTimesCount)
        {
            tempData.Add("total", -1);
            tempData.Add("continue", -1);
            // Here comeback is filled from the ComebackLoginCount field instead of -1.
            tempData.Add("comeback", ComebackLoginCount);
            tempData.Add("comeback_times", count);
            tempData.Add("offset_day", 0);
        }

        else if (bonusType == Models.MasterData_LoginBonus.BonusType.OffsetDayCount)
        {
            tempData.Add("total", -1);
            tempData.Add("continue", -1);
            tempData.Add("comeback", -1);
            tempData.Add("comeback_times", -1);
            // Uses the count argument for the offset day.
            tempData.Add("offset_day", count);
        }


        else
        {
            // Any other bonus type returns before DoAPICall, so no request is sent and no loading
            // icon opens.
            return;
        }

        DoAPICall("debug/login_info", tempData);
    }
    #endregion

    #region API interactions
    /// <summary>
    /// Sends debug/info with no body; if the reply holds user_id, OnApiResultEvent stores it.
    /// </summary>
    private void RefreshUserID()
    {
        DoAPICall("debug/info", null);
    }

    /// <summary>
    /// Each call opens one loading icon and records one ID, and OnApiResultEvent closes the icon
    /// when that ID comes back, keeping the two paired.
    /// </summary>
    private int DoAPICall(string URL, Hashtable data = null)
    {
        DialogManager.OpenDialog_LoadingIcon();
        var reqID = ApiManager.GetInstance.PushAPI(URL, data);
        CurrentRequestIDs.Add(reqID);
        return reqID;
    }

	/// <summary>
	/// Replies whose ID is not in CurrentRequestIDs are ignored, so results of other callers do not
	/// close this page's icon. A matched reply refreshes the display and closes the icon whatever
	/// its error code.
	/// </summary>
	private void OnApiResultEvent(int requestID, ApiConstants.RequestErrors code, Hashtable data)
    {
        if (CurrentRequestIDs.Contains(requestID))
        {
            CurrentRequestIDs.Remove(requestID);
            if (data.ContainsKey("user_id"))
            {
                // The value is unboxed as long before narrowing to int, so the reply must hold
                // user_id as a boxed long for the cast to succeed.
                userID = (int)(long)data["user_id"];
            }
            MainUI_UserInfoController.Refresh();
            DialogManager.CloseDialog_LoadingIcon();
        }
    }
    #endregion

    #region update
    /// <summary>
    /// A single moving finger drags the scroll view by adding its vertical movement to
    /// ScrollViewPos, which BeginScrollView uses on the next GUI pass; two or more touches are
    /// ignored.
    /// </summary>
    protected override void OnUpdate()
    {
        if (Input.touchCount == 1)
        {
            var touch = Input.touches[0];
            if (touch.phase == TouchPhase.Moved)
            {
                ScrollViewPos.y += touch.deltaPosition.y;
            }
        }
    }
    #endregion
}
