// Stand-in for the screen that shows the battle's debug overlay (BattleUIDebugScene): the player's
// command queue, which EntityCommandController writes into BattleDebugUIController each frame, is
// printed on the console whenever its commands or their states change ("[debug] commands: Attack
// InProgress, Move None"); the buffer times, which change every frame, are left out.
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
	public class CommandQueueConsole : MonoBehaviour
	{
		string shown = "";

		void LateUpdate()
		{
			string commandString = GetComponent<BattleDebugUIController>().CommandString ?? "";
			// Each line is "index, action, result, buffer time", separated by tabs.
			string queue = string.Join(", ", commandString.Split('\n', StringSplitOptions.RemoveEmptyEntries)
				.Select(line => string.Join(" ", line.Split('\t', StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(2))));
			if (queue == shown)
				return;
			shown = queue;
			Console.WriteLine("[debug] commands: " + (queue.Length == 0 ? "none" : queue));
		}
	}
}
