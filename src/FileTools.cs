using System.IO;
using UnityEngine;

/// <summary>
/// Paths of the files the game keeps on the device.
/// </summary>
public static class FileTools
{
	/// <summary>
	/// The file's path in the persistent data folder.
	/// </summary>
	public static string GetFullPath(string filename)
	{
		if (string.IsNullOrEmpty(filename))
			return string.Empty;

		return Path.Combine(Application.persistentDataPath, filename);
	}
}
