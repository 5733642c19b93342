/*
 * Loads the battle's decks at scene start. It holds the world loading lock, waits for the battle
 * map, then spawns the player's deck (or a dummy deck) with player input. When the quest is not
 * online, it also spawns each support deck under AI at spawn points 1 and up. SpawnDeck builds a
 * deck from the prefab under PlayerHolder and adds one character container per non-null character.
 * It returns a load operation that callers yield on before using the deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerLoader : SimpleSingleton<PlayerLoader>
{
	public PlayerDeck PlayerDeckPrefab;
	public EntityContainer PlayerEntityContainerPrefab;
	public Transform PlayerHolder;

	protected override void Awake()
	{
		base.Awake();
		StartCoroutine(LoadPlayers_IE());
	}

	private IEnumerator LoadPlayers_IE()
	{
		WorldManager.GetInstance.AddLoadingLock(this);
		
		while(!BattleMapLoader.HasInstance() 
		      || !BattleMapLoader.GetInstance.IsLoaded)
		{
			yield return null;
		}

		bool isOnlineQuest = WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest;

		yield return StartCoroutine(SpawnDeckTeam(isOnlineQuest));
		WorldManager.GetInstance.ReleaseLoadingLock(this);
	}

	private IEnumerator SpawnDeckTeam(bool isOnlineQuest)
	{
		var mydeck = WebModelData.GetInstance.CurrentQuestModel.CurrentDeck;
		var localDecks = new List<Models.CurrentBattleDeck>();

		// Support decks are copied into a separate list, which is iterated only for offline
		// quests.
		localDecks.AddRange(WebModelData.GetInstance.CurrentQuestModel.SupportDecks);
		
		if (mydeck == null)
		{
			mydeck = Models.CurrentBattleDeck.GenerateDummy();
		}
		StartCoroutine(SpawnMyDeck(mydeck));

		// Online, support decks are skipped; other players' decks arrive through
		// NetworkPlayerLoader. Offline, the player's deck uses index 0, so support deck 0 goes to
		// spawn point 1.
		if (!isOnlineQuest)
		{
			for (int i = 0; i < localDecks.Count; i++)
			{
				StartCoroutine(SpawnLocalDeck(localDecks[i], i + 1));
			}
		}
		yield break;
	}

	public EntityLoadOperation SpawnPlayer(PlayerDeck deck, Models.BattleCharacterModel userCharacter, int spawnPointIndex)
	{
		var playerObject = Object.Instantiate(PlayerEntityContainerPrefab.gameObject) as GameObject;
		playerObject.transform.SetParent(deck.transform);

		var playerContainer = playerObject.GetComponent<EntityContainer>();
		playerContainer.SetFaction(AEntityContainer.Factions.Heroes);
		playerContainer.Loader.SetSpawnPoint(SimpleSingleton<PlayerManager>.GetInstance.GetSpawnPoint(spawnPointIndex), spawnPointIndex);
		playerContainer.Loader.LoadEntity(userCharacter);

		var setupOp = new EntityLoadOperation(playerContainer);
		return setupOp;
	}

	public int GetSpawnPointIndex(PhotonPlayer photonPlayer)
	{
		int spawnPointIndex = 0;
		// Offline or outside a room the index is 0. Otherwise players are sorted by ID, so every
		// client gets the same index for a given player: with IDs {4, 1, 7}, player 4 gets 1. A
		// player missing from the list gets -1.
		if (NetworkManager.IsConnected && PhotonNetwork.inRoom)
		{
			var playerList = new List<PhotonPlayer>();
			playerList.AddRange(PhotonNetwork.playerList);
			playerList.Sort((x, y) => x.ID.CompareTo(y.ID));

			spawnPointIndex = playerList.IndexOf(photonPlayer);
		}
		return spawnPointIndex;
	}

	public PlayerDeckLoadOperation SpawnDeck(Models.CurrentBattleDeck userDeck)
	{
		int spawnPointIndex = this.GetSpawnPointIndex(PhotonNetwork.player);
		return SpawnDeck(userDeck, spawnPointIndex);
	}

	public PlayerDeckLoadOperation SpawnDeck(Models.CurrentBattleDeck userDeck, int spawnPointIndex)
	{
		var deckObject = Object.Instantiate(PlayerDeckPrefab.gameObject,
			PlayerHolder,
			false) as GameObject;
		var deck = deckObject.AddMissingComponent<PlayerDeck>();
		deck.SetOwnerModel(userDeck.PlayerOwner);
		// The array matches the character count; null characters leave null entries, which the
		// load operation skips.
		var entOperation = new EntityLoadOperation[userDeck.Characters.Count];

		for (int i = 0; i < userDeck.Characters.Count; i++)
		{
			if (userDeck.Characters[i] != null)
			{
				// All characters of one deck use the same spawn point.
				var op = this.SpawnPlayer(deck, userDeck.Characters[i], spawnPointIndex);
				entOperation[i] = op;
			}
		}

		var deckOperation = new PlayerDeckLoadOperation(deck, entOperation);
		return deckOperation;
	}
	
	private IEnumerator SpawnMyDeck(Models.CurrentBattleDeck userDeck)
	{
		// An empty deck is not spawned; an error dialog opens, and its OK callback resets the
		// game.
		if(userDeck.Characters.Count > 0)
		{
			var deckObject = this.SpawnDeck(userDeck);
			yield return deckObject;

			var deck = deckObject.GetResult();
			deck.name += "_MyDeck";

			deck.SetAsInputType(EntityContainer_Input.InputTypes.PlayerInput);

			SimpleSingleton<PlayerManager>.GetInstance.AddLocalPlayerDeck(deck);
			SimpleSingleton<PlayerManager>.GetInstance.SetPlayableDeck(deck);
			// The broadcast happens after the deck has its input type and is registered, and it
			// does nothing when offline.
			SimpleSingleton<NetworkPlayerLoader>.GetInstance.BroadcastDeck(deck);
		}
		else
		{
			Debug.LogError("No character set in deck");
			string message = "INVALID DATA";
			DialogManager.OpenDialog_OK(message, ResetSceneController.ResetGame);
		}
	}

	private IEnumerator SpawnLocalDeck(Models.CurrentBattleDeck userDeck, int spawnPointIndex)
	{
		if (userDeck != null)
		{
			if(userDeck.Characters.Count > 0)
			{
				var deckObject = this.SpawnDeck(userDeck, spawnPointIndex);
				yield return deckObject;

				var deck = deckObject.GetResult();
				deck.name += "_LocalDeck";

				deck.SetAsInputType(EntityContainer_Input.InputTypes.AI);

				SimpleSingleton<PlayerManager>.GetInstance.AddLocalPlayerDeck(deck);
			}
		}
	}
}
