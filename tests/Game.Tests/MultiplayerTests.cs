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
				// Kept as the game keeps its own manager: the other device loads no scene here.
				UnityEngine.Object.DontDestroyOnLoad(view.gameObject);
				return view;
			});
		}

		/// <summary>The other device's NetworkManager: it answers the host's quest data with its own.</summary>
		class OtherDevicesManager : MonoBehaviour
		{
			public readonly List<Actions> Received = new List<Actions>();

			[PunRPC]
			void ReceiveRPCAction(int actionID, PhotonMessageInfo info)
			{
				Received.Add((Actions)actionID);
				if ((Actions)actionID == Actions.FROMMASTER_QuestDataReady)
					GetComponent<PhotonView>().RPC("ReceiveRPCAction", PhotonTargets.MasterClient, (int)Actions.FROMCLIENT_QuestDataReady);
				// Its map is ready and started as soon as the host's.
				if (info.sender.isMasterClient && ((Actions)actionID == Actions.BattleMapReady || (Actions)actionID == Actions.BattleMapStart))
					GetComponent<PhotonView>().RPC("ReceiveRPCAction", PhotonTargets.AllViaServer, actionID);
			}
		}

		[Fact]
		public void TheHostsRoomShowsItsCodeAndIsLaunchedOnceTheClientWhoJoinedIsReady()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				WebModelData.GetInstance.CurrentQuestModel.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(201);
				WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest = true;
				// As the deck selection does for a multiplayer quest: the open menu is replaced.
				Started.OpenMenu<MainUI_QuestCategoryController>(UIMenuDefinitions.Menu.QuestCategory);
				MainUI_MatchmakingController.ReplaceMenu(MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest);
				var menu = Started.Shown<MainUI_MatchmakingController>(UIMenuDefinitions.Menu.Matchmaking);
				Started.Until(() => menu.RoomNameText.text != string.Empty, "the room code shows");
				string code = PhotonNetwork.room.name;
				Assert.Equal(code, menu.RoomNameText.text);
				Assert.False(menu.LaunchQuestButton.interactable);

				// The other player: a second client of the same user, joining by the code.
				var client = new NetworkingPeer("client");
				OtherDevicesManager other = As(client, () => ManagerViewOf(client).gameObject.AddComponent<OtherDevicesManager>());
				As(client, () => { NetworkManager.Connect(); return true; });
				Started.Until(() => As(client, () => NetworkManager.IsConnectedToMasterServer), "the client connects");
				As(client, () => { NetworkManager.JoinRoom(code); return true; });
				Started.Until(() => menu.LaunchQuestButton.interactable, "the host may launch");
				string nickname = WebModelData.GetInstance.UserInfos.nickname;
				Assert.Equal(new[] { nickname, nickname, "", "" }, menu.MatchmakingEntries.ConvertAll(e => e.NameText.text));
				Assert.True(menu.MatchmakingEntries[0].Player.isLocal);
				// The client's player info came through its properties: its deck and leader card.
				UserDeck deck = WebModelData.GetInstance.UserInfos.CurrentDeck;
				Assert.Equal(deck.deck_id, menu.MatchmakingEntries[1].Model.deck_id);
				Assert.Equal(deck.characters[0].MainCard.card_id, menu.MatchmakingEntries[1].Model.main.card_id);

				menu.OnTap_LaunchQuest();
				Started.Until(() => other.Received.Contains(Actions.FROMMASTER_StartQuest), "the host starts the quest", 6000);
				Assert.Equal(new[] { Actions.FROMMASTER_QuestDataReady, Actions.FROMMASTER_StartQuest }, other.Received);
				Assert.False(PhotonNetwork.room.open);
				Assert.Equal(201, As(client, () => PhotonNetwork.room.GetQuestID()));
				Assert.Equal(WebModelData.GetInstance.CurrentQuestModel.Data.QuestUUID, As(client, () => PhotonNetwork.room.GetQuestUUID()));
				Started.Until(() => WorldManager.NextScene == "BattleScene", "the battle scene loads");
				// The host's map waits for the client's before its enemies spawn and their loading is released.
				Started.Until(() => other.Received.Contains(Actions.FROMMASTER_StartEnemyLoading), "the client's map is ready too", 20000);
			}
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
