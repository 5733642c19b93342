using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from the Resources text "Localization" (one "KEY=text" a line).
/// A key without a text answers itself.
/// </summary>
public static class Localization
{
	static Dictionary<string, string> texts;

	public static string Get(string key)
	{
		if (texts == null)
			Load();

		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}

	static void Load()
	{
		texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null)
			return;

		foreach (string line in asset.text.Split('\n'))
		{
			int separator = line.IndexOf('=');
			if (separator > 0)
				texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}
}
