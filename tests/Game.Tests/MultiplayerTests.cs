using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Models;
using UnityEngine;
using Xunit;
using Actions = NetworkManager.GenericActionIDs;

namespace Game.Tests
{
	/// <summary>
	/// Rooms (job 45) and the online battle through NetworkManager over the Photon stand-in: the game
	/// is one client; the other player is another game (a Player run in another process, through the
	/// server stand-in's rooms) where it can be, else a further client in this process.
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

		/// <summary>The game hosts a room for the quest (201, multiplayer only) from its matchmaking menu, as the deck selection opens it.</summary>
		static MainUI_MatchmakingController HostsMenu(int questID = 201)
		{
			Started.ToMainScene();
			WebModelData.GetInstance.CurrentQuestModel.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(questID);
			WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest = true;
			Started.OpenMenu<MainUI_QuestCategoryController>(UIMenuDefinitions.Menu.QuestCategory);
			MainUI_MatchmakingController.ReplaceMenu(MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest);
			var menu = Started.Shown<MainUI_MatchmakingController>(UIMenuDefinitions.Menu.Matchmaking);
			Started.Until(() => menu.RoomNameText.text != string.Empty, "the room code shows");
			return menu;
		}

		/// <summary>The client joins the room by its code through its NetworkManager.</summary>
		static void Join(NetworkingPeer client, string code)
		{
			As(client, () => { NetworkManager.Connect(); return true; });
			Started.Until(() => As(client, () => NetworkManager.IsConnectedToMasterServer), "the client connects");
			As(client, () => { NetworkManager.JoinRoom(code); return true; });
		}

		/// <summary>
		/// The other player's game: a Player run of the script (stubs/Player) on the test's server, in
		/// another process, its console kept.
		/// </summary>
		sealed class OtherGame : IDisposable
		{
			readonly Process process;
			readonly List<string> output = new List<string>();

			public OtherGame(GameServer.Server server, params string[] script)
			{
				string root = AppContext.BaseDirectory;
				while (!File.Exists(Path.Combine(root, "Game.sln")))
					root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
				var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
				start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
				start.ArgumentList.Add(Path.Combine(root, "stubs", "Player", script[0]));
				foreach (string arg in script.Skip(1))
					start.ArgumentList.Add(arg);
				start.Environment["GAME_SERVER_URL"] = server.BaseUrl;
				start.Environment["GAME_DATA_DIR"] = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
				process = Process.Start(start);
				process.OutputDataReceived += (sender, line) => { lock (output) output.Add(line.Data); };
				process.BeginOutputReadLine();
			}

			public bool Printed(string text)
			{
				lock (output)
					return output.Any(line => line != null && line.Contains(text));
			}

			/// <summary>The first group of the first printed line that matches, else null.</summary>
			public string Found(string pattern)
			{
				lock (output)
					return output.Select(line => System.Text.RegularExpressions.Regex.Match(line ?? string.Empty, pattern)).Where(m => m.Success).Select(m => m.Groups[1].Value).FirstOrDefault();
			}

			/// <summary>The game closes.</summary>
			public void Quit()
			{
				if (!process.HasExited)
					process.Kill(true);
				process.WaitForExit();
			}

			public void Dispose()
			{
				Quit();
				process.Dispose();
			}
		}

		/// <summary>From now on frames take their time, as the other game's do (its script's realtime).</summary>
		static void InRealTime()
		{
			var clock = Stopwatch.StartNew();
			long frames = 0;
			EngineLoop.OnFrameEnd += () =>
			{
				long wait = (long)(++frames * Time.FrameStep * 1000) - clock.ElapsedMilliseconds;
				if (wait > 0)
					Thread.Sleep((int)wait);
			};
		}

		const int RealTimeFrames = 60 * 150;

		[Fact]
		public void TheClientWhoJoinedByCodeIsLaunchedWithTheHostSeesItsAttackAndEndsTheQuestToo()
		{
			using (var game = new Started())
			{
				var menu = HostsMenu();
				string code = PhotonNetwork.room.name;
				Assert.Equal(code, menu.RoomNameText.text);
				Assert.False(menu.LaunchQuestButton.interactable);

				// The other player: another account's game, joining by the code from its room code input.
				using (var client = new OtherGame(game.Server, "client.txt", code))
				{
					InRealTime();
					Started.Until(() => menu.LaunchQuestButton.interactable, "the client joins and the host may launch", RealTimeFrames);
					Assert.True(menu.MatchmakingEntries[0].Player.isLocal);
					// The client's player info came through its properties: its account and leader card.
					Assert.NotEqual(WebModelData.GetInstance.UserInfos.view_id, menu.MatchmakingEntries[1].Model.view_id);
					Assert.NotNull(menu.MatchmakingEntries[1].Model.main);

					menu.OnTap_LaunchQuest();
					Started.Until(() => WorldManager.NextScene == "BattleScene", "the battle scene loads", RealTimeFrames);
					Assert.False(PhotonNetwork.room.open);
					Assert.Equal(201, PhotonNetwork.room.GetQuestID());
					BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
					Assert.Single(PlayerManager.GetInstance.NetworkDecks);

					// The game's hero attacks: the client's copy of it attacks too.
					PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController.AddCommand(EntityCommandController.PlayerActions.Attack);
					Started.Until(() => client.Printed("'s deck: Network, commands: Attack"), "the copy attacks", RealTimeFrames);

					// The host wins (the debug menu's FORCE WIN): both quest/end calls (the client's with the
					// host's quest uuid) are answered.
					Started.Find<EndGameWatcher>().setWin();
					Started.Until(() => game.Server.RequestLog.Count(line => line.Contains("/api/quest/end -> 200 res=0")) == 2, "both quests end", RealTimeFrames);
				}
			}
		}

		[Fact]
		public void AClientFoundByRandomMatchmakingLeavesTheBattleAndItsDeckTurnsAI()
		{
			using (var game = new Started())
			{
				// A main story quest, as the client's matchmaking looks for.
				var menu = HostsMenu(101);
				menu.OnTap_Matchmaking(true);
				Started.Until(() => menu.IsInMatchmaking, "the room opens to matchmaking");

				using (var client = new OtherGame(game.Server, "client_random.txt"))
				{
					InRealTime();
					Started.Until(() => menu.LaunchQuestButton.interactable, "the client finds the room", RealTimeFrames);
					string clientID = menu.MatchmakingEntries[1].Model.view_id;
					menu.OnTap_LaunchQuest();
					BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
					PlayerDeck deck = PlayerManager.GetInstance.NetworkDecks.Concat(PlayerManager.GetInstance.LocalDecks).Single(d => d.PlayerInfoModel.view_id == clientID);

					// Its script ends in the battle: its deck stays, played by the AI.
					Started.Until(() => PlayerManager.GetInstance.NetworkDecks.Count == 0, "the client leaves", RealTimeFrames);
					Assert.Contains(deck, PlayerManager.GetInstance.LocalDecks);
					Assert.Equal(EntityContainer_Input.InputTypes.AI, deck.InputType);
					Assert.False(deck.PlayerInfoModel.IsOnline);
				}
			}
		}

		/// <summary>The other device's NetworkManager: it leaves as the host's quest data comes.</summary>
		class LeavingDevicesManager : MonoBehaviour
		{
			[PunRPC]
			void ReceiveRPCAction(int actionID, PhotonMessageInfo info)
			{
				if ((Actions)actionID == Actions.FROMMASTER_QuestDataReady)
					PhotonNetwork.LeaveRoom();
			}
		}

		[Fact]
		public void AClientLeavingWhileTheQuestIsPreparedCancelsTheLaunchAndReopensTheRoom()
		{
			using (var game = new Started())
			{
				var menu = HostsMenu();
				string code = PhotonNetwork.room.name;
				var client = new NetworkingPeer("client");
				As(client, () => ManagerViewOf(client).gameObject.AddComponent<LeavingDevicesManager>());
				Join(client, code);
				Started.Until(() => menu.LaunchQuestButton.interactable, "the host may launch");

				menu.OnTap_LaunchQuest();
				Started.Until(() => DialogManager.GetInstance.OKController.IsOpen, "the launch is cancelled", 6000);
				Assert.Equal("Player configuration changed. please confirm and launch again.", DialogManager.GetInstance.OKController.Content.text);
				Assert.False(menu.IsLaunchingQuest);
				Assert.True(PhotonNetwork.room.open);
				Assert.False(menu.LaunchQuestButton.interactable);
				Assert.NotEqual("BattleScene", WorldManager.NextScene);

				// The room takes the client again, and the host may launch once more.
				Join(client, code);
				Started.Until(() => menu.LaunchQuestButton.interactable, "the host may launch again");
			}
		}

		[Fact]
		public void TheGameJoinsTheHostsRoomByCodeFromTheMultiplayerMenusAndTheHostLeavingEndsItsBattle()
		{
			using (var game = new Started())
			using (var host = new OtherGame(game.Server, "host.txt"))
			{
				Started.ToMainScene();
				InRealTime();
				// The other player's game hosts a room (host.txt); its run prints the room code.
				string code = null;
				Started.Until(() => (code = host.Found("RoomNameText: text \"(\\d+)\"")) != null, "the host's room opens", RealTimeFrames);

				// Multiplayer from the quest category: the deck, the multiplayer quest category, the room code input.
				Started.OpenMenu<MainUI_QuestCategoryController>(UIMenuDefinitions.Menu.QuestCategory).OnTap_Multiplayer();
				Started.Shown<MainUI_Multi_DeckSelectionController>(UIMenuDefinitions.Menu.Multi_DeckSelection).OnTap_OK();
				Started.Shown<MainUI_Multi_QuestCategoryController>(UIMenuDefinitions.Menu.Multi_QuestCategory).OnTap_RoomCode();
				var input = Started.Shown<MainUI_Multi_RoomCodeInputController>(UIMenuDefinitions.Menu.Multi_RoomCodeInput);
				input.RoomCodeInput.text = code;
				input.OnTap_OK();
				Started.Until(() => PhotonNetwork.inRoom, "the game joins", RealTimeFrames);
				Assert.Equal(code, PhotonNetwork.room.name);
				Assert.False(NetworkManager.IsMasterClient);

				// The host launches: the quest's uuid is the host's, from the room.
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				Assert.Equal(PhotonNetwork.room.GetQuestUUID(), WebModelData.GetInstance.CurrentQuestModel.Data.QuestUUID);
				PlayerDeck hostsDeck = PlayerManager.GetInstance.NetworkDecks.Single();

				// The host's hero attacks (its script's tap): its copy here attacks.
				Started.Until(() => hostsDeck.ActivePlayer.Input.Input.CommandController.Commands.Any(c => c.playerAction == EntityCommandController.PlayerActions.Attack), "the copy attacks", RealTimeFrames);

				// The host leaves (its game closes): the battle ends with the dialog, which pauses it, and its OK
				// leaves the paused battle (the screen fades in unscaled time) for MainScene.
				host.Quit();
				Started.Until(() => DialogManager.GetInstance.OKController.IsOpen, "the dialog opens", RealTimeFrames);
				Assert.Equal(Localization.Get("ERROR_PHOTON_MASTERCLIENT_LEFT"), DialogManager.GetInstance.OKController.Content.text);
				Assert.False(PhotonNetwork.inRoom);
				Assert.Equal(0f, Time.timeScale);
				DialogManager.GetInstance.OKController.OnTap_OK();
				Started.Until(() => WorldManager.NextScene == "MainScene" && SceneHelper.IsSceneLoaded("MainScene"), "back to MainScene", RealTimeFrames);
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
