using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using Xunit;
using Actions = NetworkManager.GenericActionIDs;

namespace Game.Tests
{
	/// <summary>
	/// Rooms (job 45) through NetworkManager over the Photon stand-in: the game is one local client,
	/// the other players are further local clients in the same process.
	/// </summary>
	public class MultiplayerTests
	{
		/// <summary>Runs the call as the given local client.</summary>
		static T As<T>(NetworkingPeer client, Func<T> call)
		{
			using (PhotonNetwork.Use(client))
				return call();
		}

		/// <summary>A further local client on the master server.</summary>
		static NetworkingPeer Other(string name)
		{
			var client = new NetworkingPeer(name);
			As(client, () => PhotonNetwork.ConnectUsingSettings("1"));
			Started.Until(() => As(client, () => PhotonNetwork.insideLobby), name + " connects");
			return client;
		}

		static void Connect()
		{
			NetworkManager.Connect();
			Started.Until(() => NetworkManager.IsConnectedToMasterServer, "the game connects");
		}

		/// <summary>A client's copy of the manager's view, on its own object.</summary>
		static PhotonView ManagerViewOf(NetworkingPeer client)
		{
			return As(client, () =>
			{
				var view = new GameObject("NetworkManager of " + client.Name).AddComponent<PhotonView>();
				view.viewID = 1;
				return view;
			});
		}

		[Fact]
		public void TheHostCreatesAQuestRoomThatAClientJoinsByItsCode()
		{
			Fresh.Player();
			Connect();
			var joined = new List<PhotonPlayer>();
			NetworkManager.GetInstance.OnPhotonPlayerConnectedAction += joined.Add;
			NetworkManager.CreateRoomForQuest(new MasterData_Quest { quest_id = 201 }, false);
			Started.Until(() => PhotonNetwork.inRoom, "the room is created");
			string code = PhotonNetwork.room.name;
			Assert.Matches("^[1-9][0-9]{5}$", code);
			Assert.True(NetworkManager.IsMasterClient);

			NetworkingPeer client = Other("client");
			As(client, () => PhotonNetwork.JoinRoom(code));
			Started.Until(() => joined.Count == 1, "the host sees the client join");
			Assert.Equal(2, PhotonNetwork.room.playerCount);
			Assert.Equal(201, As(client, () => PhotonNetwork.room.GetQuestID()));
			Assert.False(As(client, () => NetworkManager.IsMasterClient));
		}

		[Fact]
		public void AClientsActionReachesTheHostAndTheHostsReachesTheClient()
		{
			Fresh.Player();
			Connect();
			NetworkManager.CreateRoomForQuest(new MasterData_Quest { quest_id = 201 }, false);
			Started.Until(() => PhotonNetwork.inRoom, "the room is created");
			NetworkingPeer client = Other("client");
			PhotonView clientView = ManagerViewOf(client);
			string code = PhotonNetwork.room.name;
			As(client, () => PhotonNetwork.JoinRoom(code));
			Started.Until(() => PhotonNetwork.room.playerCount == 2, "the client joins");

			var received = new List<KeyValuePair<PhotonPlayer, Actions>>();
			NetworkManager.GetInstance.OnReceiveRPCAction += (from, id) => received.Add(new KeyValuePair<PhotonPlayer, Actions>(from, id));
			clientView.RPC("ReceiveRPCAction", PhotonTargets.MasterClient, (int)Actions.FROMCLIENT_QuestDataReady);
			Started.Until(() => received.Count == 1, "the host receives the action");
			Assert.Equal(Actions.FROMCLIENT_QuestDataReady, received[0].Value);
			Assert.Same(PhotonNetwork.otherPlayers[0], received[0].Key);

			// Sent to all via the server, the host's own copy gets it too; the client's copy has no
			// receiver, so only the host counts it.
			NetworkManager.GetInstance.SendRPCAction(Actions.FROMMASTER_StartQuest, PhotonTargets.AllViaServer);
			Started.Until(() => received.Count == 2, "the host's action comes back");
			Assert.True(received[1].Key.isLocal);
		}

		[Fact]
		public void AFullRoomRefusesTheGame()
		{
			Fresh.Player();
			Connect();
			NetworkingPeer host = Other("host");
			NetworkingPeer guest = Other("guest");
			As(host, () => PhotonNetwork.CreateRoom("123456", new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default));
			As(guest, () => PhotonNetwork.JoinRoom("123456"));
			Started.Until(() => As(guest, () => PhotonNetwork.inRoom), "the guest fills the room");

			string error = null;
			NetworkManager.GetInstance.OnErrorAction += e => error = e;
			NetworkManager.JoinRoom("123456");
			Started.Until(() => error != null, "the join fails");
			Assert.Equal(Localization.Get("ERROR_PHOTON_ROOM_FULL"), error);
			Assert.False(PhotonNetwork.inRoom);
			Assert.True(NetworkManager.IsConnectedToMasterServer);

			NetworkManager.JoinRoom("654321");
			Started.Until(() => error == Localization.Get("ERROR_PHOTON_ROOM_NOT_FOUND"), "a wrong code fails");
		}

		[Fact]
		public void TheMasterLeavingMakesTheGameMaster()
		{
			Fresh.Player();
			Connect();
			NetworkingPeer host = Other("host");
			As(host, () => PhotonNetwork.CreateRoom("234567", new RoomOptions { MaxPlayers = 4 }, TypedLobby.Default));
			Started.Until(() => As(host, () => PhotonNetwork.inRoom), "the host's room opens");
			PhotonPlayer newMaster = null;
			NetworkManager.GetInstance.OnMasterClientSwitchedAction += p => newMaster = p;
			NetworkManager.JoinRoom("234567");
			Started.Until(() => PhotonNetwork.inRoom, "the game joins");
			Assert.False(NetworkManager.IsMasterClient);

			As(host, () => PhotonNetwork.LeaveRoom());
			Started.Until(() => newMaster != null, "the master switches");
			Assert.True(newMaster.isLocal);
			Assert.True(NetworkManager.IsMasterClient);
			Assert.Equal(1, PhotonNetwork.room.playerCount);
		}
	}
}
