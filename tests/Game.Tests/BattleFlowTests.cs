using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;
using States = BattlePhaseManager.States;

namespace Game.Tests
{
	/// <summary>
	/// The battle flow (jobs 34, 36, 37, 41). master.json: quest 101 (cost 5 with a 50 % stamina
	/// campaign, one continue) plays map 102010101, whose stage holds two essential enemies 5001.
	/// </summary>
	public class BattleFlowTests
	{
		static CurrentQuestModel Quest
		{
			get { return WebModelData.GetInstance.CurrentQuestModel; }
		}

		/// <summary>Quest 101 picked as the quest menus pick it, launched from the deck menu.</summary>
		internal static void Launch(bool withSupport)
		{
			Quest.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(101);
			if (withSupport)
			{
				var friend = new UserFriendModel { main = WebModelData.GetInstance.UserInfos.card[0] };
				friend.user.view_id = "900000001";
				Quest.SelectedSupports.Add(PlayerInfoModel.GenerateFromFriendModel(friend));
			}
			Started.OpenMenu<MainUI_DeckSelectionController>(Menu.DeckSelection).OnTap_LaunchQuest();
		}

		internal static void UntilPhase(States state)
		{
			Started.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.CurrentState == state, state + " phase", 20000);
		}

		/// <summary>
		/// My hero fights: a tap on the screen every 0.2 s (each a step of its combo) while the
		/// enemies, walking to it, come into its strikes, until each of them has died.
		/// </summary>
		internal static void Kill(System.Collections.Generic.IEnumerable<AEntityContainer> enemies)
		{
			var targets = enemies.ToList();
			Started.Until(() =>
			{
				Player.Program.Run("tap 667 375");
				EngineLoop.RunSeconds(0.2f);
				return targets.All(enemy => enemy.Entity.DeathController.IsDead);
			}, "the enemies' deaths", 150);
		}

		[Fact]
		public void ASoloQuestLoadsItsMapDeckSupportAndEnemiesAndTheSupportFightsThem()
		{
			using (new Started())
			{
				Started.ToMainScene();
				Launch(true);
				UntilPhase(States.Battle);

				Assert.Equal(48, WebModelData.GetInstance.UserInfos.stamina);
				Assert.False(string.IsNullOrEmpty(Quest.Data.QuestUUID));
				Assert.Equal("102010101", BattleMapLoader.GetInstance.CurrentMapName);
				Assert.Equal(2, PlayerManager.GetInstance.LocalDecks.Count);
				Assert.True(PlayerManager.GetInstance.MyPlayer.IsValid());
				Assert.Equal(2, EnemyManager.GetInstance.EssentialEnemies.Count);

				// The quest goes on while the slimes live: with no tap on my hero, the support (an AI
				// deck) walks to them and strikes them down, which wins it.
				var slimes = EnemyManager.GetInstance.EssentialEnemies.ToList();
				Assert.All(slimes, slime => Assert.True(slime.IsValid()));
				Started.Until(() => slimes.All(slime => slime.Entity.DeathController.IsDead), "the support's kills", 1200);
				UntilPhase(States.OutroWin);
			}
		}

		/// <summary>
		/// Quest 101 from the deck menu to its result screen, won by defeating its essential enemies,
		/// each of which drops the next of the quest's drops.
		/// </summary>
		/// <param name="heroFallsFirst">The hero first stands still until the enemies strike it down, and the deck's next hero fights.</param>
		internal static BattleResultSceneController Win(bool heroFallsFirst = false)
		{
			Started.ToMainScene();
			Launch(false);
			UntilPhase(States.Battle);
			if (heroFallsFirst)
				Started.Until(() => BattleStatisticsManager.GetInstance.Statistics.DefeatedUnitCount == 1, "a hero's fall", 6000);
			Kill(EnemyManager.GetInstance.EssentialEnemies);
			Assert.Equal(new[] { 1, 2 }, BattleDropManager.GetInstance.ObtainedDrops.Select(drop => drop.id));
			BattleResultSceneController result = null;
			Started.Until(() => (result = Started.Find<BattleResultSceneController>()) != null, "the result screen", 20000);
			return result;
		}

		[Fact]
		public void DefeatingEveryEssentialEnemyWinsAndEndsTheQuestOnTheResultScreen()
		{
			using (var game = new Started())
			{
				DropController drops = Win().dropController;
				Assert.Contains(game.Server.RequestLog, line => line.Contains("/api/quest/end -> 200 res=0"));
				Started.Until(() => drops.ExpText.text == "150", "the exp shows");
				Assert.Equal("300", drops.CoinText.text);
			}
		}

		/// <summary>
		/// Quest 102 (open once 101 is won) plays maps 101000102 and 101000103. The first map's door
		/// opens on the enemy behind it once the first enemy is dead; with both dead, my hero walks
		/// (drags on the screen) to the warp point ahead, and reaching it switches maps.
		/// </summary>
		[Fact]
		public void ReachingTheWarpPointOfAClearedMapSwitchesToTheNextMap()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				game.Server.EditUser(WebModelData.GetInstance.UserInfos.view_id, state => state["quest"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["quest_id"] = 101L, ["win_cnt"] = 1L }));
				Quest.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(102);
				Started.OpenMenu<MainUI_DeckSelectionController>(Menu.DeckSelection).OnTap_LaunchQuest();
				UntilPhase(States.Battle);
				WallElement door = Object.FindObjectOfType<WallElement>();
				Started.Until(() => door.IsLocked, "the door locks");
				Kill(EnemyManager.GetInstance.EssentialEnemies);
				Started.Until(() => !door.IsLocked && EnemyManager.GetInstance.EssentialEnemies.Any(enemy => enemy.IsValid()), "the enemy behind the door");
				Kill(EnemyManager.GetInstance.EssentialEnemies.Where(enemy => enemy.IsValid()));
				Assert.Equal(States.Battle, BattlePhaseManager.GetInstance.CurrentState);

				EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
				Started.Until(() => !PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController.HasCommand, "the last attack's end");
				Transform warp = Object.FindObjectOfType<NextMapWarpPoint>().transform;
				Vector3 last = Vector3.one * 100f;
				Started.Until(() =>
				{
					// The drag is read relative to the camera: up is its forward on the ground. A hero
					// stopped by the bodies lying in the way steps aside.
					Vector3 way = warp.position - hero.LocalTransform.position;
					if ((hero.LocalTransform.position - last).magnitude < 0.1f)
						way = Vector3.left;
					last = hero.LocalTransform.position;
					Transform view = Camera.main.transform;
					Vector3 ahead = Vector3.ProjectOnPlane(view.forward, Vector3.up).normalized;
					var centre = new Vector2(667, 375);
					Player.Program.Drag(centre, centre + new Vector2(Vector3.Dot(way, view.right), Vector3.Dot(way, ahead)).normalized * 200f, 1f);
					return BattlePhaseManager.GetInstance.NextState == States.MapSwitch;
				}, "the warp point is reached", 60);
				UntilPhase(States.MapSwitch);
				UntilPhase(States.Battle);
				Assert.Equal("101000103", BattleMapLoader.GetInstance.CurrentMapName);
			}
		}

		[Fact]
		public void LosingEveryHeroOffersTheContinueThatRevivesThemOnceOnly()
		{
			using (new Started())
			{
				Started.ToMainScene();
				Launch(true);
				UntilPhase(States.Battle);
				System.Action wipe = () =>
				{
					foreach (AEntityContainer player in PlayerManager.GetInstance.Players.ToList())
						player.Entity.DeathController.SetDead(false, Vector3.zero);
				};
				wipe();
				UntilPhase(States.AskForContinue);
				ContinueController continues = Started.Find<ContinueController>();
				Assert.True(continues.IsOpen);

				continues.OnTap_Continue();
				UntilPhase(States.Battle);
				Assert.True(PlayerManager.GetInstance.HasAnyValidEntity());
				Assert.Equal(1, BattleStatisticsManager.GetInstance.Statistics.ContinueUsedCount);

				// The quest's one continue is used: the next wipe loses without asking.
				wipe();
				UntilPhase(States.OutroLose);
				Assert.Equal(BattlePhaseManager.Results.Lose, BattlePhaseManager.GetInstance.Result);
			}
		}

		/// <summary>A battle left while paused (the debug menu's FORCE LOSE, the continue declined) leaves the next one unpaused, so its first back key pauses it.</summary>
		[Fact]
		public void TheBackKeyPausesTheNextBattleAfterOneLeftWhilePaused()
		{
			using (new Started())
			{
				Started.ToMainScene();
				System.Action launchAndPause = () =>
				{
					Launch(false);
					UntilPhase(States.Battle);
					Input.PressKey(KeyCode.Escape);
					EngineLoop.Step();
					Assert.Equal(0f, Time.timeScale);
				};
				launchAndPause();
				Player.Program.Hold(DebugToolTests.Corner, 1f);
				DebugToolTests.Press("PREV");
				DebugToolTests.Press("PREV");
				DebugToolTests.Press("FORCE LOSE");
				Player.Program.Hold(DebugToolTests.Corner, 1f);
				UntilPhase(States.AskForContinue);
				Started.Find<ContinueController>().OnTap_Cancel();
				Started.Shown<AUIMenuEventListener>(Menu.Home);
				Started.Until(() => WorldManager.GetInstance.IsReady, "MainScene ready");
				launchAndPause();
			}
		}

		[Fact]
		public void NoQuestStartsWithoutItsStaminaOrResumesWithoutASavedQuestUuid()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				game.Server.EditUser(WebModelData.GetInstance.UserInfos.view_id, state => { state["stamina"] = 1; state["stamina_ts"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(); });
				Launch(false);
				Started.Until(() => !BattleQuestStarter.GetInstance.IsInProcess, "quest/start answered");
				Assert.False(BattleQuestStarter.GetInstance.IsSuccess);

				BattleQuestStarter.GetInstance.LaunchBattleFromSave();
				Started.Until(() => !BattleQuestStarter.GetInstance.IsInProcess, "quest/status answered");
				Assert.False(BattleQuestStarter.GetInstance.IsSuccess);
				EngineLoop.RunSeconds(2f);
				Assert.False(SceneHelper.IsSceneLoaded("BattleScene"));
			}
		}
	}
}
