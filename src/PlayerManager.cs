using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero decks of the battle: the local decks (the player's own, played by input, and the
/// supports, played by AI) and the decks of the other players in the room. MyDeck is the deck the
/// player plays, MyPlayer its active character.
/// </summary>
public class PlayerManager : SimpleSingleton<PlayerManager>
{
	public List<PlayerDeck> PlayerDecks = new List<PlayerDeck>();
	public List<PlayerDeck> LocalDecks = new List<PlayerDeck>();
	public List<PlayerDeck> NetworkDecks = new List<PlayerDeck>();

	public PlayerDeck MyDeck { get; private set; }

	/// <summary>
	/// The active character of MyDeck, null before the deck is loaded
	/// </summary>
	public AEntityContainer MyPlayer
	{
		get { return MyDeck != null ? MyDeck.ActivePlayer : null; }
	}

	/// <summary>
	/// Every character of every deck
	/// </summary>
	public List<AEntityContainer> Players
	{
		get
		{
			var players = new List<AEntityContainer>();
			for (int i = 0; i < PlayerDecks.Count; i++)
			{
				if (PlayerDecks[i] != null)
				{
					players.AddRange(PlayerDecks[i].Players);
				}
			}
			return players;
		}
	}

	/// <summary>
	/// Raised with the new character when the player's active character changes
	/// </summary>
	public event Action<AEntityContainer> OnSwitchMyEntity;
	public event Action<PlayerDeck> OnAddNetworkPlayerDeck;
	public event Action<PlayerDeck> OnRemoveNetworkPlayerDeck;

	private List<SpawnPoint_Player> spawnPoints = new List<SpawnPoint_Player>();

	void Start()
	{
		SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded += RefreshSpawnPoints;
		RefreshSpawnPoints();
	}

	protected override void OnDestroy()
	{
		if (ASingleton<BattleMapLoader>.HasInstance())
		{
			SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded -= RefreshSpawnPoints;
		}
		base.OnDestroy();
	}

	private void RefreshSpawnPoints()
	{
		spawnPoints.Clear();
		spawnPoints.AddRange(FindObjectsOfType<SpawnPoint_Player>());
	}

	/// <summary>
	/// The loaded map's spawn point of that deck index; the first one when the map has no point for
	/// the index, and this object's transform when the map has none at all
	/// </summary>
	public Transform GetSpawnPoint(int index)
	{
		spawnPoints.RemoveAll(x => x == null);
		if (spawnPoints.Count == 0)
		{
			RefreshSpawnPoints();
		}
		if (spawnPoints.Count == 0)
		{
			return transform;
		}

		var point = spawnPoints.Find(x => x.Index == index);
		if (point == null)
		{
			point = spawnPoints.Find(x => x.Index == 0);
		}
		return point != null ? point.LocalTransform : spawnPoints[0].LocalTransform;
	}

	public void AddLocalPlayerDeck(PlayerDeck deck)
	{
		if (!LocalDecks.Contains(deck))
		{
			LocalDecks.Add(deck);
		}
		if (!PlayerDecks.Contains(deck))
		{
			PlayerDecks.Add(deck);
		}
	}

	public void AddNetworkPlayerDeck(PlayerDeck deck)
	{
		if (!NetworkDecks.Contains(deck))
		{
			NetworkDecks.Add(deck);
		}
		if (!PlayerDecks.Contains(deck))
		{
			PlayerDecks.Add(deck);
		}
		if (OnAddNetworkPlayerDeck != null)
		{
			OnAddNetworkPlayerDeck(deck);
		}
	}

	/// <summary>
	/// Takes the deck out of the network decks only; a deck taken over locally is added back with
	/// AddLocalPlayerDeck.
	/// </summary>
	public void RemoveNetworkPlayerDeck(PlayerDeck deck)
	{
		NetworkDecks.Remove(deck);
		PlayerDecks.Remove(deck);
		if (OnRemoveNetworkPlayerDeck != null)
		{
			OnRemoveNetworkPlayerDeck(deck);
		}
	}

	/// <summary>
	/// Makes the deck the one the player plays and follows its character switches
	/// </summary>
	public void SetPlayableDeck(PlayerDeck deck)
	{
		if (MyDeck != null)
		{
			MyDeck.OnSwitchActiveEntity -= OnMyDeckSwitchActiveEntity;
		}
		MyDeck = deck;
		if (MyDeck != null)
		{
			MyDeck.OnSwitchActiveEntity += OnMyDeckSwitchActiveEntity;
			OnMyDeckSwitchActiveEntity(MyDeck.ActivePlayer);
		}
	}

	private void OnMyDeckSwitchActiveEntity(AEntityContainer entity)
	{
		if (OnSwitchMyEntity != null)
		{
			OnSwitchMyEntity(entity);
		}
	}

	/// <summary>
	/// True while a deck still has a living character: a benched one (asleep, so not valid) takes
	/// the place of the fallen one when it unspawns
	/// </summary>
	public bool HasAnyValidEntity()
	{
		return PlayerDecks.Exists(x => x != null && x.HasAnyAlivePlayer());
	}

	/// <summary>
	/// True for a character of a deck played on this device
	/// </summary>
	public bool IsLocalEntity(AEntityContainer entity)
	{
		return LocalDecks.Exists(x => x != null && x.Players.Contains(entity));
	}
}
