// Stand-in for the screen that shows the battle's debug overlay (BattleUIDebugScene): the player's
// command queue, which EntityCommandController writes into BattleDebugUIController each frame, is
// printed on the console whenever its commands or their states change ("[debug] commands: Attack
// InProgress, Move None"); the buffer times, which change every frame, are left out. The other
// players' decks (PlayerManager.NetworkDecks), as their characters show on the screen, are printed
// likewise: the deck's input (Network, or AI once its player left) and its active character's
// commands ("[debug] Player's deck: Network, commands: Attack InProgress").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public class CommandQueueConsole : MonoBehaviour
	{
		string shown = "";
		readonly Dictionary<PlayerDeck, string> otherDecks = new Dictionary<PlayerDeck, string>();

		void LateUpdate()
		{
			ShowOtherDecks();
			string commandString = GetComponent<BattleDebugUIController>().CommandString ?? "";
			// Each line is "index, action, result, buffer time", separated by tabs.
			string queue = string.Join(", ", commandString.Split('\n', StringSplitOptions.RemoveEmptyEntries)
				.Select(line => string.Join(" ", line.Split('\t', StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(2))));
			if (queue == shown)
				return;
			shown = queue;
			Console.WriteLine("[debug] commands: " + (queue.Length == 0 ? "none" : queue));
		}

		void ShowOtherDecks()
		{
			if (!PlayerManager.HasInstance())
				return;
			foreach (PlayerDeck deck in PlayerManager.GetInstance.NetworkDecks.Concat(otherDecks.Keys).Distinct().ToList())
			{
				// A character between inputs (its deck turning AI, or leaving the battle) shows nothing.
				AEntityInput input = deck == null || deck.ActivePlayer == null || deck.ActivePlayer.Input == null ? null : deck.ActivePlayer.Input.Input;
				if (input == null || input.CommandController == null)
					continue;
				string commands = string.Join(", ", input.CommandController.Commands.Select(c => c.playerAction + " " + c.CurrentResult));
				string state = deck.InputType + ", commands: " + (commands.Length == 0 ? "none" : commands);
				string before;
				if (otherDecks.TryGetValue(deck, out before) && before == state)
					continue;
				otherDecks[deck] = state;
				Console.WriteLine("[debug] " + deck.PlayerInfoModel.nickname + "'s deck: " + state);
			}
		}
	}
}
