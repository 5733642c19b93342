using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Decrypts the encrypted asset bundles: the bytes of the single TextAsset that each ".u3dcrypt"
/// bundle holds are the real bundle, encrypted.
/// Format: AES-128-CBC, PKCS7 padding, the 16-byte IV first, then the cipher text.
/// The game's own bundle key is not part of this copy: BundleKey is this project's key, and the
/// game server stand-in (stubs/GameServer/Bundles.cs) encrypts with the same one.
/// </summary>
public static class AesEncryptor
{
	const int IVSize = 16;
	const int keySize = 128;
	const string BundleKey = "StandInBundleKey";

	static Aes GetAESObject()
	{
		Aes Algo = Aes.Create();
		Algo.KeySize = keySize;
		Algo.Mode = CipherMode.CBC;
		Algo.Padding = PaddingMode.PKCS7;
		Algo.Key = System.Text.Encoding.ASCII.GetBytes(BundleKey);

		return Algo;
	}

	/// <summary>
	/// The decrypted data; null when the data is missing, too short or not encrypted with the key.
	/// </summary>
	public static byte[] Decrypt(byte[] data)
	{
		if (data == null || data.Length <= IVSize)
		{
			Debug.LogError("AesEncryptor: no data to decrypt (" + (data == null ? 0 : data.Length) + " bytes)");
			return null;
		}

		try
		{
			using (Aes Algo = GetAESObject())
			{
				byte[] IV = new byte[IVSize];
				Array.Copy(data, IV, IVSize);
				Algo.IV = IV;

				using (ICryptoTransform decryptor = Algo.CreateDecryptor())
				{
					return decryptor.TransformFinalBlock(data, IVSize, data.Length - IVSize);
				}
			}
		}
		catch (CryptographicException e)
		{
			Debug.LogError("AesEncryptor: cannot decrypt " + data.Length + " bytes : " + e.Message);
			return null;
		}
	}
}
