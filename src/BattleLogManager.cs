using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's message log (players joining and leaving, phase changes); Dev lines go only to the
/// debug console.
/// </summary>
public class BattleLogManager : SimpleSingleton<BattleLogManager>
{
	public enum BattleLogTypes
	{
		Default,
		Online,
		Dev,
	}

	public int MaxLogCount = 50;

	public List<string> Logs = new List<string>();

	public void AddLog(string message, BattleLogTypes logType)
	{
		if (logType == BattleLogTypes.Dev)
		{
			Debug.Log("[Battle] " + message);
			return;
		}

		Logs.Add(message);
		if (Logs.Count > MaxLogCount)
		{
			Logs.RemoveAt(0);
		}
	}
}
