// Stand-in for Photon PUN: the connection state of this one local client. Photon's cloud is not
// rebuilt; this process is the only client, and Disconnect ends the connection at once.
public static class PhotonNetwork
{
	public static bool connected { get; private set; }

	public static void Disconnect()
	{
		connected = false;
	}
}
