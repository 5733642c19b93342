using System.Collections;
using UnityEngine;

/// <summary>
/// The game's link to Photon.
/// </summary>
public class NetworkManager : MonoSingleton<NetworkManager>
{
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
}
