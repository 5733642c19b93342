// Stand-in for Photon's cloud: the rooms, kept inside this process when no game server is set (with
// one, the server keeps them: see CloudLink), and which client of the process gets which callbacks.
// It answers each local client's operations (create, join by name, random join, leave, properties,
// RPCs, serialised views) at once and puts what the clients receive into their queues, in the order
// Photon's server would send it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class LocalCloud
{
	internal sealed class CloudMember
	{
		public int ID;
		public NetworkingPeer Peer;
		public string Name;
		public Hashtable Properties;
	}

	internal sealed class CloudRpc
	{
		public int SenderID;
		public int ViewID;
		public string Method;
		public object[] Args;
	}

	internal sealed class CloudRoom
	{
		public string Name;
		public byte MaxPlayers;
		public bool IsOpen = true;
		public bool IsVisible = true;
		public Hashtable Properties = new Hashtable();
		public readonly List<CloudMember> Members = new List<CloudMember>();
		public readonly List<CloudRpc> Buffer = new List<CloudRpc>();
		public int MasterID = -1;
		public int NextActorID = 1;
		public int NextSceneViewID = 100;

		public CloudMember Find(NetworkingPeer peer)
		{
			return Members.FirstOrDefault(m => m.Peer == peer);
		}

		public bool IsFull
		{
			get { return MaxPlayers > 0 && Members.Count >= MaxPlayers; }
		}
	}

	internal sealed class MemberSnapshot
	{
		public int ID;
		public string Name;
		public Hashtable Properties;
	}

	internal sealed class RoomSnapshot
	{
		public string Name;
		public byte MaxPlayers;
		public bool IsOpen;
		public bool IsVisible;
		public Hashtable Properties;
		public List<MemberSnapshot> Members;
		public int MasterID;
		public int LocalID;
		public List<CloudRpc> Buffered;
	}

	/// <summary>A player carried in an RPC: the receiver gets its own object for the ID.</summary>
	internal sealed class PlayerRef
	{
		public int ID;
	}

	// Photon's error codes for the failed joins.
	const short GameIdAlreadyExists = 32766;
	const short GameFull = 32765;
	const short GameClosed = 32764;
	const short NoRandomMatchFound = 32760;
	const short GameDoesNotExist = 32758;

	static readonly Dictionary<string, CloudRoom> rooms = new Dictionary<string, CloudRoom>();
	static readonly List<NetworkingPeer> peers = new List<NetworkingPeer>();

	/// <summary>The game's own client: the first one made after a reset.</summary>
	internal static NetworkingPeer DefaultPeer { get; private set; }

	internal static void AddPeer(NetworkingPeer peer)
	{
		if (DefaultPeer == null)
			DefaultPeer = peer;
		peers.Add(peer);
	}

	/// <summary>Forgets every room and client (the engine was reset).</summary>
	internal static void Reset()
	{
		foreach (NetworkingPeer peer in peers)
			peer.CloseLink();
		rooms.Clear();
		peers.Clear();
		DefaultPeer = null;
	}

	/// <summary>One frame of the network: each client dispatches its messages, then sends its views.</summary>
	internal static void Tick()
	{
		foreach (NetworkingPeer peer in peers.ToList())
			peer.Dispatch();
		foreach (NetworkingPeer peer in peers.ToList())
			peer.SerializeViews();
	}

	/// <summary>
	/// Whether the client gets the object's callbacks: another client claims the object or an
	/// ancestor through its CallbackTargets; everything else is the game's own client's.
	/// </summary>
	internal static bool IsOwnedBy(GameObject go, NetworkingPeer peer)
	{
		foreach (NetworkingPeer other in peers)
		{
			if (other == DefaultPeer || other.CallbackTargets.Count == 0)
				continue;
			for (Transform t = go.transform; t != null; t = t.parent)
				if (other.CallbackTargets.Contains(t.gameObject))
					return other == peer;
		}
		return peer == DefaultPeer;
	}

	#region Rooms

	internal static void CreateRoom(NetworkingPeer peer, string name, RoomOptions options)
	{
		if (string.IsNullOrEmpty(name))
			name = Guid.NewGuid().ToString();
		if (rooms.ContainsKey(name))
		{
			peer.Enqueue(() => peer.OnEnterFailed("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist."));
			return;
		}
		var room = new CloudRoom
		{
			Name = name,
			MaxPlayers = options.MaxPlayers,
			IsOpen = options.IsOpen,
			IsVisible = options.IsVisible,
		};
		room.Properties.Merge(options.CustomRoomProperties);
		rooms[name] = room;
		Enter(peer, room, true);
	}

	internal static void JoinRoom(NetworkingPeer peer, string name)
	{
		CloudRoom room;
		if (name == null || !rooms.TryGetValue(name, out room))
			peer.Enqueue(() => peer.OnEnterFailed("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist"));
		else if (!room.IsOpen)
			peer.Enqueue(() => peer.OnEnterFailed("OnPhotonJoinRoomFailed", GameClosed, "Game closed"));
		else if (room.IsFull)
			peer.Enqueue(() => peer.OnEnterFailed("OnPhotonJoinRoomFailed", GameFull, "Game full"));
		else
			Enter(peer, room, false);
	}

	internal static void JoinRandomRoom(NetworkingPeer peer, Hashtable expected, byte maxPlayers)
	{
		CloudRoom room = rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
			&& (maxPlayers == 0 || r.MaxPlayers == maxPlayers)
			&& (expected == null || expected.All(e => Equals(r.Properties[e.Key], e.Value))));
		if (room == null)
			peer.Enqueue(() => peer.OnEnterFailed("OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found"));
		else
			Enter(peer, room, false);
	}

	static void Enter(NetworkingPeer peer, CloudRoom room, bool created)
	{
		var member = new CloudMember
		{
			ID = room.NextActorID++,
			Peer = peer,
			Name = peer.LocalPlayer.name,
			Properties = peer.LocalPlayer.customProperties.Copy(),
		};
		if (room.Members.Count == 0)
			room.MasterID = member.ID;
		room.Members.Add(member);
		var snapshot = new RoomSnapshot
		{
			Name = room.Name,
			MaxPlayers = room.MaxPlayers,
			IsOpen = room.IsOpen,
			IsVisible = room.IsVisible,
			Properties = room.Properties.Copy(),
			Members = room.Members.Select(m => new MemberSnapshot { ID = m.ID, Name = m.Name, Properties = m.Properties.Copy() }).ToList(),
			MasterID = room.MasterID,
			LocalID = member.ID,
			Buffered = room.Buffer.ToList(),
		};
		peer.ServerRoom = room;
		peer.Enqueue(() => peer.OnJoined(room, snapshot, created));
		foreach (CloudMember other in Others(room, peer))
		{
			Hashtable properties = member.Properties.Copy();
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnPlayerJoined(member.ID, member.Name, properties));
		}
	}

	/// <summary>
	/// Takes the client's player out of its room: its buffered RPCs go, the player with the lowest
	/// ID becomes master if it was the master, and an empty room closes.
	/// </summary>
	internal static void Leave(NetworkingPeer peer)
	{
		CloudRoom room = peer.ServerRoom;
		CloudMember member = room == null ? null : room.Find(peer);
		if (member == null)
			return;
		room.Members.Remove(member);
		room.Buffer.RemoveAll(rpc => rpc.SenderID == member.ID);
		if (room.Members.Count == 0)
		{
			rooms.Remove(room.Name);
			return;
		}
		if (room.MasterID == member.ID)
			room.MasterID = room.Members.Min(m => m.ID);
		int masterID = room.MasterID;
		foreach (CloudMember other in room.Members)
		{
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnPlayerLeft(member.ID, masterID));
		}
	}

	internal static void Kick(NetworkingPeer master, int playerID)
	{
		CloudRoom room = master.ServerRoom;
		CloudMember member = room == null ? null : room.Members.FirstOrDefault(m => m.ID == playerID);
		if (member == null)
			return;
		NetworkingPeer kicked = member.Peer;
		Leave(kicked);
		kicked.Enqueue(() => kicked.OnKicked());
	}

	static IEnumerable<CloudMember> Others(CloudRoom room, NetworkingPeer peer)
	{
		return room.Members.Where(m => m.Peer != peer).ToList();
	}

	#endregion

	#region Properties

	internal static void SetPlayerName(NetworkingPeer peer, int playerID, string name)
	{
		CloudMember member = peer.ServerRoom.Members.FirstOrDefault(m => m.ID == playerID);
		if (member == null)
			return;
		member.Name = name;
		foreach (CloudMember other in Others(peer.ServerRoom, peer))
		{
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnPlayerName(playerID, name));
		}
	}

	internal static void SetPlayerProperties(NetworkingPeer peer, int playerID, Hashtable changes)
	{
		CloudMember member = peer.ServerRoom.Members.FirstOrDefault(m => m.ID == playerID);
		if (member == null)
			return;
		member.Properties.Merge(changes);
		foreach (CloudMember other in Others(peer.ServerRoom, peer))
		{
			Hashtable copy = changes.Copy();
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnPlayerProperties(playerID, copy));
		}
	}

	internal static void SetRoomProperties(NetworkingPeer peer, Hashtable changes)
	{
		peer.ServerRoom.Properties.Merge(changes);
		foreach (CloudMember other in Others(peer.ServerRoom, peer))
		{
			Hashtable copy = changes.Copy();
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnRoomProperties(copy));
		}
	}

	internal static void SetRoomFlags(NetworkingPeer peer, bool? isOpen, bool? isVisible, byte? maxPlayers)
	{
		CloudRoom room = peer.ServerRoom;
		if (isOpen.HasValue)
			room.IsOpen = isOpen.Value;
		if (isVisible.HasValue)
			room.IsVisible = isVisible.Value;
		if (maxPlayers.HasValue)
			room.MaxPlayers = maxPlayers.Value;
		foreach (CloudMember other in Others(room, peer))
		{
			NetworkingPeer otherPeer = other.Peer;
			otherPeer.Enqueue(() => otherPeer.OnRoomFlags(isOpen, isVisible, maxPlayers));
		}
	}

	#endregion

	#region RPCs and serialisation

	/// <summary>
	/// Sends an RPC to one player (targetID), or to the others (and back to the sender when
	/// viaServer); a buffered one is also kept for players who join later.
	/// </summary>
	internal static void Rpc(NetworkingPeer sender, int viewID, string method, object[] args, int targetID, bool viaServer, bool buffered)
	{
		CloudRoom room = sender.ServerRoom;
		CloudMember from = room.Find(sender);
		if (from == null)
			return;
		var rpc = new CloudRpc { SenderID = from.ID, ViewID = viewID, Method = method, Args = Pack(args) };
		if (buffered)
			room.Buffer.Add(rpc);
		foreach (CloudMember member in room.Members.ToList())
		{
			if (targetID > 0 ? member.ID != targetID : (member == from && !viaServer))
				continue;
			NetworkingPeer peer = member.Peer;
			peer.Enqueue(() => peer.ExecuteRpc(rpc.ViewID, rpc.Method, Unpack(peer, rpc.Args), rpc.SenderID));
		}
	}

	internal static void Serialize(NetworkingPeer sender, int viewID, object[] data)
	{
		CloudRoom room = sender.ServerRoom;
		CloudMember from = room == null ? null : room.Find(sender);
		if (from == null)
			return;
		object[] packed = Pack(data);
		foreach (CloudMember other in Others(room, sender))
		{
			NetworkingPeer peer = other.Peer;
			peer.Enqueue(() => peer.ReceiveSerialize(viewID, Unpack(peer, packed), from.ID));
		}
	}

	/// <summary>What travels: players as their IDs, tables and arrays as copies.</summary>
	internal static object[] Pack(object[] args)
	{
		return args.Select(PackOne).ToArray();
	}

	static object PackOne(object value)
	{
		var player = value as PhotonPlayer;
		if (player != null)
			return new PlayerRef { ID = player.ID };
		var table = value as Hashtable;
		if (table != null)
			return table.Copy();
		var array = value as Array;
		if (array != null)
			return array.Clone();
		return value;
	}

	internal static object[] Unpack(NetworkingPeer receiver, object[] args)
	{
		return args.Select(a => UnpackOne(receiver, a)).ToArray();
	}

	static object UnpackOne(NetworkingPeer receiver, object value)
	{
		var player = value as PlayerRef;
		if (player != null)
			return receiver.GetPlayer(player.ID) ?? new PhotonPlayer(receiver, false, player.ID, string.Empty);
		var table = value as Hashtable;
		if (table != null)
			return table.Copy();
		var array = value as Array;
		if (array != null)
			return array.Clone();
		return value;
	}

	#endregion
}
