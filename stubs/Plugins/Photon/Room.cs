// Stand-in for Photon PUN (classic): a room as one client sees it. Changes made here go to the
// cloud and reach the room's other clients as messages.
using ExitGames.Client.Photon;

public class RoomInfo
{
	/// <summary>The room's name, which is also the code other players join it by.</summary>
	public string name { get; internal set; }

	public Hashtable customProperties { get; internal set; }

	protected byte maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;

	internal RoomInfo(string roomName)
	{
		name = roomName;
		customProperties = new Hashtable();
	}

	public override string ToString()
	{
		return string.Format("Room: '{0}' {1},{2} {3}", name, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField);
	}
}

public class Room : RoomInfo
{
	readonly NetworkingPeer peer;

	internal Room(NetworkingPeer peer, string roomName) : base(roomName)
	{
		this.peer = peer;
	}

	public int playerCount
	{
		get { return peer.Players.Count; }
	}

	/// <summary>0 means no limit.</summary>
	public int maxPlayers
	{
		get { return maxPlayersField; }
		set
		{
			maxPlayersField = (byte)value;
			peer.SendRoomFlags(null, null, maxPlayersField);
		}
	}

	/// <summary>A closed room refuses every join.</summary>
	public bool open
	{
		get { return openField; }
		set
		{
			openField = value;
			peer.SendRoomFlags(value, null, null);
		}
	}

	/// <summary>Only a visible room can be found by a random join.</summary>
	public bool visible
	{
		get { return visibleField; }
		set
		{
			visibleField = value;
			peer.SendRoomFlags(null, value, null);
		}
	}

	internal void SetFlags(bool? isOpen, bool? isVisible, byte? max)
	{
		if (isOpen.HasValue)
			openField = isOpen.Value;
		if (isVisible.HasValue)
			visibleField = isVisible.Value;
		if (max.HasValue)
			maxPlayersField = max.Value;
	}

	/// <summary>
	/// Merges the given properties (a null value removes a key), here at once and on the other
	/// clients when their messages are dispatched.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null)
			return;
		Hashtable changes = propertiesToSet.Copy();
		customProperties.Merge(changes);
		peer.SendRoomProperties(changes);
	}
}
