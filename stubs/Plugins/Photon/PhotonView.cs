// Stand-in for Photon PUN (classic): the networked view of an object, and the Photon.MonoBehaviour
// base classes. A view belongs to the local client that was current when it woke; RPCs and
// serialised values reach the views with the same viewID on the other clients of the room.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	/// <summary>A MonoBehaviour with quick access to its PhotonView.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView cachedView;

		public PhotonView photonView
		{
			get
			{
				if (cachedView == null)
					cachedView = GetComponent<PhotonView>();
				return cachedView;
			}
		}
	}

	/// <summary>A Photon.MonoBehaviour that receives the network callbacks by their method names.</summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() {}
		public virtual void OnJoinedLobby() {}
		public virtual void OnCreatedRoom() {}
		public virtual void OnJoinedRoom() {}
		public virtual void OnLeftRoom() {}
		public virtual void OnDisconnectedFromPhoton() {}
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) {}
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) {}
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) {}
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {}
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {}
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) {}
		public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) {}
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {}
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	int id;

	/// <summary>The components whose OnPhotonSerializeView is called; empty means those on this object.</summary>
	public List<Component> ObservedComponents = new List<Component>();

	internal NetworkingPeer Peer { get; private set; }

	void Awake()
	{
		Attach();
	}

	void OnDestroy()
	{
		if (Peer != null)
			Peer.Views.Remove(this);
	}

	/// <summary>Registers with the client current now, once.</summary>
	internal void Attach()
	{
		if (Peer == null)
		{
			Peer = PhotonNetwork.networkingPeer;
			Peer.AddView(this);
		}
	}

	/// <summary>Player views are ownerID * 1000 + n; below 1000 is a scene view.</summary>
	public int viewID
	{
		get { return id; }
		set
		{
			Attach();
			id = value;
		}
	}

	public int ownerId
	{
		get { return id / PhotonNetwork.MAX_VIEW_IDS; }
	}

	public bool isSceneView
	{
		get { return ownerId == 0; }
	}

	/// <summary>The owning player as this client knows it; null for a scene view or an absent owner.</summary>
	public PhotonPlayer owner
	{
		get
		{
			Attach();
			return Peer.GetPlayer(ownerId);
		}
	}

	/// <summary>
	/// This client controls the view: it owns it, or it is the master and the view is a scene view
	/// or its owner left.
	/// </summary>
	public bool isMine
	{
		get
		{
			Attach();
			if (ownerId == Peer.LocalPlayer.ID)
				return true;
			return (isSceneView || owner == null) && Peer.IsMasterClient;
		}
	}

	/// <summary>Calls the [PunRPC] method of that name on this view's copies per the targets.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		Attach();
		Peer.SendRpc(this, methodName, target, null, parameters);
	}

	/// <summary>Calls the [PunRPC] method of that name on this view's copy of one player.</summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		Attach();
		Peer.SendRpc(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	/// <summary>The current client's view with this ID, or null.</summary>
	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork.networkingPeer.FindView(viewID);
	}

	public override string ToString()
	{
		return string.Format("View ({0}) {1}{2}", id, gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty);
	}
}

/// <summary>
/// Sends its object's position and rotation with the view that drives it; a copy moves there
/// while UpdateView is set.
/// </summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
	PhotonView view;
	bool hasTarget;
	Vector3 targetPosition;
	Quaternion targetRotation = Quaternion.identity;

	/// <summary>Whether received values are applied to the transform.</summary>
	public bool UpdateView = true;

	/// <summary>How fast a copy moves to the received values, per second (0 places it at once).</summary>
	public float LerpSpeed = 0f;

	/// <summary>The view whose serialisation carries this transform.</summary>
	public void SetPhotonView(PhotonView photonView)
	{
		view = photonView;
	}

	public PhotonView PhotonView
	{
		get { return view != null ? view : GetComponent<PhotonView>(); }
	}

	/// <summary>Forgets the received values, so the transform stays where it is.</summary>
	public void Clear()
	{
		hasTarget = false;
		targetPosition = transform.position;
		targetRotation = transform.rotation;
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			targetPosition = (Vector3)stream.ReceiveNext();
			targetRotation = (Quaternion)stream.ReceiveNext();
			hasTarget = true;
			if (UpdateView && LerpSpeed <= 0f)
			{
				transform.position = targetPosition;
				transform.rotation = targetRotation;
			}
		}
	}

	void Update()
	{
		PhotonView v = PhotonView;
		if (!hasTarget || !UpdateView || LerpSpeed <= 0f || (v != null && v.isMine))
			return;
		float t = Mathf.Clamp01(LerpSpeed * Time.deltaTime);
		transform.position = Vector3.Lerp(transform.position, targetPosition, t);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, t);
	}
}
