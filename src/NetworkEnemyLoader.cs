/*
 * Mirrors enemies spawned on the master client onto other clients through Photon RPCs. On the
 * master, BroadcastEntity allocates a scene view ID and takes ownership. It then sends the model
 * ID, level, essential flag and pose, buffered via the server. Other clients load the same enemy,
 * make it network-driven and register it as sleeping. Activation is broadcast in the same way, but
 * it can arrive before the remote load has finished. LoadingNetworkEnemies therefore keeps the
 * latest sleep state and pose per view ID, so the enemy can be activated and warped once loading
 * completes. Each RPC handler ignores calls from the local player, because the sender already did
 * the work locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Models;


public class NetworkEnemyLoader : SimpleSingleton<NetworkEnemyLoader>
{
	/// <summary>
	/// Pending state per view ID. IsSleeping set to false means an activation arrived, and Position
	/// and Forward give the pose to warp to.
	/// </summary>
	private struct SleepingEnemyData
	{
		public bool IsSleeping;
		public Vector3 Position;
		public Vector3 Forward;
	}

	private PhotonView _photonView = null;
	/// <summary>
	/// Caches the PhotonView on this GameObject the first time it is used.
	/// </summary>
	private PhotonView PhotonView
	{
		get
		{
			if (_photonView == null)
			{
				_photonView = GetComponent<PhotonView>();
			}

			return _photonView;
		}
	}

	/// <summary>
	/// Keyed by Photon view ID. Entries exist while a remote enemy is loading, or when an
	/// activation arrives before its enemy is found.
	/// </summary>
	private Dictionary<int, SleepingEnemyData> LoadingNetworkEnemies = new Dictionary<int, SleepingEnemyData>();

	private IEnumerator SpawnNetworkEnemy(BattleCharacterModel userCharacter, int viewID, bool isEssential, Vector3 position, Vector3 forward)
	{
		// Keeps an existing entry, so an activation that arrived first is not overwritten with a
		// sleeping state.
		if(LoadingNetworkEnemies.ContainsKey(viewID) == false)
		{
			SleepingEnemyData sleepingEnemyData = new SleepingEnemyData()
			{
				IsSleeping = true,
				Position = position,
				Forward = forward,
			};

			LoadingNetworkEnemies.Add(viewID, sleepingEnemyData);
		}


		EntityLoadOperation entityLoadOp = SimpleSingleton<EnemyLoader>.GetInstance.SpawnEnemy(userCharacter, isEssential);
		yield return entityLoadOp;

		EntityContainer entityContainer = entityLoadOp.GetResult();
		if (entityContainer != null)
		{
			entityContainer.SetOwner(null, viewID);

			entityContainer.Input.SetAsNetwork();

			SimpleSingleton<EnemyManager>.GetInstance.AddSleepingEnemy(entityContainer);

			SleepingEnemyData sleepingEnemyData;
			// ActivateEnemyOnNetwork may have flipped this entry to awake during loading. In that
			// case the enemy is activated now with the stored pose.
			bool entryExisted = LoadingNetworkEnemies.TryGetValue(viewID, out sleepingEnemyData);

			if(sleepingEnemyData.IsSleeping == false)
			{
				ActivateNetworkEnemy(viewID, sleepingEnemyData);
			}

			// The entry is removed after use so this view ID's pending state does not affect a
			// later spawn.
			if(entryExisted)
			{
				LoadingNetworkEnemies.Remove(viewID);
			}
		}
	}

	private void SpawnNetworkEnemy(int viewID, bool isEssential, int modelID, int level, Vector3 position, Vector3 forward)
	{
		BattleCharacterModel enemyCharacterModel = MasterData_Enemies.GetBattleEnemyModel(modelID, level);

		StartCoroutine(SpawnNetworkEnemy(enemyCharacterModel, viewID, isEssential, position, forward));
	}

	/// <summary>
	/// If the enemy is already loaded and sleeping, it is woken, activated and warped. Otherwise
	/// the pose is stored for the spawn coroutine to apply after loading.
	/// </summary>
	private void ActivateNetworkEnemy(int viewID, SleepingEnemyData sleepingEnemyData)
	{
		AEntityContainer enemy = SimpleSingleton<EnemyManager>.GetInstance.SleepingEnemies.Find(x => x.Input.NetworkInput.PhotonView.viewID == viewID);
		if(enemy != null)
		{
			enemy.Loader.WakeUp();
			SimpleSingleton<EnemyManager>.GetInstance.ActivateEnemy(enemy);

			if(enemy.Entity.NetworkController.IsLocallyControlled)
			{
				enemy.Input.SetAsAI();
			}

			enemy.Entity.WarpToPosition(sleepingEnemyData.Position, sleepingEnemyData.Forward);
		}
		else
		{
			if(LoadingNetworkEnemies.ContainsKey(viewID))
			{
				LoadingNetworkEnemies[viewID] = sleepingEnemyData;
			}
			else
			{
				LoadingNetworkEnemies.Add(viewID, sleepingEnemyData);
			}
		}
	}


    public void BroadcastEntity(AEntityContainer entityContainer)
	{
		if(NetworkManager.IsConnected == false)
		{
			return;
		}


		if (!NetworkManager.IsMasterClient)
		{
			return;
		}

		// PUN lets only the master client allocate scene view IDs. This ID is the key every client
		// uses to find the enemy later.
		int viewId = PhotonNetwork.AllocateSceneViewID();
		bool isEssential = entityContainer.GetComponent<EntityContainer_Enemy>().IsEssential;
		entityContainer.SetOwner(PhotonNetwork.player, viewId);
		int entityModelId = entityContainer.Loader.ModelCharacter.data_id;
		int levelModel = entityContainer.Loader.ModelCharacter.level;

		Vector3 position = entityContainer.Entity.LocalTransform.position;
		Vector3 forward = entityContainer.Entity.LocalTransform.forward;

		// AllBufferedViaServer delivers the call to every client, the sender included, and buffers
		// it, so players who join later also receive the spawn.
		PhotonView.RPC("SpawnEnemyOnNetwork", PhotonTargets.AllBufferedViaServer, viewId, isEssential, PhotonNetwork.player, entityModelId, levelModel, position, forward);
	}

	[PunRPC]
	private void SpawnEnemyOnNetwork(int viewID, bool isEssential, PhotonPlayer from, int dataID, int level, Vector3 position, Vector3 forward)
	{
		// The sender already has this enemy locally, so only other clients spawn a copy.
		if(!from.isLocal)
		{
			SpawnNetworkEnemy(viewID, isEssential, dataID, level, position, forward);
        }
	}

	public void BroadcastEntityActivation(AEntityContainer entityContainer)
	{
		if(NetworkManager.IsConnected == false)
		{
			return;
		}

		if (!NetworkManager.IsMasterClient)
		{
			return;
		}

		int viewId = entityContainer.Input.NetworkInput.PhotonView.viewID;

		Vector3 position = entityContainer.Entity.LocalTransform.position;
		Vector3 forward = entityContainer.Entity.LocalTransform.forward;

		// Uses the same buffered delivery as the spawn, so late joiners receive the spawn first
		// and then the activation.
		PhotonView.RPC("ActivateEnemyOnNetwork", PhotonTargets.AllBufferedViaServer, viewId, PhotonNetwork.player, position, forward);
	}

	[PunRPC]
	private void ActivateEnemyOnNetwork(int viewID, PhotonPlayer from, Vector3 position, Vector3 forward)
	{
		if(!from.isLocal)
		{
			// The pose sent here becomes the enemy's warp target, whether it is applied now or
			// after loading.
			SleepingEnemyData sleepingEnemyData = new SleepingEnemyData()
			{
				IsSleeping = false,
				Position = position,
				Forward = forward,
			};

			ActivateNetworkEnemy(viewID, sleepingEnemyData);
        }
	}

}
