using UnityEngine;

/// <summary>
/// The device's ID, sent when the account is made and used as the key of the encrypted files.
/// </summary>
public static class DeviceIDManager
{
	public static string GetDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
