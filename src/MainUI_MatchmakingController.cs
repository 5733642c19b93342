/*
 * Runs the multiplayer lobby menu that gathers players into a Photon room before a quest starts.
 * The static ReplaceMenu overloads record how the menu was opened. OnMenuActivate turns that into
 * a starting state for a coroutine state machine, where BattlePhases runs one state coroutine at a
 * time and each state picks the next one through SetNextState. NetworkManager callbacks keep a
 * per-player model cache and the slot widgets in step with the room, while Update refreshes the
 * status text and masks every frame. Launching is a handshake: the master prepares the quest, asks
 * the others to prepare, waits for each of them to report ready, then broadcasts the start.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class MainUI_MatchmakingController : AUIMenuEventListener
{
    /// <summary>
    /// Seconds, compared against a running sum of Time.deltaTime in Connect_IE.
    /// </summary>
    const float ConnectTimeOut = 30f;

    //- Properties -
    public Button LaunchQuestButton;
    public CustomToggle MatchmakingToggle;
    public GameObject MatchmakingButtonMask;
    public GameObject LaunchQuestMask;

    public Text RoomNameText;
    public Text StatusText;

    public FXController_Particle NetworkFX;
    public UITweener NetworkEffect;

    /// <summary>
    /// Slot widgets that SyncMatchmakingEntries fills in order; index 0 holds the master client
    /// when one is present.
    /// </summary>
    public List<MatchmakingEntryController> MatchmakingEntries = new List<MatchmakingEntryController>();

    /// <summary>
    /// Once true, OnMenuDeactivate keeps the connection open and Update stops touching the UI, so
    /// the room survives into the battle scene.
    /// </summary>
    public bool IsLaunchingQuest = false;
    public bool IsInProcess = false;
    /// <summary>
    /// Keeps the two wait-state loops running. The tap handlers clear it and set NextState in the
    /// same call, so the state machine always has somewhere to go.
    /// </summary>
    bool waitForInput = false;
    /// <summary>
    /// Stops displayQuestHeader from setting the background twice, and tells OnPrepareDeactivate
    /// whether there is anything to clear.
    /// </summary>
    bool IsQuestHeaderDisplayed = false;

    MainUI_PortalController PortalController;
    MainUI_UserInfoController UserInfoController;

    //- Matchmaking DS -
    Dictionary<int, Coroutine> StateCoroutines = new Dictionary<int, Coroutine>();

    /// <summary>
    /// Filled only on the master during LaunchQuest_IE, from FROMCLIENT_QuestDataReady replies, and
    /// pruned when a player disconnects.
    /// </summary>
    List<PhotonPlayer> ReadyClients = new List<PhotonPlayer>();
    /// <summary>
    /// Cache of each player's info model, written on connect and removed on disconnect.
    /// SyncMatchmakingEntries shows a player only when a non-null model is cached here.
    /// </summary>
    Dictionary<PhotonPlayer, Models.PlayerInfoModel> PlayerInfoModelForPhotonPlayers = new Dictionary<PhotonPlayer, Models.PlayerInfoModel>();

    /// <summary>
    /// States of the lobby state machine. Every state except Idle and End has a coroutine
    /// registered in StartProcess.
    /// </summary>
    public enum states
    {
        Idle,

        InitializeMatchmakingType,

        CreateSpecificRoom,         //1. Create specific room first
        JoinSpecificRoom,

        /// <summary>
        /// WaitForFriends is the private-room wait. WaitForPlayers is the same wait with the room
        /// open to matchmaking and the network effects playing.
        /// </summary>
        WaitForFriends,
        OpenMatchmaking,

        WaitForPlayers,
        CloseMatchmaking,

        LaunchQuest,

        /// <summary>
        /// Final wait once the quest start has been sent or received; its coroutine never returns.
        /// </summary>
        WaitWorldLoading,

        End,
    }
    /// <summary>
    /// flag if user is in a room that is open to matchmaking.
    /// </summary>
    public bool IsInMatchmaking
    { get { return PhotonNetwork.inRoom && PhotonNetwork.room.GetIsInMatchmaking(); } }
    /// <summary>
    /// CurrentState is the state whose coroutine is running. NextState is what BattlePhases runs
    /// after it, and taps and RPCs can change it from outside.
    /// </summary>
    public states CurrentState { get; private set; }
    public states NextState { get; private set; }
    void SetNextState(states state) { NextState = state; }

    /// <summary>
    /// Picks the entry state in OnMenuActivate: CreateSpecificRoom, InitializeMatchmakingType or
    /// JoinSpecificRoom, in that order.
    /// </summary>
    public enum InitializeModes
    {
        CreateRoomForSelectedQuest = 0,

        MatchmakingQuestType = 1,
        JoinRoomCode = 2,
    }
    /// <summary>
    /// Static so that ReplaceMenu can set it before the menu instance activates. Nothing resets it
    /// afterwards, so the last value is reused on the next activation.
    /// </summary>
    public static InitializeModes InitializeMode =InitializeModes.CreateRoomForSelectedQuest;
    public static Models.MasterData_Area.AreaTypes AreaType = Models.MasterData_Area.AreaTypes.None;
    /// <summary>
    /// Set only by the string overload of ReplaceMenu and read by JoinSpecificRoom_IE.
    /// </summary>
    private static string RoomCode = string.Empty;
    //- life time -
    void Awake()
    {
        // Controls start disabled; the wait states enable them once a room is joined.
        StatusText.text = string.Empty;
        LaunchQuestButton.interactable = false;
        MatchmakingToggle.Interactable = false;
        SyncMatchmakingEntries();
    }
    public override void OnLoseFocus()
    {
        base.OnLoseFocus();

        // Passes focus changes on to each slot widget.
        for (int i = 0; i < MatchmakingEntries.Count; ++i)
        {
            MatchmakingEntries[i].OnLoseFocus();
        }
    }
    public override void OnGainFocus()
    {
        base.OnGainFocus();

        for (int i = 0; i < MatchmakingEntries.Count; ++i)
        { 
            MatchmakingEntries[i].OnGainFocus();
        }
    }

    //- Battle DS -
    void StartProcess(states initState)
    {
        //- Just Mapping - 
        StateCoroutines.Clear();
        // Rebuilt on every start, and Clear comes first because Add throws on a duplicate key. The
        // value type is the nested Coroutine delegate declared in this class, not Unity's
        // Coroutine.
        StateCoroutines.Add((int)states.InitializeMatchmakingType, CreateOrJoinRoomFromType_IE);
        StateCoroutines.Add((int)states.CreateSpecificRoom, CreateRoomForSpecificQuest_IE);
        StateCoroutines.Add((int)states.JoinSpecificRoom, JoinSpecificRoom_IE);
        StateCoroutines.Add((int)states.WaitForFriends, WaitForFriends_IE);
        StateCoroutines.Add((int)states.WaitForPlayers, WaitForPlayers_IE);
        StateCoroutines.Add((int)states.OpenMatchmaking, OpenMatchmaking_IE);
        StateCoroutines.Add((int)states.CloseMatchmaking, CloseMatchmaking_IE);
        StateCoroutines.Add((int)states.LaunchQuest, LaunchQuest_IE);
        StateCoroutines.Add((int)states.WaitWorldLoading, WaitWorldLoading_IE);
        //---------------------

        CurrentState = initState;
        // Both are set to the start state because BattlePhases copies NextState into CurrentState
        // before running it.
        SetNextState(initState);
        // Runs until StopAllCoroutines is called by cancel, error or deactivation.
        StartCoroutine(BattlePhases());
    }

    /// <summary>
    /// Each overload writes the static setup fields before asking the menu manager to switch,
    /// because OnMenuActivate reads them when the menu comes up.
    /// </summary>
    public static void ReplaceMenu(Models.MasterData_Area.AreaTypes matchmakingQuestType)
    {
        InitializeMode = InitializeModes.MatchmakingQuestType;
        AreaType = matchmakingQuestType;
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
    }

    public static void ReplaceMenu(InitializeModes initializeMode)
    {
        InitializeMode = initializeMode;
        AreaType = Models.MasterData_Area.AreaTypes.None;
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
    }

    /// <summary>
    /// Opens the menu by room code and stores the code for JoinSpecificRoom_IE.
    /// </summary>
    public static void ReplaceMenu(string roomCode)
    {
        InitializeMode = InitializeModes.JoinRoomCode;
        AreaType = Models.MasterData_Area.AreaTypes.None;
        RoomCode = roomCode;
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
    }

    void OnEnable()
    {
        // OnDisable removes these handlers, checking HasInstance first so it does nothing once the
        // manager is gone.
        NetworkManager.GetInstance.OnPhotonPlayerConnectedAction += On_PhotonPlayerConnected;
        NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction += On_PhotonPlayerDisconnected;
        NetworkManager.GetInstance.OnErrorAction += OnNetworkError;
        NetworkManager.GetInstance.OnReceiveRPCAction += OnReceiveRPCAction;
        NetworkManager.GetInstance.OnJoinedRoomAction += OnJoinRoom;

        // Any master change is treated as the host leaving, which ends the lobby.
        NetworkManager.GetInstance.OnMasterClientSwitchedAction += OnMasterClientChanged;
    }

    void OnDisable()
    {
        if (NetworkManager.HasInstance())
        {
            NetworkManager.GetInstance.OnPhotonPlayerConnectedAction -= On_PhotonPlayerConnected;
            NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction -= On_PhotonPlayerDisconnected;
            NetworkManager.GetInstance.OnErrorAction -= OnNetworkError;
            NetworkManager.GetInstance.OnReceiveRPCAction -= OnReceiveRPCAction;
            NetworkManager.GetInstance.OnJoinedRoomAction -= OnJoinRoom;

            NetworkManager.GetInstance.OnMasterClientSwitchedAction -= OnMasterClientChanged;
        }
    }
    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        // Resets effects left over from a previous wait state.
        NetworkEffect.ResetToBeginning();
        NetworkFX.Stop();

        // Other menus are looked up once and cached; each is used only if it was found.
        if (PortalController == null)
        {
            PortalController = GameObject.FindObjectOfType<MainUI_PortalController>();
        }
        if (PortalController != null)
        {
            // Portal input is blocked and the user-info button disabled while this menu is up;
            // OnMenuDeactivate reverses both.
            PortalController.SetInputBlockActive(true);
        }

        if (UserInfoController == null)
        {
            UserInfoController = GameObject.FindObjectOfType<MainUI_UserInfoController>();
        }
        if (UserInfoController != null)
        {
            UserInfoController.SetUserInfoButtonInteractable(false);
        }

        SyncMatchmakingEntries();

        MatchmakingToggle.Interactable = false;
        // Shows the current room's flag before any state runs. The toggle stays locked until a
        // wait state unlocks it for the master.
        MatchmakingToggle.IsOn = this.IsInMatchmaking;
        LaunchQuestButton.interactable = false;

        switch (InitializeMode)
        {
            // Only the selected-quest path knows its quest up front. The other two paths show the
            // header from OnJoinRoom once the room's quest ID is known.
            case InitializeModes.CreateRoomForSelectedQuest:
                displayQuestHeader();
                StartProcess(states.CreateSpecificRoom);
                break;
            case InitializeModes.MatchmakingQuestType:
                StartProcess(states.InitializeMatchmakingType);
                break;
            case InitializeModes.JoinRoomCode:
                StartProcess(states.JoinSpecificRoom);
                break;
        }
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        if (PortalController != null)
        {
            PortalController.SetInputBlockActive(false);
        }

        if (UserInfoController != null)
        {
            UserInfoController.SetUserInfoButtonInteractable(true);
        }

        // Stops the state machine and any wait or handshake before the room is left.
        StopAllCoroutines();

        // During a launch the room must stay joined for the battle scene, so only an abandoned
        // lobby disconnects.
        if(!IsLaunchingQuest)
        {
            NetworkManager.LeaveRoomAndDisconnect();
        }
    }

    public override void OnPrepareDeactivate()
    {
        base.OnPrepareDeactivate();

        // The header and background are cleared together, and only if this menu set them.
        if (IsQuestHeaderDisplayed)
        {
            SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
            SimpleSingleton<MainSceneBGController>.GetInstance.ClearBG();
            IsQuestHeaderDisplayed = false;
        }
    }

    //- Network funcs -    
    void OnMasterClientChanged(PhotonPlayer newMaster)
    {
        // Ends the lobby with a host-left error, leaving and disconnecting through OnNetworkError.
        OnNetworkError(Localization.Get("ERROR_PHOTON_MATCHMAKING_HOST_LEFT"));
    }

    /// <summary>
    /// Runs when this client enters a room. The quest comes from the room's quest ID, which is how
    /// players joining by code or by random matchmaking learn their quest.
    /// </summary>
    void OnJoinRoom()
    {
        int ID = PhotonNetwork.room.GetQuestID();
        var quest = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.GetQuestForID(ID);
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = quest;

        displayQuestHeader();

        // Players already in the room raise no connect event for this client, so each one is
        // registered here as if it had just connected.
        for (int i = 0; i < PhotonNetwork.playerList.Length; ++i)
        {
            On_PhotonPlayerConnected(PhotonNetwork.playerList[i]);
        }
    }

    void displayQuestHeader()
    {
        // SelectedQuest must be set before this runs. The flag makes later calls do nothing until
        // OnPrepareDeactivate clears it.
        if (!IsQuestHeaderDisplayed)
        {
            IsQuestHeaderDisplayed = true;
            SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.Area);
            SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
        }
    }

    /// <summary>
    /// Rebuilds the slot widgets from the room's player list on each membership change and each
    /// state entry.
    /// </summary>
    void SyncMatchmakingEntries()
    {
        // With no selected quest this stays 0, so every slot beyond the players is locked.
        var maxPlayerCount = 0;
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
        {
            maxPlayerCount = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MaxPlayerCount;
        }

        //- Setup player list -
        var playerList = new List<PhotonPlayer>();
        playerList.AddRange(PhotonNetwork.playerList);
        // Inactive players are skipped, and sorting by actor ID gives every client the same order.
        playerList.RemoveAll(x => x.isInactive);
        playerList.Sort((x,y) => x.ID.CompareTo(y.ID));

        // The master moves to slot 0 while the others keep their ID order; for example, IDs 1, 2,
        // 3 with master 2 become 2, 1, 3.
        var master = playerList.Find(x => x.isMasterClient);
        if(master != null)
        {
            playerList.Remove(master);
            playerList.Insert(0, master);
        }

        //-------------------

        if (PhotonNetwork.inRoom)
        {
            var playerInfos = new List<Models.PlayerInfoModel>();
            var entryIndex = 0;
            // Stops at whichever runs out first, players or slots; extra players get no slot.
            for (entryIndex = 0; entryIndex < playerList.Count && entryIndex < MatchmakingEntries.Count; ++entryIndex)
            {
                Models.PlayerInfoModel playerModel = null;
                if (PlayerInfoModelForPhotonPlayers.TryGetValue(playerList[entryIndex], out playerModel) && playerModel != null)
                {
                    MatchmakingEntries[entryIndex].Initialize(playerList[entryIndex], playerModel);
                    MatchmakingEntries[entryIndex].gameObject.SetActive(true);
                }
                else
                {
                    // A player with no cached model yet shows as an empty slot until
                    // On_PhotonPlayerConnected supplies one.
                    MatchmakingEntries[entryIndex].Clear(IsInMatchmaking);
                }
            }

            var i = entryIndex;
            // Example: 4 slots, a quest maximum of 3 and two players. Slots 0 and 1 show the
            // players, slot 2 is cleared as open and slot 3 is locked.
            for (i = entryIndex; i < MatchmakingEntries.Count; ++i)
            {
                if (i >= maxPlayerCount)
                {
                    MatchmakingEntries[i].SetLocked();
                }
                else
                {
                    MatchmakingEntries[i].Clear(IsInMatchmaking);
                }
                MatchmakingEntries[i].gameObject.SetActive(true);
            }
        }
        else
        {
            // Outside a room every slot is hidden.
            for(int i = 0; i < MatchmakingEntries.Count; ++i)
            {
                MatchmakingEntries[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A repeat call for a known player, as from OnJoinRoom, replaces the earlier model instead of
    /// throwing.
    /// </summary>
    void On_PhotonPlayerConnected(PhotonPlayer photonPlayer)
    {
        var playerModel = photonPlayer.GetPlayerInfoModel();

        if (PlayerInfoModelForPhotonPlayers.ContainsKey(photonPlayer))
        {
            PlayerInfoModelForPhotonPlayers[photonPlayer] = playerModel;
        }
        else
        {
            PlayerInfoModelForPhotonPlayers.Add(photonPlayer, playerModel);
        }

        SyncMatchmakingEntries();
    }

    void On_PhotonPlayerDisconnected(PhotonPlayer photonPlayer)
    {
        // Removing the model first lets the following sync drop the leaver's slot.
        PlayerInfoModelForPhotonPlayers.Remove(photonPlayer);
        SyncMatchmakingEntries();

        // This matters during LaunchQuest_IE, where the ready count is compared with the player
        // count.
        if (ReadyClients.Contains(photonPlayer))
        {
            ReadyClients.Remove(photonPlayer);
        }
    }

    //================================
    IEnumerator Connect_IE()
    {
        // Polls the connection each frame instead of waiting for a callback; the loop exits on its
        // first check if already connected.
        NetworkManager.Connect();

        float connectTimer = 0f;
        while (!NetworkManager.IsConnected)
        {
            connectTimer += Time.deltaTime;
            // After 30 seconds without a connection, the error handler stops all coroutines,
            // including the state coroutine waiting on this one. The networking peer's thread is
            // then stopped, its initial-connect flag cleared and its traffic stats reset.
            if (connectTimer >= ConnectTimeOut)
            {
                OnNetworkError(Localization.Get("ERROR_PHOTON_FAILED_TO_CONNECT"));
                PhotonNetwork.networkingPeer.StopThread();
                PhotonNetwork.networkingPeer.IsInitialConnect = false;
                PhotonNetwork.networkingPeer.TrafficStatsReset();
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator LeaveRoom_IE()
    {
        if (PhotonNetwork.inRoom)
        {
            NetworkManager.LeaveRoom();

            // Waits both to be out of the room and to be back on the master server, since the next
            // step joins or creates a room.
            while (PhotonNetwork.inRoom || !NetworkManager.IsConnectedToMasterServer)
            {
                yield return null;
            }
        }
    }

    //- Create Room state -
    IEnumerator CreateRoomForSpecificQuest_IE()
    {
        // True while connecting and joining, cleared once the room is joined.
        IsInProcess = true;

        SyncMatchmakingEntries();
        // The dialog's cancel button calls OnTap_NetworkCancel, which stops this coroutine.
        DialogManager.OpenDialog_LoadingNetworkConnect(OnTap_NetworkCancel);
        
        yield return StartCoroutine(Connect_IE());
        // Reached only if Connect_IE returned normally, because a timeout stops this coroutine
        // through OnNetworkError.
        NetworkManager.CreateRoomForQuest(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest
            , isEventQuest: false);

        // There is no timeout here. The loop ends when the room is joined, or through the dialog's
        // cancel or a network error.
        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }

        // The creator raises no connect event for itself, so it registers itself to fill slot 0.
        On_PhotonPlayerConnected(PhotonNetwork.player);

        DialogManager.CloseDialog_LoadingNetworkConnect();

        IsInProcess = false;

        SetNextState(states.WaitForFriends);
    }

    IEnumerator JoinSpecificRoom_IE()
    {
        IsInProcess = true;

        DialogManager.OpenDialog_LoadingNetworkConnect(OnTap_NetworkCancel);
    
        // The quest is unknown until OnJoinRoom reads it from the room, so it is cleared and the
        // slots show locked in the meantime.
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = null;
        SyncMatchmakingEntries();

        yield return StartCoroutine(Connect_IE());
        NetworkManager.JoinRoom(RoomCode);

        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }

        On_PhotonPlayerConnected(PhotonNetwork.player);

        DialogManager.CloseDialog_LoadingNetworkConnect();

        IsInProcess = false;

        // A room already open to matchmaking continues in the matchmaking wait; a private room
        // goes to the friends wait.
        if(this.IsInMatchmaking)
        {
            SetNextState(states.WaitForPlayers);
        }
        else
        {
            SetNextState(states.WaitForFriends);
        }
    }

    IEnumerator CreateOrJoinRoomFromType_IE()
    {
        IsInProcess = true;

        DialogManager.OpenDialog_LoadingNetworkConnect(OnTap_NetworkCancel);

        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = null;
        SyncMatchmakingEntries();
        // Marks the current room for matchmaking before the client leaves it for a random room of
        // AreaType.
        PhotonNetwork.room.SetIsInMatchmaking(true);

        yield return StartCoroutine(Connect_IE());
        // Leaves any current room first, so the random join starts from the master server.
        yield return StartCoroutine(LeaveRoom_IE());

        // Searches by area type only; the quest is learned in OnJoinRoom.
        NetworkManager.JoinOrCreateRandomRoomForType(AreaType);

        while (!PhotonNetwork.inRoom)
        {
            yield return null;
        }

        On_PhotonPlayerConnected(PhotonNetwork.player);
        
        DialogManager.CloseDialog_LoadingNetworkConnect();

        IsInProcess = false;

        SetNextState(states.WaitForPlayers);
    }

    //- Wait state -
    IEnumerator WaitForFriends_IE()
    {
        // The loop below runs until a tap clears this flag, and that tap also sets NextState.
        waitForInput = true;

        MatchmakingToggle.Interactable = NetworkManager.IsMasterClient;
        MatchmakingToggle.IsOn = IsInMatchmaking;

        SyncMatchmakingEntries();

        while (waitForInput)
        {
            // Re-evaluated each frame: only the master, and only with at least one other player,
            // may launch.
            LaunchQuestButton.interactable = NetworkManager.IsMasterClient && PhotonNetwork.otherPlayers.Length > 0;
            // Losing the room while waiting is reported as a timeout, and the error handler ends
            // this loop by stopping all coroutines.
            if (!PhotonNetwork.inRoom)
            {
                OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_TIMEOUT"));
            }
            yield return null;
        }

        // Controls are locked as the state is left, so a second tap cannot overlap the next state.
        LaunchQuestButton.interactable = false;
        MatchmakingToggle.Interactable = false;
    }

    IEnumerator WaitForPlayers_IE()
    {
        waitForInput = true;

        ///---------------------
        MatchmakingToggle.Interactable = NetworkManager.IsMasterClient;
        MatchmakingToggle.IsOn = IsInMatchmaking;
        // The matchmaking effects run only during this wait and are reversed on exit.
        NetworkFX.Play();
        NetworkEffect.PlayForward();
        SyncMatchmakingEntries();
        ///---------------------

        while (waitForInput)
        {
            LaunchQuestButton.interactable = NetworkManager.IsMasterClient && PhotonNetwork.otherPlayers.Length > 0;
            if (!PhotonNetwork.inRoom)
            {
                OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_TIMEOUT"));
            }
            yield return null;
        }

        ///---------------------
        LaunchQuestButton.interactable = false;
        MatchmakingToggle.Interactable = false;
        NetworkFX.Stop();
        NetworkEffect.PlayReverse();
        ///---------------------
    }

    //- Matchmaking -
    IEnumerator OpenMatchmaking_IE()
    {
        // An existing room is just opened; without one, the client moves to a random room for the
        // selected quest. Either way the next state starts without waiting for the join.
        if (PhotonNetwork.inRoom)
        {
            NetworkManager.OpenRoomToMatchmaking();
        }
        else
        {
            yield return StartCoroutine(LeaveRoom_IE());
            NetworkManager.JoinOrCreateRandomRoomForQuest(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
        }

        SetNextState(states.WaitForPlayers);
    }

    IEnumerator CloseMatchmaking_IE()
    {
        // Closes the room to matchmaking and goes straight back to the friends wait.
        NetworkManager.CloseRoomToMatchmaking();

        SetNextState(states.WaitForFriends);
        yield break;
    }

    /// <summary>
    /// Reverses a launch: clears the flag so deactivation disconnects again, reopens the room
    /// closed in LaunchQuest_IE, and returns to the friends wait.
    /// </summary>
    void cancelLaunchQuest()
    {
        IsLaunchingQuest = false;
        NetworkManager.OpenRoom();
        SetNextState(states.WaitForFriends);
    }

    IEnumerator LaunchQuest_IE()
    {
        // Only the master, while in a room, launches; any other caller goes back to waiting.
        if (NetworkManager.IsMasterClient && PhotonNetwork.inRoom)
        {
            DialogManager.OpenDialog_LoadingIcon();
            // Player count at launch time, compared later to detect players joining or leaving
            // during preparation.
            int clientCount = PhotonNetwork.otherPlayers.Length;

            IsLaunchingQuest = true;
            // Closing the room stops new players from joining during preparation.
            NetworkManager.CloseRoom();

            yield return SimpleSingleton<BattleQuestStarter>.GetInstance.LaunchBattleQuest(true);
            if (SimpleSingleton<BattleQuestStarter>.GetInstance.IsSuccess)
            {
                // Cleared before the request is sent, so only replies to this launch are counted.
                ReadyClients.Clear();
                MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady, PhotonTargets.Others);

                // Waits without a timeout until as many players have replied as are still present.
                // A leaver lowers the target and is also removed from ReadyClients.
                while (ReadyClients.Count < PhotonNetwork.otherPlayers.Length)
                {
                    yield return null;
                }

                // Example: three others at launch and one leaves, so the wait ends at two replies.
                // Since 3 differs from 2, the launch is cancelled and the players are asked to try
                // again.
                if (clientCount != ReadyClients.Count)
                {
                    DialogManager.OpenDialog_OK("Player configuration changed. please confirm and launch again.", null);
                    cancelLaunchQuest();
                }
                else
                {
                    // Sent to every player and buffered via the server, so players who join the
                    // room later also receive it.
                    MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMMASTER_StartQuest, PhotonTargets.AllBufferedViaServer);
                    SetNextState(states.WaitWorldLoading);
                }
            }
            else
            {
                cancelLaunchQuest();
            }
            // The loading icon closes on both success and failure; after a mismatch the OK dialog
            // is already open.
            DialogManager.CloseDialog_LoadingIcon();
        }
        else
        {
            cancelLaunchQuest();
        }
    }

    /// <summary>
    /// Holds the state machine until the scene changes or coroutines are stopped; it never sets a
    /// next state.
    /// </summary>
    IEnumerator WaitWorldLoading_IE()
    {
        while (true)
        {
            yield return null;
        }
    }

    //================================
    delegate IEnumerator Coroutine();

    /// <summary>
    /// Each pass copies NextState into CurrentState and runs that state's coroutine to completion.
    /// A state change made during a state therefore takes effect only when that coroutine returns,
    /// and the End check happens before the copy.
    /// </summary>
    IEnumerator BattlePhases()
    {
        //- Phase Loop -
        while (CurrentState != states.End)
        {
            CurrentState = NextState;
            yield return StartCoroutine(StateCoroutines[(int)CurrentState]());
        }
    }

    //- Client Loading -
    IEnumerator CLIENT_PrepareQuest_IE()
    {
        // Client side of the launch handshake, started on FROMMASTER_QuestDataReady. It prepares
        // the quest data the same way the master did and replies only to the master.
        DialogManager.OpenDialog_LoadingIcon();

        yield return SimpleSingleton<BattleQuestStarter>.GetInstance.LaunchBattleQuest(true);

        DialogManager.CloseDialog_LoadingIcon();

        if (SimpleSingleton<BattleQuestStarter>.GetInstance.IsSuccess)
        {
            MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMCLIENT_QuestDataReady, PhotonTargets.MasterClient);
        }
        else
        {
            // A failed preparation ends this client's lobby. Once it leaves, the master's player
            // count drops, its wait ends, and the count mismatch cancels the launch.
            OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_FAILED_QUEST_PREPARATION"));
        }
    }

    //- Utilities -
    void OnTap_NetworkCancel()
    {
        // Stops the state machine and any connect wait, then leaves the room and returns to the
        // previous menu.
        StopAllCoroutines();

        NetworkManager.LeaveRoomAndDisconnect();

        SyncMatchmakingEntries();
        MonoSingleton<UIMenuManager>.GetInstance.Back(true);
    }

    public void OnTap_LaunchQuest()
    {
        // Ends the current wait loop, after which BattlePhases runs LaunchQuest.
        waitForInput = false;
        SetNextState(states.LaunchQuest);
    }

    //- RPC -
    void OnReceiveRPCAction(PhotonPlayer from, NetworkManager.GenericActionIDs action)
    {
        // Each action is checked separately: a client receives QuestDataReady from the master, and
        // the master receives the clients' replies.
        if (action == NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady)
        {
            StartCoroutine(CLIENT_PrepareQuest_IE());
        }

        if (action == NetworkManager.GenericActionIDs.FROMCLIENT_QuestDataReady)
        {
            // A repeated reply from the same player counts only once.
            if (!ReadyClients.Contains(from))
            {
                ReadyClients.Add(from);
            }
        }

        if (action == NetworkManager.GenericActionIDs.FROMMASTER_StartQuest)
        {
            // Card details are closed so the dialog does not stay open over the scene change.
            if (MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen)
            {
                DialogManager.CloseDialog_CardDetails();
            }
            // Set before the scene change so that OnMenuDeactivate does not disconnect.
            IsLaunchingQuest = true;
            SimpleSingleton<BattleQuestStarter>.GetInstance.GoToBattleScene();
            SetNextState(states.WaitWorldLoading);
        }
    }

    /// <summary>
    /// Refreshes the UI each frame while the lobby is live, and stops once a launch begins.
    /// </summary>
    void Update()
    {
        if (!IsLaunchingQuest)
        {
            if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
            {
                // Uses the selected quest's player limit; for example, 3 players in a room for a
                // 3-player quest shows party-ready.
                if (PhotonNetwork.room.playerCount >= MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MaxPlayerCount)
                {
                    StatusText.text = Localization.Get("PHOTON_STATUS_PARTY_READY");
                }
                else
                {
                    StatusText.text = Localization.Get("PHOTON_STATUS_WAITING_FOR_PLAYERS");
                }
            }
            else
            {
                // Outside a joined room, the raw Photon client state name is shown.
                StatusText.text = PhotonNetwork.connectionStateDetailed.ToString();
            }

            // Non-master players see the matchmaking and launch controls masked.
            MatchmakingButtonMask.SetActive(PhotonNetwork.inRoom && !NetworkManager.IsMasterClient);
            LaunchQuestMask.SetActive(PhotonNetwork.inRoom && !NetworkManager.IsMasterClient);

            if (!NetworkManager.IsMasterClient)
            {
                // Only the master can change the flag, so other clients mirror the room's value.
                MatchmakingToggle.IsOn = IsInMatchmaking;
            }

            var roomName = !PhotonNetwork.inRoom ? string.Empty : PhotonNetwork.room.name;
            // The text is written only when the name changes.
            if (roomName != RoomNameText.text)
            {
                RoomNameText.text = roomName;
            }
        }
    }
    //===

    public void OnTap_Matchmaking(bool toggle)
    {
        // The toggle argument is ignored, and the room's current flag decides whether to open or
        // close. Taps from non-master players do nothing.
        if (PhotonNetwork.isMasterClient)
        {
            waitForInput = false;

            if (!IsInMatchmaking)
            {
                SetNextState(states.OpenMatchmaking);
            }
            else
            {
                SetNextState(states.CloseMatchmaking);
            }
        }
    }
    /// <summary>
    /// Shared failure path: stops every coroutine including the state machine, closes open dialogs,
    /// leaves and disconnects, shows the message and returns to the previous menu.
    /// </summary>
    void OnNetworkError(string errorMsg)
    {
        StopAllCoroutines();

        if (MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen)
        {
            DialogManager.CloseDialog_CardDetails();
        }

        NetworkManager.LeaveRoomAndDisconnect();

        DialogManager.CloseDialog_LoadingNetworkConnect();
        DialogManager.CloseDialog_YESNO();
        DialogManager.OpenDialog_OK(errorMsg, null);

        SyncMatchmakingEntries();
        MonoSingleton<UIMenuManager>.GetInstance.Back(true);
    }
}
