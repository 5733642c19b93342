/*
 * Checks the quest and decks held in the shared WebModelData quest model, then starts a battle
 * quest in one of three ways: it creates the quest on the server, loads it from a saved quest
 * UUID, or joins a quest whose ID and UUID are read from the Photon room. Both public launch
 * methods rebuild the decks before the checks run, and a failed check opens an error dialog. The
 * create and load paths each run a coroutine that subscribes a handler to the
 * APIGenericController's result event for one request only. That handler fills the quest model's
 * Data and sets IsSuccess, while IsInProcess stops a second launch while a request is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Awake fetches this controller with GetComponent, and both request coroutines subscribe to its
/// result event, so it must sit on the same GameObject.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class BattleQuestStarter : SimpleSingleton<BattleQuestStarter> {

    private APIGenericController APIController;

    /// <summary>
    /// True only while DoRequest_IE or DoLoadRequest_IE waits on its request; while it is set, both
    /// launch methods return null without launching.
    /// </summary>
    public bool IsInProcess { get; private set; }

    /// <summary>
    /// Each launch resets this to false. It becomes true when a result handler gets a non-empty
    /// quest UUID, or directly in LaunchJoinQuest once the room data is copied.
    /// </summary>
    public bool IsSuccess { get; private set; }

    /// <summary>
    /// Runs the singleton base setup first, then caches the controller that the request coroutines
    /// use.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        APIController = GetComponent<APIGenericController>();
    }

    #region Checking

    /// <summary>
    /// A deck passes only if it exists, has at least one character and its first character slot is
    /// not null; the later slots are not checked.
    /// </summary>
    static bool isDeckValid(Models.CurrentBattleDeck deck) {
        if (deck == null)
            return false;

        if (deck.Characters.Count <= 0)
            return false;

        if (deck.Characters[0] == null)
            return false;

        return true;
    }

    /// <summary>
    /// Rebuilds every deck before checking, so the result reflects the current selections. Each
    /// support deck must pass, because &amp;= keeps any single failure, and the main deck must pass
    /// too; with no supports the support result stays true.
    /// </summary>
    public static bool IsSelectedDeckValid() {
        bool bResult = false;

        bool bSupportResult = true;

        generateDecks();

        //CHeck support decks first
        for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SupportDecks.Count; ++i) {
            bSupportResult &= isDeckValid(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SupportDecks[i]);
        }

        bResult = isDeckValid (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck);

        return bResult && bSupportResult;
    }

    /// <summary>
    /// Fails on a null quest or null map group list, on an empty list, or on the first group with a
    /// null or empty map_id, and logs the reason each time.
    /// </summary>
    static bool IsMapGroupValid(Models.MasterData_Quest questModel) {
        if (questModel == null || questModel.MapGroups == null) {
            LogQuestError(questModel, "Not a valid quest");
            return false;
        }

        if (questModel.MapGroups.Count == 0) {
            LogQuestError(questModel, "No map group");
            return false;
        }

        for (int i = 0; i < questModel.MapGroups.Count; ++i) {
            if (string.IsNullOrEmpty (questModel.MapGroups [i].map_id)) {
                LogQuestError(questModel, "Invalid map id");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A map group failure logs two errors: first the specific reason from IsMapGroupValid, then
    /// this generic one.
    /// </summary>
    public static bool IsQuestValid(Models.MasterData_Quest questModel) {
        if (questModel == null)
        {
            LogQuestError(questModel, "No quest selected");
            return false;
        }

        if (!IsMapGroupValid (questModel)) {
            LogQuestError(questModel, "invalid quest data");
            return false;
        }

        return true;
    }

    public static bool IsSelectedQuestValid() {
        return IsQuestValid (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
    }


    /// <summary>
    /// Both checks always run, so the decks are regenerated even when the quest is invalid. Only
    /// one dialog opens, and a quest failure takes precedence over a deck failure.
    /// </summary>
    bool DoDeckAndQuestCheck() {
        bool qCheck = IsSelectedQuestValid ();
        bool dCheck = IsSelectedDeckValid ();

        if (qCheck && dCheck)
            return true;

        if (!qCheck) {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_QUEST_CHECK_FAILED"));
        } else if (!dCheck) {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_DECK_CHECK_FAILED"));
        }

        return false;
    }

    #endregion

    #region Launch Online

    /// <summary>
    /// Marks this client as quest master and starts the quest/start request. It returns the
    /// coroutine so callers can yield on it, or null when a check fails.
    /// </summary>
    Coroutine LaunchCreateQuest() {
        if (DoDeckAndQuestCheck ()) {
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsQuestMaster = true;

            return StartCoroutine (DoRequest_IE ());
        }
        return null;
    }

    /// <summary>
    /// Sets the same master flag as creating a quest, but requests quest/status for the saved UUID.
    /// </summary>
    Coroutine LaunchLoadQuest() {
        if (DoDeckAndQuestCheck ()) {
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsQuestMaster = true;

            return StartCoroutine (DoLoadRequest_IE());
        }
        return null;
    }

    /// <summary>
    /// Sends no server request. It reads the quest ID and UUID that the master published as room
    /// properties, looks up the quest in master data and copies its campaigns. It always returns
    /// null, so IsSuccess is already final when it returns.
    /// </summary>
    Coroutine LaunchJoinQuest() {
        if (DoDeckAndQuestCheck ()) {
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsQuestMaster = false;

            int questID = RoomExtension.GetQuestID (PhotonNetwork.room);
            // The UUID is written into the existing Data object; this path does not create a new
            // CurrentQuestDataModel.
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestUUID = RoomExtension.GetQuestUUID (PhotonNetwork.room);

            Models.MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.GetQuestForID (questID);
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = quest;

            // The campaign list is created on first use, then cleared and refilled so that it
            // holds only the joined quest's campaigns.
            if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns == null)
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns = new List<MasterData_Quest_Campaign> ();

            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns.Clear ();
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns.AddRange (quest.Campaigns);

            IsSuccess = true;
        }
        return null;
    }

    #endregion

    #region Launch
    /// <summary>
    /// Replaces the main deck with one built from the player's own model, then rebuilds
    /// SupportDecks with one deck per entry in SelectedSupports, in the same order.
    /// </summary>
    static void generateDecks() {
        
        // Create main deck
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck = new Models.CurrentBattleDeck(Models.PlayerInfoModel.GenerateMyModel ());

        // Create Supports decks
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SupportDecks.Clear();
        for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Count; ++i)
        {
            Models.CurrentBattleDeck supportDeckModel = new Models.CurrentBattleDeck(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports[i]);
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SupportDecks.Add (supportDeckModel);
        }
    }



    /// <summary>
    /// The online flag is set before decks are generated; DoRequest_IE later reads it for multi_flg
    /// and to decide whether to send party members.
    /// </summary>
    void prepareLaunch(bool isOnline) {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = isOnline;

        generateDecks ();
    }

    /// <summary>
    /// Decks are regenerated even while a request is running, but in that case no launch starts and
    /// null is returned. The Photon master client creates the quest and every other client joins
    /// it.
    /// </summary>
    public Coroutine LaunchBattleQuest(bool isOnline) {
        prepareLaunch (isOnline);

        if (!IsInProcess) {
            IsSuccess = false;

            if (NetworkManager.IsMasterClient) {
                return LaunchCreateQuest ();
            } else {
                return LaunchJoinQuest ();
            }
        }

        return null;
    }

    /// <summary>
    /// Save loads are always marked offline and take the load path whatever the master status.
    /// </summary>
    public Coroutine LaunchBattleFromSave() {
        prepareLaunch (	false);

        if (!IsInProcess) {
            IsSuccess = false;

            return LaunchLoadQuest ();
        }
        return null;
    }

    public void GoToBattleScene() {
        MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Clear();

        WorldManager.LoadLevel ("BattleScene", true);
    }

    #endregion

    #region Request Processing

    /// <summary>
    /// The handler is subscribed before the request and unsubscribed after it, so it sees only this
    /// request's result. The payload always holds quest_id, the user's current deck_id and
    /// multi_flg (1 online, 0 offline), and support_id is the view_id of the first selected support
    /// only.
    /// </summary>
    IEnumerator DoRequest_IE() {
        IsInProcess = true;

        APIController.OnReceivedApiResult += APIController_OnReceivedApiResult;

        DialogManager.OpenDialog_LoadingIcon ();

        Hashtable data = new Hashtable();
        data.Add("quest_id", MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
        data.Add("deck_id",  MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.deck_id);
        data.Add("multi_flg",  MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest ? 1 : 0);

        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Count > 0) {
            data.Add("support_id", MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports[0].view_id);
        }

        // members and decks are parallel arrays: index i holds the view_id and deck_id of
        // PhotonNetwork.otherPlayers[i], so two other players give two entries in each.
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest && PhotonNetwork.otherPlayers.Length > 0) {
            string[] members = new string[PhotonNetwork.otherPlayers.Length];
            int[] decks = new int[PhotonNetwork.otherPlayers.Length];

            for (int i = 0; i < PhotonNetwork.otherPlayers.Length; ++i) {
                Models.PlayerInfoModel playerInfo = PhotonNetwork.otherPlayers [i].GetPlayerInfoModel ();

                members [i] = playerInfo.view_id;
                decks [i] = playerInfo.deck_id;
            }

            data.Add("members", members);
            data.Add("decks", decks);
        }

        // Yielding here keeps the loading dialog open and IsInProcess true until the request
        // coroutine finishes.
        yield return APIController.LaunchRequest("quest/start", data);

        DialogManager.CloseDialog_LoadingIcon ();

        APIController.OnReceivedApiResult -= APIController_OnReceivedApiResult;

        IsInProcess = false;

        yield break;
    }

   /// <summary>
   /// Any error code is ignored and leaves IsSuccess false. On success it refreshes stamina from
   /// the response, and a non-empty quest_uuid replaces the quest data with a fresh model that
   /// holds that UUID.
   /// </summary>
   void APIController_OnReceivedApiResult (ApiConstants.RequestErrors errorCode, Hashtable data) {
      if (errorCode == ApiConstants.RequestErrors.None) {
            string questUUID = (string)data ["quest_uuid"];

            MonoSingleton<WebModelData>.GetInstance.UserInfos.RefreshStaminaData(data);

            if (!string.IsNullOrEmpty (questUUID)) {
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data = new CurrentQuestDataModel ();
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestUUID = questUUID;

                //Send success to other players
                if (NetworkManager.IsConnected && NetworkManager.IsMasterClient) {
                    RoomExtension.SetQuestID (PhotonNetwork.room, MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
                    RoomExtension.SetQuestUUID (PhotonNetwork.room, questUUID);
                }

                IsSuccess = true;
            } else {
            Debug.LogError("Invalid quest UUID");
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_QUEST_START_UUID_INVALID"));
         }
      }
   }

    /// <summary>
    /// Follows the same subscribe, request and unsubscribe order as DoRequest_IE, but sends only
    /// the saved quest UUID to quest/status.
    /// </summary>
    IEnumerator DoLoadRequest_IE() {
        IsInProcess = true;

        APIController.OnReceivedApiResult += APIController_OnReceivedApiResult_LoadRequest;

        DialogManager.OpenDialog_LoadingIcon ();

        Hashtable data = new Hashtable();
        data.Add("quest_uuid", SimpleSingleton<SaveManager>.GetInstance.GetSavedQuestUUID());

        yield return APIController.LaunchRequest("quest/status", data);

        DialogManager.CloseDialog_LoadingIcon ();

        APIController.OnReceivedApiResult -= APIController_OnReceivedApiResult_LoadRequest;

        IsInProcess = false;

        yield break;
    }

    /// <summary>
    /// The response body is not read. The UUID is read from the save again, and the fresh data
    /// model is marked IsLoadFromSave.
    /// </summary>
    void APIController_OnReceivedApiResult_LoadRequest (ApiConstants.RequestErrors errorCode, Hashtable data) {
        if (errorCode == ApiConstants.RequestErrors.None) {
            string questUUID = SimpleSingleton<SaveManager>.GetInstance.GetSavedQuestUUID();

            if (!string.IsNullOrEmpty (questUUID)) {
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data = new CurrentQuestDataModel ();
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestUUID = questUUID;
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.IsLoadFromSave = true;

                IsSuccess = true;
            } else {
                Debug.LogError("Invalid quest UUID");
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_QUEST_START_UUID_INVALID"));
            }
        }
    }

    #endregion

    #region Logging
    /// <summary>
    /// Adds the quest ID when a quest is given; with a null quest only the message is logged.
    /// </summary>
    static void LogQuestError(MasterData_Quest questModel, string error) {
        if (questModel != null) {
            Debug.LogError (string.Format("BattleQuestStart : {0} for quest ID : {1}", error, questModel.quest_id));
        } else {
            Debug.LogError (string.Format("BattleQuestStart : {0}", error));
        }
    }
    #endregion
}
