/*
 * Saves and loads objects as files with BinaryFormatter, either plain or AES-encrypted, resolving
 * names through FileTools.GetFullPath. An encrypted file starts with a random 16-byte IV followed
 * by the ciphertext. The key is derived on each call from DeviceIDManager.GetDeviceID and a fixed
 * salt, so a file decrypts only where that ID matches the one used when it was written. Exceptions
 * are caught, and loads then return null; only LoadEncrypted does this without logging.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

public static class Serializer
{
    #region METHODS
    public static T Load<T>(string filename) where T : class
    {
		StopWatchHelper.Start();

		T obj = null;
		string filePath = FileTools.GetFullPath(filename);

		if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
		{
			try
			{
				using (Stream stream = File.OpenRead(filePath))
				{
					BinaryFormatter bformatter = new BinaryFormatter();
					// The as cast yields null when the stored object is not a T, just as a missing
					// file or a caught exception does.
					obj = bformatter.Deserialize(stream) as T;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Serializer.Load exception at " + filename + " : " + e.Message);
			}
		}
		return obj;
    }

    public static void Save<T>(string filename, T data) where T : class
    {
        string filePath = FileTools.GetFullPath(filename);
        if (!string.IsNullOrEmpty(filePath))
        {
            try
            {
                using (Stream stream = File.Create(filePath))
                {
                    BinaryFormatter bformatter = new BinaryFormatter();
                    bformatter.Serialize(stream, data);
                }
            }
            catch (Exception e)
			{
                Debug.LogError("Serializer.Save exception at " + filename + " : " + e.Message);
            }
        }
    }

	public static T LoadEncrypted<T>(string filename) where T : class
	{
		StopWatchHelper.Start();
		
		T obj = null;
		string filePath = FileTools.GetFullPath(filename);
		
		if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
		{
			try
			{
				using (Stream stream = File.OpenRead(filePath))
				{
					byte[] IV = new byte[IVSize];
					// Reads the IV that SaveEncrypted wrote first; the rest of the stream is
					// decrypted as it is deserialized.
					stream.Read(IV, 0, IV.Length);

					ICryptoTransform decryptor = GetDecryptor(IV);

					using (Stream stream2 = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
					{
						BinaryFormatter bformatter = new BinaryFormatter();
						obj = bformatter.Deserialize(stream2) as T;

						stream2.Close();
						stream2.Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return obj;
	}

	public static void SaveEncrypted<T>(string filename, T data) where T : class
	{
		string filePath = FileTools.GetFullPath(filename);
		if (!string.IsNullOrEmpty(filePath))
		{
			try
			{
				using (Stream stream = File.Create(filePath))
				{
					byte[] IV;
					// A fresh IV on each save makes the ciphertext differ between saves of
					// identical data.
					ICryptoTransform encryptor = GetEncryptor(out IV);

					stream.Write(IV, 0, IV.Length);
					using (Stream stream2 = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
					{
						BinaryFormatter bformatter = new BinaryFormatter();
						bformatter.Serialize(stream2, data);

						stream2.Close();
						stream2.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Serializer.SaveEncrypted exception at " + filename + " : " + e.Message);
			}
		}
	}

	public static void Clear(string filename)
	{
		string filePath = FileTools.GetFullPath(filename);
		if (!string.IsNullOrEmpty(filePath))
		{
			// File.Delete does nothing when the file is absent, but other IO errors are not caught
			// here.
			File.Delete(filePath);
		}
	}

	const int IVSize = 16;
	/// <summary>
	/// This is in bits, so the key is 16 bytes, and IVSize matches AES's 16-byte block.
	/// </summary>
	const int keySize = 128;
	const string SaltString = "SERIALIZER_SALT_PLACEHOLDER";

	static AesManaged GetAESObject()
	{
		AesManaged Algo = new AesManaged();
		Algo.KeySize = keySize;
		
		byte[] salt = System.Text.Encoding.ASCII.GetBytes(SaltString);
		// Without an iteration count, this uses the class default of 1000 rounds. Both the
		// encryptor and the decryptor come through here, so they get the same key.
		Rfc2898DeriveBytes pbkdf = new Rfc2898DeriveBytes(DeviceIDManager.GetDeviceID(), salt);
		
		byte[] key = pbkdf.GetBytes(Algo.KeySize / 8);
		
		// The swap of the first two derived bytes is part of the key, so any other reader of these
		// files must do the same swap.
		byte tmp = key[0];
		key[0] = key[1];
		key[1] = tmp;
		
		Algo.Key = key;
		Algo.Padding = PaddingMode.PKCS7;
		
		return Algo;
	}
	
	static ICryptoTransform GetEncryptor(out byte[] IV)
	{
		AesManaged Algo = GetAESObject();
		Algo.GenerateIV();
		IV = Algo.IV;
		
		ICryptoTransform encryptor = Algo.CreateEncryptor();
		
		return encryptor;
	}
	
	static ICryptoTransform GetDecryptor(byte[] IV)
	{
		AesManaged Algo = GetAESObject();
		Algo.IV = IV;
		
		ICryptoTransform decryptor = Algo.CreateDecryptor();
		
		return decryptor;
	}
    #endregion // METHODS
}
