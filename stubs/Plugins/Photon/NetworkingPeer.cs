// Stand-in for Photon PUN (classic): one local client. Photon's cloud is not rebuilt: with the
// setting GAME_SERVER_URL the rooms are the game server stand-in's (CloudLink), which clients of
// every process reach; without it LocalCloud keeps them inside this process. Every client of the
// process (the game's own, and any other a test makes) joins them. What the cloud sends a client waits in the client's queue until
// PhotonHandler dispatches it on a frame (while isMessageQueueRunning); the client is then the
// current one, so PhotonNetwork answers as that client inside its callbacks and RPCs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Acts as a PUN classic client with no network layer of its own. Operations go either straight to
/// LocalCloud, which answers inside this process, or as JSON messages over a CloudLink. Replies
/// wait in a queue until Dispatch runs them, with this client set as PhotonNetwork's current one.
/// Callbacks reach only the MonoBehaviours that LocalCloud.IsOwnedBy gives to this client, whereas
/// PUN messages every MonoBehaviour in the scene. Connect contacts no master server: a queued step
/// sets ConnectedToMaster, and JoinedLobby when AutoJoinLobby is set, on the next dispatch.
/// </summary>
public class NetworkingPeer
{
	readonly LinkedList<Action> incoming = new LinkedList<Action>();
	int lastViewNumber;
	readonly DateTime statsStart = DateTime.UtcNow;

	internal ClientState State = ClientState.PeerCreated;
	internal readonly PhotonPlayer LocalPlayer;
	internal Room Room;
	internal LocalCloud.CloudRoom ServerRoom;
	/// <summary>The connection to the rooms of the game server; null while they are this process's.</summary>
	CloudLink link;
	internal readonly Dictionary<int, PhotonPlayer> Players = new Dictionary<int, PhotonPlayer>();
	internal int MasterID = -1;
	internal bool IsMessageQueueRunning = true;
	internal bool AutoJoinLobby = true;
	internal readonly List<PhotonView> Views = new List<PhotonView>();
	float nextSerializeTime;

	/// <summary>Objects whose network callbacks come from this client (its views' objects join by themselves).</summary>
	public readonly HashSet<GameObject> CallbackTargets = new HashSet<GameObject>();

	/// <summary>A name for logs.</summary>
	public readonly string Name;

	public NetworkingPeer() : this("client")
	{
	}

	public NetworkingPeer(string name)
	{
		Name = name;
		LocalPlayer = new PhotonPlayer(this, true, -1, string.Empty);
		TrafficStatsGameLevel = new TrafficStatsGameLevel();
		TrafficStatsIncoming = new TrafficStats();
		TrafficStatsOutgoing = new TrafficStats();
		LocalCloud.AddPeer(this);
	}

	#region Debug statistics

	/// <summary>
	/// Only stored here: the message counters below grow whether or not it is set, while Photon
	/// collects traffic statistics only while this flag is enabled.
	/// </summary>
	public bool TrafficStatsEnabled { get; set; }
	public TrafficStatsGameLevel TrafficStatsGameLevel { get; private set; }
	/// <summary>
	/// No code here adds to the incoming or outgoing package counters, so TotalPacketCount and
	/// TotalCommandsInPackets stay at zero; Photon's peer counts each package and command it sends
	/// or receives.
	/// </summary>
	public TrafficStats TrafficStatsIncoming { get; private set; }
	public TrafficStats TrafficStatsOutgoing { get; private set; }
	/// <summary>
	/// Measured from when this client was constructed, and TrafficStatsReset does not restart it;
	/// Photon restarts this timer when the statistics are reset.
	/// </summary>
	public long TrafficStatsElapsedMs { get { return (long)(DateTime.UtcNow - statsStart).TotalMilliseconds; } }
	/// <summary>
	/// Fixed at zero here, as are the variance and resent count below; Photon's peer measures these
	/// from the acknowledgements it gets back from the server.
	/// </summary>
	public int RoundTripTime { get { return 0; } }
	public int RoundTripTimeVariance { get { return 0; } }
	public int ResentReliableCommands { get { return 0; } }

	/// <summary>Set while the first connection is being made.</summary>
	public bool IsInitialConnect { get; set; }

	public void TrafficStatsReset()
	{
		TrafficStatsGameLevel = new TrafficStatsGameLevel();
		TrafficStatsIncoming = new TrafficStats();
		TrafficStatsOutgoing = new TrafficStats();
	}

	/// <summary>Stops the connection attempt: no thread runs here, so the client is just disconnected.</summary>
	public void StopThread()
	{
		if (State == ClientState.ConnectingToMasterserver)
		{
			incoming.Clear();
			State = ClientState.Disconnected;
		}
	}

	#endregion

	#region State

	/// <summary>Whether the cloud counts this client in a room (it may not have been told yet).</summary>
	bool Entered
	{
		get { return link != null ? link.InRoom : ServerRoom != null; }
	}

	internal bool InRoom
	{
		get { return State == ClientState.Joined && Room != null; }
	}

	internal bool IsMasterClient
	{
		get { return InRoom && MasterID == LocalPlayer.ID; }
	}

	internal bool IsConnected
	{
		get
		{
			return State != ClientState.PeerCreated && State != ClientState.Uninitialized && State != ClientState.Disconnected
				&& State != ClientState.ConnectingToMasterserver;
		}
	}

	internal bool IsReadyForOperations
	{
		get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby; }
	}

	internal PhotonPlayer GetPlayer(int id)
	{
		PhotonPlayer player;
		return Players.TryGetValue(id, out player) ? player : null;
	}

	internal PhotonPlayer[] PlayerList
	{
		get { return Players.Values.OrderBy(p => p.ID).ToArray(); }
	}

	internal void AddView(PhotonView view)
	{
		Views.Add(view);
		if (this != LocalCloud.DefaultPeer)
			CallbackTargets.Add(view.gameObject);
	}

	internal PhotonView FindView(int viewID)
	{
		Views.RemoveAll(v => v == null);
		return Views.FirstOrDefault(v => v.viewID == viewID);
	}

	internal int AllocateViewID()
	{
		if (!InRoom)
		{
			Debug.LogError("AllocateViewID() can only be called inside a room.");
			return 0;
		}
		// Only counts up from the last reset in ClearRoom. PUN's allocation skips IDs that are
		// still in use and throws once a player's MAX_VIEW_IDS numbers are used up. Here a count
		// past MAX_VIEW_IDS spills into the next player's range: with MAX_VIEW_IDS 1000, player
		// 1's 1000th view gets ID 2000.
		lastViewNumber++;
		return LocalPlayer.ID * PhotonNetwork.MAX_VIEW_IDS + lastViewNumber;
	}

	internal int AllocateSceneViewID()
	{
		if (!IsMasterClient)
		{
			Debug.LogError("Only the Master Client can AllocateSceneViewID(). Check PhotonNetwork.isMasterClient!");
			return -1;
		}
		return link != null ? link.NextSceneViewID++ : ServerRoom.NextSceneViewID++;
	}

	#endregion

	#region Queue

	/// <summary>A message from the cloud, run when this client's queue is dispatched.</summary>
	internal void Enqueue(Action message)
	{
		incoming.AddLast(message);
	}

	/// <summary>Runs the waiting messages as this client, until the queue is paused.</summary>
	internal void Dispatch()
	{
		if (link != null)
			foreach (JsonObject ev in link.Take())
				Enqueue(() => Handle(ev));
		while (IsMessageQueueRunning && incoming.Count > 0)
		{
			Action message = incoming.First.Value;
			incoming.RemoveFirst();
			TrafficStatsGameLevel.TotalIncomingMessageCount++;
			using (PhotonNetwork.Use(this))
				message();
		}
	}

	/// <summary>Writes the values of the views this client controls for the others, at the send rate.</summary>
	internal void SerializeViews()
	{
		if (!InRoom || !IsMessageQueueRunning || Time.unscaledTime < nextSerializeTime)
			return;
		nextSerializeTime = Time.unscaledTime + 1f / Mathf.Max(1, PhotonNetwork.sendRateOnSerialize);
		Views.RemoveAll(v => v == null);
		foreach (PhotonView view in Views.ToList())
		{
			if (view == null || view.viewID <= 0 || !view.gameObject.activeInHierarchy || !view.isMine)
				continue;
			List<Component> observed = Observed(view);
			if (observed.Count == 0)
				continue;
			var stream = new PhotonStream(true, null);
			var info = new PhotonMessageInfo(LocalPlayer, Time.unscaledTime, view);
			using (PhotonNetwork.Use(this))
				foreach (Component component in observed)
					CallSerialize(component, stream, info);
			if (stream.Count == 0)
				continue;
			if (link != null)
				link.Send(new JsonObject { ["op"] = "ser", ["view"] = view.viewID, ["data"] = CloudLink.EncodeArgs(stream.ToArray()) });
			else
				LocalCloud.Serialize(this, view.viewID, stream.ToArray());
		}
	}

	internal void ReceiveSerialize(int viewID, object[] data, int senderID)
	{
		PhotonView view = FindView(viewID);
		if (view == null || !view.gameObject.activeInHierarchy)
			return;
		var stream = new PhotonStream(false, data);
		var info = new PhotonMessageInfo(GetPlayer(senderID), Time.unscaledTime, view);
		foreach (Component component in Observed(view))
			CallSerialize(component, stream, info);
	}

	/// <summary>
	/// The view's observed components; when none are set, those of its object that have
	/// OnPhotonSerializeView (a PhotonTransformView only when it is the only one).
	/// </summary>
	static List<Component> Observed(PhotonView view)
	{
		var list = view.ObservedComponents.Where(c => c != null).ToList();
		if (list.Count > 0)
			return list;
		list = view.GetComponents<UnityEngine.MonoBehaviour>()
			.Where(c => !(c is PhotonView) && SerializeMethod(c.GetType()) != null).Cast<Component>().ToList();
		if (list.Count > 1)
			list.RemoveAll(c => c is PhotonTransformView);
		return list;
	}

	static readonly Dictionary<Type, MethodInfo> serializeMethods = new Dictionary<Type, MethodInfo>();

	static MethodInfo SerializeMethod(Type type)
	{
		MethodInfo method;
		if (!serializeMethods.TryGetValue(type, out method))
		{
			for (Type t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
			serializeMethods[type] = method;
		}
		return method;
	}

	static void CallSerialize(Component component, PhotonStream stream, PhotonMessageInfo info)
	{
		try
		{
			SerializeMethod(component.GetType()).Invoke(component, new object[] { stream, info });
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	#endregion

	#region Operations (called through PhotonNetwork)

	internal bool Connect()
	{
		if (State != ClientState.PeerCreated && State != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
			return false;
		}
		Uri address = CloudLink.Address();
		if (address != null && (link = CloudLink.Open(address)) == null)
		{
			State = ClientState.Disconnected;
			return false;
		}
		State = ClientState.ConnectingToMasterserver;
		IsInitialConnect = true;
		Enqueue(() =>
		{
			IsInitialConnect = false;
			State = ClientState.ConnectedToMaster;
			SendMonoMessage("OnConnectedToPhoton");
			SendMonoMessage("OnConnectedToMaster");
			if (AutoJoinLobby)
			{
				State = ClientState.JoinedLobby;
				SendMonoMessage("OnJoinedLobby");
			}
		});
		return true;
	}

	internal void Disconnect()
	{
		if (State == ClientState.PeerCreated || State == ClientState.Disconnected)
			return;
		bool wasInRoom = Entered;
		if (link != null)
			CloseLink();
		else if (wasInRoom)
			LocalCloud.Leave(this);
		incoming.Clear();
		ClearRoom();
		State = ClientState.Disconnected;
		Enqueue(() =>
		{
			if (wasInRoom)
				SendMonoMessage("OnLeftRoom");
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	bool CanEnterRoom(string operation)
	{
		if (!IsReadyForOperations)
		{
			Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		return true;
	}

	internal bool CreateRoom(string roomName, RoomOptions options)
	{
		if (!CanEnterRoom("CreateRoom"))
			return false;
		State = ClientState.Joining;
		options = options ?? new RoomOptions();
		if (link != null)
			link.Send(new JsonObject { ["op"] = "create", ["name"] = roomName, ["max"] = options.MaxPlayers, ["open"] = options.IsOpen,
				["visible"] = options.IsVisible, ["props"] = CloudLink.EncodeTable(options.CustomRoomProperties), ["player"] = LocalPlayerJson() }, true);
		else
			LocalCloud.CreateRoom(this, roomName, options);
		return true;
	}

	internal bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom"))
			return false;
		State = ClientState.Joining;
		if (link != null)
			link.Send(new JsonObject { ["op"] = "join", ["name"] = roomName, ["player"] = LocalPlayerJson() }, true);
		else
			LocalCloud.JoinRoom(this, roomName);
		return true;
	}

	internal bool JoinRandomRoom(Hashtable expectedProperties, byte expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom"))
			return false;
		State = ClientState.Joining;
		if (link != null)
			link.Send(new JsonObject { ["op"] = "random", ["expected"] = CloudLink.EncodeTable(expectedProperties), ["max"] = expectedMaxPlayers, ["player"] = LocalPlayerJson() }, true);
		else
			LocalCloud.JoinRandomRoom(this, expectedProperties, expectedMaxPlayers);
		return true;
	}

	/// <summary>The local player as the cloud gets it when this client enters a room.</summary>
	JsonObject LocalPlayerJson()
	{
		return new JsonObject { ["name"] = LocalPlayer.name, ["props"] = CloudLink.EncodeTable(LocalPlayer.customProperties) };
	}

	/// <summary>Leaves the server's rooms: the server takes the player out of its room.</summary>
	internal void CloseLink()
	{
		if (link == null)
			return;
		link.Close();
		link = null;
	}

	internal bool LeaveRoom()
	{
		if (!Entered)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		if (link != null)
		{
			link.InRoom = false;
			link.Send(new JsonObject { ["op"] = "leave" });
		}
		else
			LocalCloud.Leave(this);
		State = ClientState.Leaving;
		Enqueue(() =>
		{
			ClearRoom();
			State = AutoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
			SendMonoMessage("OnLeftRoom");
			SendMonoMessage("OnConnectedToMaster");
			if (AutoJoinLobby)
				SendMonoMessage("OnJoinedLobby");
		});
		return true;
	}

	void ClearRoom()
	{
		Room = null;
		ServerRoom = null;
		Players.Clear();
		MasterID = -1;
		LocalPlayer.ID = -1;
		lastViewNumber = 0;
	}

	/// <summary>The master removes another player from the room.</summary>
	internal bool CloseConnection(PhotonPlayer player)
	{
		if (!IsMasterClient)
		{
			Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
			return false;
		}
		if (player == null || player.isLocal)
			return false;
		if (link != null)
			link.Send(new JsonObject { ["op"] = "kick", ["id"] = player.ID });
		else
			LocalCloud.Kick(this, player.ID);
		return true;
	}

	internal void SendLocalName()
	{
		if (link != null && link.InRoom && LocalPlayer.ID > 0)
			link.Send(new JsonObject { ["op"] = "name", ["id"] = LocalPlayer.ID, ["name"] = LocalPlayer.name });
		else if (ServerRoom != null && LocalPlayer.ID > 0)
			LocalCloud.SetPlayerName(this, LocalPlayer.ID, LocalPlayer.name);
	}

	internal void SendPlayerProperties(int playerID, Hashtable changes)
	{
		if (link != null && link.InRoom)
			link.Send(new JsonObject { ["op"] = "pprops", ["id"] = playerID, ["props"] = CloudLink.EncodeTable(changes) });
		else if (ServerRoom != null)
			LocalCloud.SetPlayerProperties(this, playerID, changes);
	}

	internal void SendRoomProperties(Hashtable changes)
	{
		if (link != null && link.InRoom)
			link.Send(new JsonObject { ["op"] = "rprops", ["props"] = CloudLink.EncodeTable(changes) });
		else if (ServerRoom != null)
			LocalCloud.SetRoomProperties(this, changes);
	}

	internal void SendRoomFlags(bool? isOpen, bool? isVisible, byte? maxPlayers)
	{
		if (link != null && link.InRoom)
			link.Send(new JsonObject { ["op"] = "flags", ["open"] = isOpen, ["visible"] = isVisible, ["max"] = maxPlayers });
		else if (ServerRoom != null)
			LocalCloud.SetRoomFlags(this, isOpen, isVisible, maxPlayers);
	}

	internal void SendRpc(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (!InRoom)
		{
			Debug.LogWarning("RPC method '" + methodName + "' not sent: the client is not in a room.");
			return;
		}
		if (view.viewID <= 0)
		{
			Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
			return;
		}
		TrafficStatsGameLevel.TotalOutgoingMessageCount++;
		object[] args = parameters ?? new object[0];
		if (targetPlayer != null)
		{
			if (targetPlayer.isLocal)
				ExecuteRpc(view.viewID, methodName, args, LocalPlayer.ID);
			else
				CloudRpc(view.viewID, methodName, args, targetPlayer.ID, false, false);
			return;
		}
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				// The sender runs its own call at once; the others get it through the cloud.
				ExecuteRpc(view.viewID, methodName, args, LocalPlayer.ID);
				CloudRpc(view.viewID, methodName, args, 0, false, target == PhotonTargets.AllBuffered);
				break;
			case PhotonTargets.Others:
			case PhotonTargets.OthersBuffered:
				CloudRpc(view.viewID, methodName, args, 0, false, target == PhotonTargets.OthersBuffered);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				CloudRpc(view.viewID, methodName, args, 0, true, target == PhotonTargets.AllBufferedViaServer);
				break;
			case PhotonTargets.MasterClient:
				if (IsMasterClient)
					ExecuteRpc(view.viewID, methodName, args, LocalPlayer.ID);
				else
					CloudRpc(view.viewID, methodName, args, MasterID, false, false);
				break;
		}
	}

	/// <summary>Sends an RPC through the cloud (see LocalCloud.Rpc).</summary>
	void CloudRpc(int viewID, string method, object[] args, int targetID, bool viaServer, bool buffered)
	{
		if (link != null)
			link.Send(new JsonObject { ["op"] = "rpc", ["view"] = viewID, ["method"] = method, ["args"] = CloudLink.EncodeArgs(args),
				["target"] = targetID, ["via"] = viaServer, ["buffered"] = buffered });
		else
			LocalCloud.Rpc(this, viewID, method, args, targetID, viaServer, buffered);
	}

	#endregion

	#region Messages from the cloud (run as this client)

	/// <summary>A message of the game server's rooms, as LocalCloud would have sent it.</summary>
	void Handle(JsonObject ev)
	{
		switch ((string)ev["ev"])
		{
			case "joined":
				var snapshot = new LocalCloud.RoomSnapshot
				{
					Name = (string)ev["name"],
					MaxPlayers = (byte)ev["max"],
					IsOpen = (bool)ev["open"],
					IsVisible = (bool)ev["visible"],
					Properties = CloudLink.DecodeTable(ev["props"]),
					Members = ev["members"].AsArray().Select(m => new LocalCloud.MemberSnapshot { ID = (int)m["id"], Name = (string)m["name"], Properties = CloudLink.DecodeTable(m["props"]) }).ToList(),
					MasterID = (int)ev["master"],
					LocalID = (int)ev["local"],
					Buffered = ev["buffered"].AsArray().Select(r => new LocalCloud.CloudRpc { SenderID = (int)r["sender"], ViewID = (int)r["view"], Method = (string)r["method"], Args = CloudLink.DecodeArgs(r["args"]) }).ToList(),
				};
				OnJoined(null, snapshot, (bool)ev["created"]);
				break;
			case "failed":
				OnEnterFailed((string)ev["callback"], (short)ev["code"], (string)ev["msg"]);
				break;
			case "pjoin":
				OnPlayerJoined((int)ev["id"], (string)ev["name"], CloudLink.DecodeTable(ev["props"]));
				break;
			case "pleft":
				OnPlayerLeft((int)ev["id"], (int)ev["master"]);
				break;
			case "kicked":
				CloseLink();
				OnKicked();
				break;
			case "pname":
				OnPlayerName((int)ev["id"], (string)ev["name"]);
				break;
			case "pprops":
				OnPlayerProperties((int)ev["id"], CloudLink.DecodeTable(ev["props"]));
				break;
			case "rprops":
				OnRoomProperties(CloudLink.DecodeTable(ev["props"]));
				break;
			case "flags":
				OnRoomFlags((bool?)ev["open"], (bool?)ev["visible"], (byte?)ev["max"]);
				break;
			case "rpc":
				ExecuteRpc((int)ev["view"], (string)ev["method"], LocalCloud.Unpack(this, CloudLink.DecodeArgs(ev["args"])), (int)ev["sender"]);
				break;
			case "ser":
				ReceiveSerialize((int)ev["view"], LocalCloud.Unpack(this, CloudLink.DecodeArgs(ev["data"])), (int)ev["sender"]);
				break;
			case "closed":
				// The server went away: the connection is lost.
				CloseLink();
				bool wasInRoom = Room != null;
				ClearRoom();
				incoming.Clear();
				State = ClientState.Disconnected;
				if (wasInRoom)
					SendMonoMessage("OnLeftRoom");
				SendMonoMessage("OnConnectionFail", new object[] { "DisconnectByServer" });
				SendMonoMessage("OnDisconnectedFromPhoton");
				break;
		}
	}

	internal void OnJoined(LocalCloud.CloudRoom serverRoom, LocalCloud.RoomSnapshot snapshot, bool created)
	{
		ServerRoom = serverRoom;
		Room = new Room(this, snapshot.Name);
		Room.customProperties = snapshot.Properties;
		Room.SetFlags(snapshot.IsOpen, snapshot.IsVisible, snapshot.MaxPlayers);
		Players.Clear();
		LocalPlayer.ID = snapshot.LocalID;
		foreach (LocalCloud.MemberSnapshot member in snapshot.Members)
		{
			if (member.ID == snapshot.LocalID)
			{
				Players[member.ID] = LocalPlayer;
				continue;
			}
			var player = new PhotonPlayer(this, false, member.ID, member.Name);
			player.customProperties = member.Properties;
			Players[member.ID] = player;
		}
		MasterID = snapshot.MasterID;
		State = ClientState.Joined;
		if (created)
			SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
		// Buffered RPCs of the room come next, before anything sent after the join, in the order they
		// were sent.
		for (int i = snapshot.Buffered.Count - 1; i >= 0; i--)
		{
			LocalCloud.CloudRpc rpc = snapshot.Buffered[i];
			incoming.AddFirst(() => ExecuteRpc(rpc.ViewID, rpc.Method, LocalCloud.Unpack(this, rpc.Args), rpc.SenderID));
		}
	}

	internal void OnEnterFailed(string callback, short code, string message)
	{
		State = AutoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
		Debug.LogWarning(callback + ": " + code + " " + message);
		SendMonoMessage(callback, new object[] { new object[] { code, message } });
	}

	internal void OnPlayerJoined(int id, string name, Hashtable properties)
	{
		if (!InRoom)
			return;
		var player = new PhotonPlayer(this, false, id, name);
		player.customProperties = properties;
		Players[id] = player;
		SendMonoMessage("OnPhotonPlayerConnected", player);
	}

	internal void OnPlayerLeft(int id, int newMasterID)
	{
		if (!InRoom)
			return;
		PhotonPlayer player = GetPlayer(id);
		if (player == null)
			return;
		Players.Remove(id);
		bool masterSwitched = MasterID != newMasterID;
		MasterID = newMasterID;
		SendMonoMessage("OnPhotonPlayerDisconnected", player);
		if (masterSwitched)
			SendMonoMessage("OnMasterClientSwitched", GetPlayer(newMasterID));
	}

	/// <summary>The master removed this client from the room.</summary>
	internal void OnKicked()
	{
		ClearRoom();
		incoming.Clear();
		State = ClientState.Disconnected;
		SendMonoMessage("OnLeftRoom");
		SendMonoMessage("OnConnectionFail", new object[] { "DisconnectByServer" });
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	internal void OnPlayerName(int id, string name)
	{
		PhotonPlayer player = GetPlayer(id);
		if (player != null && !player.isLocal)
			typeof(PhotonPlayer).GetField("nickName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, name);
	}

	internal void OnPlayerProperties(int id, Hashtable changes)
	{
		PhotonPlayer player = GetPlayer(id);
		if (player == null)
			return;
		player.customProperties.Merge(changes);
		SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { player, changes } });
	}

	internal void OnRoomProperties(Hashtable changes)
	{
		if (Room == null)
			return;
		Room.customProperties.Merge(changes);
		SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changes);
	}

	internal void OnRoomFlags(bool? isOpen, bool? isVisible, byte? maxPlayers)
	{
		if (Room != null)
			Room.SetFlags(isOpen, isVisible, maxPlayers);
	}

	/// <summary>Calls the [PunRPC] methods of that name on this client's view with the ID.</summary>
	internal void ExecuteRpc(int viewID, string methodName, object[] args, int senderID)
	{
		PhotonView view = FindView(viewID);
		if (view == null)
		{
			Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewID + " but this PhotonView does not exist! (" + Name + ")");
			return;
		}
		var info = new PhotonMessageInfo(GetPlayer(senderID) ?? (senderID == LocalPlayer.ID ? LocalPlayer : null), Time.unscaledTime, view);
		bool found = false;
		using (PhotonNetwork.Use(this))
		{
			foreach (UnityEngine.MonoBehaviour component in view.GetComponents<UnityEngine.MonoBehaviour>())
			{
				MethodInfo method;
				object[] callArgs;
				if (!FindRpcMethod(component.GetType(), methodName, args, info, out method, out callArgs))
					continue;
				found = true;
				try
				{
					method.Invoke(component, callArgs);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s).");
	}

	static bool FindRpcMethod(Type type, string name, object[] args, PhotonMessageInfo info, out MethodInfo found, out object[] callArgs)
	{
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name != name || method.GetCustomAttribute<PunRPC>() == null)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				bool withInfo = parameters.Length == args.Length + 1 && parameters[parameters.Length - 1].ParameterType == typeof(PhotonMessageInfo);
				if (parameters.Length != args.Length && !withInfo)
					continue;
				bool match = true;
				for (int i = 0; i < args.Length && match; i++)
				{
					Type p = parameters[i].ParameterType;
					match = args[i] == null ? !p.IsValueType : p.IsInstanceOfType(args[i]);
				}
				if (!match)
					continue;
				found = method;
				callArgs = withInfo ? args.Concat(new object[] { info }).ToArray() : args;
				return true;
			}
		}
		found = null;
		callArgs = null;
		return false;
	}

	#endregion

	#region Callbacks

	static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();

	/// <summary>
	/// Calls the callback on every active MonoBehaviour of this client: the game's own client has
	/// every object no other client claims (its CallbackTargets and its views' objects).
	/// </summary>
	internal void SendMonoMessage(string methodName, params object[] args)
	{
		using (PhotonNetwork.Use(this))
		{
			foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			{
				if (behaviour == null || !LocalCloud.IsOwnedBy(behaviour.gameObject, this))
					continue;
				MethodInfo method = CallbackMethod(behaviour.GetType(), methodName);
				int count = method == null ? -1 : method.GetParameters().Length;
				if (count != 0 && count != args.Length)
					continue;
				try
				{
					method.Invoke(behaviour, count == 0 ? null : args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}
	}

	static MethodInfo CallbackMethod(Type type, string name)
	{
		string key = type.FullName + ":" + name;
		MethodInfo method;
		if (callbackCache.TryGetValue(key, out method))
			return method;
		for (Type t = type; t != null && method == null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
		callbackCache[key] = method;
		return method;
	}

	#endregion

	public override string ToString()
	{
		return Name + " (" + State + ")";
	}
}
