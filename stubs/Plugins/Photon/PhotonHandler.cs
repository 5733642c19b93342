// Stand-in for Photon PUN: the component that runs the client's network loop (kept across resets).
public class PhotonHandler : UnityEngine.MonoBehaviour
{
}
