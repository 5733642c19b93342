// Stand-in for Photon PUN (classic): a player in a room, as one client sees it. Each local client
// holds its own PhotonPlayer objects; RPCs carry a player by its ID and give the receiver its own.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly NetworkingPeer peer;
	string nickName = string.Empty;

	/// <summary>The actor number in the room; -1 while not in a room.</summary>
	public int ID { get; internal set; }

	public readonly bool isLocal;

	public Hashtable customProperties { get; internal set; }

	internal PhotonPlayer(NetworkingPeer peer, bool isLocal, int id, string name)
	{
		this.peer = peer;
		this.isLocal = isLocal;
		ID = id;
		nickName = name ?? string.Empty;
		customProperties = new Hashtable();
	}

	/// <summary>The nickname; the local player's is sent to the room when it changes.</summary>
	public string name
	{
		get { return nickName; }
		set
		{
			if (!isLocal)
			{
				UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!");
				return;
			}
			nickName = value ?? string.Empty;
			peer.SendLocalName();
		}
	}

	public bool isMasterClient
	{
		get { return peer.InRoom && peer.MasterID == ID; }
	}

	/// <summary>Players leave at once here, so none is kept inactive.</summary>
	public bool isInactive
	{
		get { return false; }
	}

	/// <summary>
	/// Merges the given properties (a null value removes a key), here at once and on the other
	/// clients of the room when their messages are dispatched.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null)
			return;
		Hashtable changes = propertiesToSet.Copy();
		customProperties.Merge(changes);
		if (peer.InRoom)
			peer.SendPlayerProperties(ID, changes);
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'{2}", ID, nickName, isMasterClient ? "(master)" : string.Empty);
	}
}
