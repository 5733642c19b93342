using System;
using UnityEngine;

/// <summary>
/// The player's character panel. Tapped, it switches the player's deck to its next character, or,
/// while the active character uses a skill, chains into the next one's skill (PlayerDeck refuses a
/// switch while a command runs, and a chain change outside a skill). ColorInfos is how a status
/// tints it.
/// </summary>
public class PlayerUIController : MonoBehaviour
{
	[Serializable]
	public class ColorInfos
	{
		public Color Color = Color.white;
		public float Duration;
	}

	public void OnTap_Switch()
	{
		PlayerDeck deck = SimpleSingleton<PlayerManager>.GetInstance.MyDeck;
		if (deck != null && deck.ActivePlayer != null && deck.ActivePlayer.Input.Input != null && !deck.SwitchToNextPlayer())
		{
			deck.DoChainChange();
		}
	}
}
