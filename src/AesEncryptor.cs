using UnityEngine;

/// <summary>
/// Decrypts the encrypted asset bundles. The bundles' key is not part of this copy of the game,
/// so decryption always fails: Decrypt answers null, as it does for data it cannot read.
/// </summary>
public static class AesEncryptor
{
	public static byte[] Decrypt(byte[] data)
	{
		Debug.LogError("AesEncryptor: no key to decrypt " + (data == null ? 0 : data.Length) + " bytes");
		return null;
	}
}
