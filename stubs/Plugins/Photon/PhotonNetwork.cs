// Stand-in for Photon PUN (classic): the static API. It answers as the current local client: the
// game's own one, or, while a message is dispatched or inside Use(peer), that client. Photon's cloud
// is not rebuilt: rooms live in the game server stand-in named by GAME_SERVER_URL (CloudLink), or
// without it in this process (LocalCloud); several local clients can join them, so a host and a
// client can also run in one test.
using System;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	/// <summary>View IDs per player: player views are ownerID * 1000 + n.</summary>
	public const int MAX_VIEW_IDS = 1000;

	static NetworkingPeer current;
	static PhotonHandler handler;
	static bool handlerMade;
	static int lastFrame;

	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

	/// <summary>
	/// The current local client. A destroyed handler or a frame count gone back means the engine was
	/// reset: the rooms and clients are forgotten and the game starts with a new client.
	/// </summary>
	public static NetworkingPeer networkingPeer
	{
		get
		{
			EnsureHandler();
			if (current == null)
				current = LocalCloud.DefaultPeer ?? new NetworkingPeer("game");
			return current;
		}
	}

	static void EnsureHandler()
	{
		bool engineReset = Time.frameCount < lastFrame;
		lastFrame = Time.frameCount;
		if (handler != null && !engineReset)
			return;
		if (handler != null)
			UnityEngine.Object.Destroy(handler.gameObject);
		if (handlerMade)
		{
			LocalCloud.Reset();
			current = null;
		}
		handlerMade = true;
		var go = new GameObject("PhotonMono");
		handler = go.AddComponent<PhotonHandler>();
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	/// <summary>Makes the client the current one until the returned scope is disposed.</summary>
	public static IDisposable Use(NetworkingPeer peer)
	{
		NetworkingPeer previous = networkingPeer;
		current = peer;
		return new Scope(previous);
	}

	sealed class Scope : IDisposable
	{
		readonly NetworkingPeer previous;
		bool disposed;

		public Scope(NetworkingPeer previous)
		{
			this.previous = previous;
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			current = previous;
		}
	}

	/// <summary>Runs one network frame for every local client (the handler calls it each frame).</summary>
	internal static void Tick()
	{
		LocalCloud.Tick();
	}

	#region State

	public static bool connected
	{
		get { return networkingPeer.IsConnected; }
	}

	public static bool connectedAndReady
	{
		get { return networkingPeer.IsConnected && networkingPeer.State != ClientState.Joining && networkingPeer.State != ClientState.Leaving; }
	}

	public static bool insideLobby
	{
		get { return networkingPeer.State == ClientState.JoinedLobby; }
	}

	public static ClientState connectionStateDetailed
	{
		get { return networkingPeer.State; }
	}

	public static ConnectionState connectionState
	{
		get
		{
			switch (networkingPeer.State)
			{
				case ClientState.PeerCreated:
				case ClientState.Uninitialized:
				case ClientState.Disconnected:
					return ConnectionState.Disconnected;
				case ClientState.ConnectingToMasterserver:
					return ConnectionState.Connecting;
				case ClientState.Disconnecting:
					return ConnectionState.Disconnecting;
				default:
					return ConnectionState.Connected;
			}
		}
	}

	public static bool autoJoinLobby
	{
		get { return networkingPeer.AutoJoinLobby; }
		set { networkingPeer.AutoJoinLobby = value; }
	}

	public static bool inRoom
	{
		get { return networkingPeer.InRoom; }
	}

	public static Room room
	{
		get { return networkingPeer.InRoom ? networkingPeer.Room : null; }
	}

	public static PhotonPlayer player
	{
		get { return networkingPeer.LocalPlayer; }
	}

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; }
	}

	/// <summary>The players of the room by ID, the local one included; empty outside a room.</summary>
	public static PhotonPlayer[] playerList
	{
		get { return networkingPeer.InRoom ? networkingPeer.PlayerList : new PhotonPlayer[0]; }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return Array.FindAll(playerList, p => !p.isLocal); }
	}

	public static PhotonPlayer masterClient
	{
		get { return networkingPeer.InRoom ? networkingPeer.GetPlayer(networkingPeer.MasterID) : null; }
	}

	public static bool isMasterClient
	{
		get { return networkingPeer.IsMasterClient; }
	}

	/// <summary>While false, the client's received messages wait (loading a level, for one).</summary>
	public static bool isMessageQueueRunning
	{
		get { return networkingPeer.IsMessageQueueRunning; }
		set { networkingPeer.IsMessageQueueRunning = value; }
	}

	#endregion

	#region Operations

	/// <summary>Connects to the cloud (the server's rooms, or this process's); OnConnectedToMaster comes on a later frame.</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		return networkingPeer.Connect();
	}

	public static void Disconnect()
	{
		networkingPeer.Disconnect();
	}

	/// <summary>Creates and joins a room; a null name gets a generated one.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return networkingPeer.CreateRoom(roomName, roomOptions);
	}

	public static bool CreateRoom(string roomName)
	{
		return CreateRoom(roomName, null, null);
	}

	/// <summary>Joins the room of that name; fails (OnPhotonJoinRoomFailed) when it is missing, closed or full.</summary>
	public static bool JoinRoom(string roomName)
	{
		return networkingPeer.JoinRoom(roomName);
	}

	/// <summary>Joins an open visible room with these property values; fails with OnPhotonRandomJoinFailed.</summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		return networkingPeer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
	}

	public static bool JoinRandomRoom()
	{
		return JoinRandomRoom(null, 0);
	}

	public static bool LeaveRoom()
	{
		return networkingPeer.LeaveRoom();
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		player.SetCustomProperties(customProperties);
	}

	/// <summary>The master removes a player from the room.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		return networkingPeer.CloseConnection(kickPlayer);
	}

	public static int AllocateViewID()
	{
		return networkingPeer.AllocateViewID();
	}

	public static int AllocateSceneViewID()
	{
		return networkingPeer.AllocateSceneViewID();
	}

	/// <summary>Messages leave at once here, so there is nothing to flush.</summary>
	public static void SendOutgoingCommands()
	{
	}

	#endregion
}
