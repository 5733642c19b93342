/*
 * Spawns and tracks the decks of remote players in an online battle. On the owning client,
 * BroadcastDeck allocates Photon view IDs for the local deck and its first two characters, assigns
 * them, and sends a buffered RPC. Each other client handles that RPC in SpawnPlayerDeckOnNetwork.
 * It either reactivates an existing deck for that player or starts a coroutine that loads the deck
 * through PlayerLoader, binds the view IDs, and registers it with PlayerManager as network-driven.
 * When a player disconnects, their deck moves to the local list and is handed to AI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkPlayerLoader : SimpleSingleton<NetworkPlayerLoader>
{
	private void OnEnable()
	{
		// OnDisable checks HasInstance before unsubscribing, so teardown does not go through
		// GetInstance when no NetworkManager exists.
		NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction += UnspawnNetworkPlayer;
	}

	private void OnDisable()
	{
		if (NetworkManager.HasInstance())
		{
			NetworkManager.GetInstance.OnPhotonPlayerDisconnectedAction -= UnspawnNetworkPlayer;
		}
	}

	private IEnumerator SpawnNetworkPlayer(PhotonPlayer player, int deckViewID, int[] playerViewIDs)
	{
		var playerGetModel = player.GetPlayerInfoModel();
		// The model is marked online before the battle deck is built from it, and that deck is
		// recorded in the quest's OnlineDecks.
		playerGetModel.IsOnline = true;

		var userDeck = new Models.CurrentBattleDeck(playerGetModel);
		WebModelData.GetInstance.CurrentQuestModel.OnlineDecks.Add(userDeck);

		// The spawn point is the player's position in the room's player list sorted by ID, so
		// every client places this deck at the same point.
		var spawnIndex = SimpleSingleton<PlayerLoader>.GetInstance.GetSpawnPointIndex(player);
		var networkDeckOp = SimpleSingleton<PlayerLoader>.GetInstance.SpawnDeck(userDeck, spawnIndex);
		// Yielding the load operation waits until every character load is done; GetResult then
		// returns the deck with its characters added.
		yield return networkDeckOp;

		var networkDeck = networkDeckOp.GetResult();
		// SetOwner has to come after the load because it gives playerViewIDs[i] to Players[i], and
		// Players is filled only when the operation finishes.
		networkDeck.SetOwner(player, deckViewID, playerViewIDs);
		networkDeck.name += string.Format("_{0}", player.GetNickName());

		networkDeck.SetAsInputType(EntityContainer_Input.InputTypes.Network);
		SimpleSingleton<PlayerManager>.GetInstance.AddNetworkPlayerDeck(networkDeck);
	}

	private class PairModelIDViewID
	{
		/// <summary>
		/// -1 marks a slot with no character; IsValid accepts 0 and above.
		/// </summary>
		public int ViewID = -1;

		public PairModelIDViewID()
		{
		}

		public PairModelIDViewID(int viewID) : this()
		{
			this.ViewID = viewID;
		}

		public bool IsValid()
		{
			return this.ViewID >= 0;
		}
	}
	public static PlayerDeck GetNetworkPlayerDeck(PhotonPlayer player)
	{
		// Returns null when no network deck matches; decks are matched by their PhotonPlayer.
		var deck = SimpleSingleton<PlayerManager>.GetInstance.NetworkDecks.Find(x => x.PhotonPlayer == player);
		return deck;
	}

	private void SpawnNetworkPlayerDeck(PhotonPlayer player, int deckViewID, PairModelIDViewID player1Data, PairModelIDViewID player2Data)
	{
		var networkDeck = GetNetworkPlayerDeck(player);
		// If this player already has a deck it is only set active again, so a repeated RPC does
		// not spawn a second deck.
		if (!networkDeck)
		{
			var ownerIDs = new List<int>();
			if (player1Data.IsValid())
			{
				ownerIDs.Add(player1Data.ViewID);
			}
			if (player2Data.IsValid())
			{
				ownerIDs.Add(player2Data.ViewID);
			}

			// Invalid IDs are dropped rather than kept as -1, so the array holds only the valid
			// IDs in slot order. If neither is valid, nothing is spawned.
			if(ownerIDs.Count > 0)
			{
				StartCoroutine(SpawnNetworkPlayer(player, deckViewID, ownerIDs.ToArray()));
			}
		}
		else
		{
			networkDeck.gameObject.SetActive(true);
		}
	}

	private void UnspawnNetworkPlayer(PhotonPlayer player)
	{
		var networkDeck = GetNetworkPlayerDeck(player);
		// The disconnected player's deck stays in the battle: it moves to the local list, is
		// marked offline and is driven by AI.
		if (networkDeck != null)
		{
			SimpleSingleton<PlayerManager>.GetInstance.RemoveNetworkPlayerDeck(networkDeck);
			SimpleSingleton<PlayerManager>.GetInstance.AddLocalPlayerDeck(networkDeck);

			networkDeck.PlayerInfoModel.IsOnline = false;
			networkDeck.SetAsInputType(EntityContainer_Input.InputTypes.AI);
		}
	}

	public void BroadcastDeck(PlayerDeck deck)
	{
		// When offline, the deck gets no view IDs and nothing is sent.
		if (!NetworkManager.IsConnected)
		{
			return;
		}

		// One view ID goes to the deck and one to each of the first two characters. A deck with 0
		// or 1 characters leaves the remaining IDs at -1, which SetOwner skips.
		var deckViewID = PhotonNetwork.AllocateViewID();

		var player1Data = new PairModelIDViewID();
		var player2Data = new PairModelIDViewID();
		int[] playerViewIDs = new int[2];

		if (deck.Players.Count > 0)
		{
			player1Data.ViewID = PhotonNetwork.AllocateViewID();
		}

		if (deck.Players.Count > 1)
		{
			player2Data.ViewID = PhotonNetwork.AllocateViewID();
		}

		playerViewIDs[0] = player1Data.ViewID;
		playerViewIDs[1] = player2Data.ViewID;


		deck.SetOwner(PhotonNetwork.player, deckViewID, playerViewIDs);
		var pContainer = GetComponent<PhotonView>();
		// OthersBuffered keeps the RPC in the room, so players who join later also spawn this
		// deck. The sender's own PhotonPlayer is passed so receivers know the owner.
		pContainer.RPC("SpawnPlayerDeckOnNetwork", PhotonTargets.OthersBuffered, PhotonNetwork.player, deckViewID, player1Data.ViewID, player2Data.ViewID);
	}

	[PunRPC]
	void SpawnPlayerDeckOnNetwork(PhotonPlayer player, int deckViewID, int player1ViewID, int player2ViewID)
	{
		// The owner already holds this deck, so it ignores its own buffered call.
		if (player.isLocal)
		{
			return;
		}

		var player1Data = new PairModelIDViewID(player1ViewID);
		var player2Data = new PairModelIDViewID(player2ViewID);
		SpawnNetworkPlayerDeck(player, deckViewID, player1Data, player2Data);
	}
}
