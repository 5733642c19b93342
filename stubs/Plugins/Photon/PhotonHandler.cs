// Stand-in for Photon PUN: the component that runs the clients' network loop (kept across resets):
// each frame every local client dispatches its received messages and sends its views.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Tick();
	}
}
