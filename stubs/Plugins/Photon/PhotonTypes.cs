// Stand-in for Photon PUN (classic): the small types of its API: targets, states, the RPC attribute,
// room options, lobby, the serialisation stream and message info.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>Who receives an RPC.</summary>
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer,
}

/// <summary>The client's detailed state.</summary>
public enum ClientState
{
	Uninitialized,
	PeerCreated,
	ConnectingToMasterserver,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	Disconnecting,
	Disconnected,
}

/// <summary>The client's connection state.</summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication,
}

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full,
}

/// <summary>Marks a method that RPCs may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>The lobby a room is listed in.</summary>
public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();

	public string Name = string.Empty;

	public TypedLobby() {}

	public TypedLobby(string name)
	{
		Name = name ?? string.Empty;
	}
}

/// <summary>The settings of a room to create.</summary>
public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsOpen = true;
	public bool IsVisible = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

/// <summary>Sender, view and time of a received RPC or serialisation.</summary>
public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;
	public readonly double timestamp;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		this.sender = player;
		this.timestamp = timestamp;
		this.photonView = view;
	}

	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
	}
}

/// <summary>
/// The values one view's observed components write for the other clients, read back in the same
/// order on their copies.
/// </summary>
public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }

	public bool isReading { get { return !write; } }

	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write)
		{
			UnityEngine.Debug.LogError("Error: you cannot write/send to a stream that is in \"reading\" mode!");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write)
		{
			UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		object obj = data[readIndex];
		readIndex++;
		return obj;
	}

	public object PeekNext()
	{
		return write ? null : data[readIndex];
	}

	public object[] ToArray()
	{
		return data.ToArray();
	}
}
