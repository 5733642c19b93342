using System;
using System.Collections;
using UnityEngine;
using Models;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The game's link to Photon: connection, the quest rooms, and the generic actions every client
/// sends through one RPC.
/// </summary>
public class NetworkManager : MonoSingleton<NetworkManager>
{
	/// <summary>
	/// The actions sent to the other clients with SendRPCAction
	/// </summary>
	public enum GenericActionIDs
	{
		BattleMapReady,
		BattleMapStart,
		BattleMapSwitchStart,
		Continue,
		EndQuest_Win,
		EndQuest_Lose,
		FROMMASTER_StartEnemyLoading,
		FROMMASTER_QuestDataReady,
		FROMCLIENT_QuestDataReady,
		FROMMASTER_StartQuest,
	}

	/// <summary>
	/// The scene view ID of the manager's PhotonView, the same on every client
	/// </summary>
	const int ManagerViewID = 1;

	/// <summary>
	/// Room property: the AreaTypes of the room's quest, for matchmaking by type
	/// </summary>
	public const string KEY_AREA_TYPE = "area_type";

	/// <summary>
	/// Room property: whether the quest is an event quest
	/// </summary>
	public const string KEY_IS_EVENT = "is_event";

	/// <summary>
	/// Players in a room when the quest does not say
	/// </summary>
	const byte DefaultMaxPlayers = 4;

	/// <summary>
	/// Digits of a room code
	/// </summary>
	const int RoomCodeLength = 6;

	#region Events

	public event Action<PhotonPlayer, GenericActionIDs> OnReceiveRPCAction;
	public event Action<PhotonPlayer> OnPhotonPlayerConnectedAction;
	public event Action<PhotonPlayer> OnPhotonPlayerDisconnectedAction;
	public event Action<PhotonPlayer> OnMasterClientSwitchedAction;
	public event Action<string> OnErrorAction;
	public event Action OnJoinedRoomAction;

	#endregion

	PhotonView managerView;
	RPCMessagingQueueController queueController;

	/// <summary>
	/// The room waiting to be created after a failed random join, or a taken code
	/// </summary>
	RoomOptions pendingRoomOptions;

	#region State

	/// <summary>
	/// Connected to Photon (on the master server or in a room)
	/// </summary>
	public static bool IsConnected
	{
		get { return PhotonNetwork.connected; }
	}

	/// <summary>
	/// The master client of the room; outside a room (offline, solo play) this client decides alone
	/// </summary>
	public static bool IsMasterClient
	{
		get { return !PhotonNetwork.inRoom || PhotonNetwork.isMasterClient; }
	}

	/// <summary>
	/// On the master server, out of any room: rooms can be created or joined
	/// </summary>
	public static bool IsConnectedToMasterServer
	{
		get
		{
			return PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster
				|| PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby;
		}
	}

	/// <summary>
	/// Pauses Photon's messages while a world loads
	/// </summary>
	public RPCMessagingQueueController QueueController
	{
		get
		{
			if (queueController == null)
			{
				queueController = GetComponent<RPCMessagingQueueController>();
				if (queueController == null)
					queueController = gameObject.AddComponent<RPCMessagingQueueController>();
			}
			return queueController;
		}
	}

	/// <summary>
	/// The view the generic actions travel through
	/// </summary>
	PhotonView ManagerView
	{
		get
		{
			if (managerView == null)
			{
				managerView = GetComponent<PhotonView>();
				if (managerView == null)
					managerView = gameObject.AddComponent<PhotonView>();
				managerView.viewID = ManagerViewID;
			}
			return managerView;
		}
	}

	#endregion

	protected override void Awake()
	{
		base.Awake();

		if (!IsMarkedForDestroy)
			managerView = ManagerView;
	}

	#region Connection

	/// <summary>
	/// Connects with the user's nickname, view ID and player info as player properties
	/// </summary>
	public static void Connect()
	{
		NetworkManager manager = GetInstance;
		manager.PublishPlayerProperties();

		// Messages run from the connection on; a world load pauses them again.
		manager.QueueController.SetQueueRunning(true);

		if (!PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != ClientState.ConnectingToMasterserver)
			PhotonNetwork.ConnectUsingSettings(Application.version);
	}

	/// <summary>
	/// Sets the local player's properties that the other clients read (PhotonPlayerExtension)
	/// </summary>
	void PublishPlayerProperties()
	{
		UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		PlayerInfoModel info = PlayerInfoModel.GenerateMyModel();

		PhotonNetwork.playerName = user.nickname ?? string.Empty;

		var properties = new PhotonHashtable();
		properties[PhotonPlayerExtension.KEY_NickName] = user.nickname ?? string.Empty;
		properties[PhotonPlayerExtension.KEY_API_ViewID] = user.view_id ?? "0";
		properties[PhotonPlayerExtension.KEY_PlayerInfo] = HTTP.JsonSerializer.Encode(info);
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	/// <summary>
	/// Leaves the room, back to the master server
	/// </summary>
	public static void LeaveRoom()
	{
		if (PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// Leaves the room if in one, and disconnects
	/// </summary>
	public static void LeaveRoomAndDisconnect()
	{
		if (PhotonNetwork.connected || PhotonNetwork.connectionStateDetailed == ClientState.ConnectingToMasterserver)
			PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Disconnects from Photon; yields until the client is disconnected.
	/// </summary>
	public static IEnumerator FullDisconnect()
	{
		if (PhotonNetwork.connected)
			PhotonNetwork.Disconnect();

		while (PhotonNetwork.connected)
			yield return null;
	}

	#endregion

	#region Rooms

	/// <summary>
	/// Creates a private room for the quest, named by a new room code that friends join with
	/// </summary>
	public static void CreateRoomForQuest(MasterData_Quest quest, bool isEventQuest)
	{
		RoomOptions options = QuestRoomOptions(quest, false);
		options.CustomRoomProperties[KEY_IS_EVENT] = isEventQuest;
		GetInstance.CreateRoom(options);
	}

	/// <summary>
	/// Joins the room of that code
	/// </summary>
	public static void JoinRoom(string roomCode)
	{
		GetInstance.pendingRoomOptions = null;
		PhotonNetwork.JoinRoom(roomCode);
	}

	/// <summary>
	/// Joins a room open to matchmaking for a quest of the area type, else opens one for the first
	/// multiplayer quest of that type
	/// </summary>
	public static void JoinOrCreateRandomRoomForType(MasterData_Area.AreaTypes areaType)
	{
		var expected = new PhotonHashtable();
		expected[KEY_AREA_TYPE] = (int)areaType;
		expected[RoomExtension.KEY_IS_IN_MATCHMAKING] = true;

		MasterData_Quest quest = FindMultiplayerQuest(areaType);
		GetInstance.pendingRoomOptions = quest == null ? null : QuestRoomOptions(quest, true);
		PhotonNetwork.JoinRandomRoom(expected, 0);
	}

	/// <summary>
	/// Joins a room open to matchmaking for the quest, else opens one
	/// </summary>
	public static void JoinOrCreateRandomRoomForQuest(MasterData_Quest quest)
	{
		var expected = new PhotonHashtable();
		expected[RoomExtension.KEY_QUEST_ID] = quest.quest_id;
		expected[RoomExtension.KEY_IS_IN_MATCHMAKING] = true;

		GetInstance.pendingRoomOptions = QuestRoomOptions(quest, true);
		PhotonNetwork.JoinRandomRoom(expected, 0);
	}

	/// <summary>
	/// Lets players join the room again
	/// </summary>
	public static void OpenRoom()
	{
		if (PhotonNetwork.inRoom)
			PhotonNetwork.room.open = true;
	}

	/// <summary>
	/// Refuses any further join
	/// </summary>
	public static void CloseRoom()
	{
		if (PhotonNetwork.inRoom)
			PhotonNetwork.room.open = false;
	}

	/// <summary>
	/// Lists the room for random matchmaking
	/// </summary>
	public static void OpenRoomToMatchmaking()
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.room.visible = true;
			PhotonNetwork.room.SetIsInMatchmaking(true);
		}
	}

	/// <summary>
	/// Takes the room out of random matchmaking; it can still be joined by its code
	/// </summary>
	public static void CloseRoomToMatchmaking()
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.room.visible = false;
			PhotonNetwork.room.SetIsInMatchmaking(false);
		}
	}

	/// <summary>
	/// Room settings for a quest: its player count, and the properties matchmaking looks for
	/// </summary>
	static RoomOptions QuestRoomOptions(MasterData_Quest quest, bool isInMatchmaking)
	{
		var options = new RoomOptions();
		options.MaxPlayers = DefaultMaxPlayers;
		options.IsOpen = true;
		options.IsVisible = isInMatchmaking;
		options.CustomRoomProperties = new PhotonHashtable();
		options.CustomRoomProperties[RoomExtension.KEY_QUEST_ID] = quest.quest_id;
		options.CustomRoomProperties[RoomExtension.KEY_IS_IN_MATCHMAKING] = isInMatchmaking;
		options.CustomRoomProperties[KEY_AREA_TYPE] = (int)AreaTypeOf(quest);
		options.CustomRoomPropertiesForLobby = new string[] { RoomExtension.KEY_QUEST_ID, RoomExtension.KEY_IS_IN_MATCHMAKING, KEY_AREA_TYPE };
		return options;
	}

	/// <summary>
	/// The type of the quest's area (through its chapter), None when unknown
	/// </summary>
	static MasterData_Area.AreaTypes AreaTypeOf(MasterData_Quest quest)
	{
		MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
		MasterData_Chapter chapter = master.Chapters.GetChapterForID(quest.chapter_id);
		MasterData_Area area = chapter == null ? null : master.Areas.GetAreaForID(chapter.area_id);
		return area == null ? MasterData_Area.AreaTypes.None : area.AreaType;
	}

	/// <summary>
	/// The first open quest of the area type that can be played with others
	/// </summary>
	static MasterData_Quest FindMultiplayerQuest(MasterData_Area.AreaTypes areaType)
	{
		foreach (MasterData_Quest quest in MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests)
		{
			if (quest.MultiType != MasterData_Quest.MultiTypes.SoloOnly && quest.IsOpen && AreaTypeOf(quest) == areaType)
				return quest;
		}
		return null;
	}

	/// <summary>
	/// Creates the room under a new code; a taken code is retried on the failure callback
	/// </summary>
	void CreateRoom(RoomOptions options)
	{
		pendingRoomOptions = options;
		PhotonNetwork.CreateRoom(NewRoomCode(), options, TypedLobby.Default);
	}

	static string NewRoomCode()
	{
		var code = new System.Text.StringBuilder();
		for (int i = 0; i < RoomCodeLength; ++i)
			code.Append(UnityEngine.Random.Range(i == 0 ? 1 : 0, 10));
		return code.ToString();
	}

	#endregion

	#region RPC

	/// <summary>
	/// Sends the action to the targets through the manager's view; nothing is sent outside a room
	/// </summary>
	public void SendRPCAction(GenericActionIDs actionID, PhotonTargets targets)
	{
		if (!PhotonNetwork.inRoom)
			return;

		ManagerView.RPC("ReceiveRPCAction", targets, (int)actionID);
	}

	[PunRPC]
	void ReceiveRPCAction(int actionID, PhotonMessageInfo info)
	{
		if (OnReceiveRPCAction != null)
			OnReceiveRPCAction(info.sender, (GenericActionIDs)actionID);
	}

	/// <summary>
	/// Reports a network error to the listeners (a dialog, leaving the battle...)
	/// </summary>
	public void FireErrorEvent(string error)
	{
		Debug.LogWarning("NetworkManager error: " + error);

		if (OnErrorAction != null)
			OnErrorAction(error);
	}

	#endregion

	#region Photon callbacks

	void OnJoinedRoom()
	{
		pendingRoomOptions = null;

		if (OnJoinedRoomAction != null)
			OnJoinedRoomAction();
	}

	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (OnPhotonPlayerConnectedAction != null)
			OnPhotonPlayerConnectedAction(player);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (OnPhotonPlayerDisconnectedAction != null)
			OnPhotonPlayerDisconnectedAction(player);
	}

	void OnMasterClientSwitched(PhotonPlayer newMaster)
	{
		if (OnMasterClientSwitchedAction != null)
			OnMasterClientSwitchedAction(newMaster);
	}

	/// <summary>
	/// A room code that is taken is retried with another
	/// </summary>
	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		if (pendingRoomOptions != null && (short)codeAndMsg[0] == 32766)
		{
			CreateRoom(pendingRoomOptions);
			return;
		}
		pendingRoomOptions = null;
		FireErrorEvent(Localization.Get("ERROR_PHOTON_FAILED_TO_CREATE_ROOM"));
	}

	/// <summary>
	/// A full room, a closed one and a missing code each have their message
	/// </summary>
	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		short code = (short)codeAndMsg[0];
		if (code == 32765)
			FireErrorEvent(Localization.Get("ERROR_PHOTON_ROOM_FULL"));
		else if (code == 32764)
			FireErrorEvent(Localization.Get("ERROR_PHOTON_ROOM_CLOSED"));
		else
			FireErrorEvent(Localization.Get("ERROR_PHOTON_ROOM_NOT_FOUND"));
	}

	/// <summary>
	/// No room to join at random: the pending one is created
	/// </summary>
	void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		if (pendingRoomOptions != null)
			CreateRoom(pendingRoomOptions);
		else
			FireErrorEvent(Localization.Get("ERROR_PHOTON_ROOM_NOT_FOUND"));
	}

	void OnConnectionFail(object cause)
	{
		FireErrorEvent(Localization.Get("ERROR_PHOTON_DISCONNECTED"));
	}

	#endregion
}
