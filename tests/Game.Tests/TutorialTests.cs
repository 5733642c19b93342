using System.Linq;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;
using Steps = TutorialManager.TutorialSteps;

namespace Game.Tests
{
	/// <summary>
	/// The tutorials (jobs 22, 33, 44): each dialog waits for a tap, and a tap on a pointed target
	/// reaches it. The new user's first deck slot holds card 1001 and no gadget (character level 1:
	/// one gadget place); gadget 2001, the Short Sword, is in the box.
	/// </summary>
	public class TutorialTests
	{
		static TutorialUIController UI
		{
			get { return TutorialUIController.GetInstance; }
		}

		/// <summary>Runs until the dialog of that key is shown, then taps (the screen's centre, as the Player's script does).</summary>
		static void TapThrough(string contentKey)
		{
			Started.Until(() => UI.CurrentDialog != null && UI.CurrentDialog.ContentKey == contentKey, contentKey + " is shown");
			Player.Program.Run("tap");
			EngineLoop.Step();
		}

		/// <summary>
		/// The new user's first slot holds no gadget: the tutorial leads by taps to the deck editor,
		/// points at the slot's first gadget place, then at the Short Sword to pick, and its confirm
		/// equips it (deck/update); the step is finished before the outro.
		/// </summary>
		[Fact]
		public void DeckEditTutorialEquipsTheNewUsersSwordByTaps()
		{
			using (var game = new Started())
			{
				Started.ToMainScene(Steps.DeckEdit);
				TapThrough("tutorial_deckedit_001");
				Started.Shown<MainUI_CardMenuController>(Menu.CardMenu);
				Started.Until(() => UI.TapTarget != null, "the deck edit button is pointed at");
				Player.Program.Run("tap");
				var edition = Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);
				Started.Until(() => UI.TapTarget == edition.DeckEntries[0].Characters[0].SubCardEntryHolders[0], "the first gadget place is pointed at");
				Player.Program.Run("tap");

				Started.Until(() => UI.TapTarget != null && UI.TapTarget.GetComponent<UIGadgetEntry>() != null, "a gadget is pointed at");
				Assert.Equal("Pick a gadget to equip.", UI.DialogText.text);
				Assert.Equal(2001, UI.TapTarget.GetComponent<UIGadgetEntry>().Gadget.gadget_id);
				Player.Program.Run("tap");
				Started.Until(() => UI.TapTarget != null && UI.TapTarget.GetComponent<UnityEngine.UI.Button>() != null, "the confirm button is pointed at");
				Player.Program.Run("tap");

				TapThrough("tutorial_deckedit_004");
				Assert.Contains(game.Server.RequestLog, line => line.Contains("/api/deck/update -> 200 res=0"));
				Models.UserGadget sword = WebModelData.GetInstance.UserInfos.gadget.First(g => g.gadget_id == 2001);
				Assert.Equal(new[] { sword.id }, WebModelData.GetInstance.UserInfos.CurrentDeck.characters[0].gadget_id);
				Assert.Equal(Steps.Battle_002, TutorialManager.GetInstance.CurrentStep);
				TapThrough("tutorial_deckedit_005");
				Started.Until(() => !UI.IsActive, "the tutorial ends");
			}
		}

		/// <summary>
		/// The result screen's panel (its DropController calls DoRankUp on a level rise), in a scene
		/// of its own over MainScene, once the tutorial is back at an unfinished step (as after a
		/// tutorial battle).
		/// </summary>
		[Fact]
		public void RankUpPanelShowsTheRiseWithTheRankUpDialogUntilOK()
		{
			using (new Started())
			{
				Started.ToMainScene();
				PlayerPrefsHelper.SetTutorialStep((int)Steps.DeckEdit);
				UnityEngine.SceneManagement.SceneManager.RegisterScene("RankUpPanel", typeof(RankUpController));
				UnityEngine.SceneManagement.SceneManager.LoadScene("RankUpPanel", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				EngineLoop.Step();
				var rankUp = (RankUpController)Resources.FindObjectsOfTypeAll(typeof(RankUpController))[0];
				Assert.False(rankUp.gameObject.activeSelf);

				rankUp.DoRankUp(1, 2);
				Assert.True(rankUp.gameObject.activeSelf);
				Assert.Equal("2", rankUp.Level_Now.text);
				Assert.Equal("52", rankUp.Stamina_Now.text);
				Assert.Equal(rankUp._up_param_color, rankUp.Stamina_Now.color);
				TapThrough("tutorial_rankup_001");
				Started.Until(() => !UI.IsActive, "the dialog closes");

				Assert.True(rankUp.gameObject.activeSelf);
				rankUp.OnTap_OK();
				Started.Until(() => !rankUp.gameObject.activeSelf, "the panel hides");
			}
		}

		/// <summary>Taps the screen's centre (as the Player's script does) every 0.4 s until the condition holds.</summary>
		static void TapUntil(System.Func<bool> condition, string what)
		{
			Started.Until(() =>
			{
				Player.Program.Run("tap");
				EngineLoop.RunSeconds(0.4f);
				return condition();
			}, what, 100);
		}

		/// <summary>
		/// A new player's first run, by input only: the first download's slideshow leads into the
		/// first battle tutorial, whose dialogs are tapped through (no tap over them reaches the
		/// hero), the move ends when the hero reaches the stage's point, the dodge by a swipe, the
		/// attack when the first enemy dies; the enemy behind the door then comes for the skill, whose
		/// button the tutorial points at, and its death wins the battle.
		/// </summary>
		[Fact]
		public void FirstBattleTutorialIsPlayedByInputFromTheFirstDownloadToItsWin()
		{
			using (new Started())
			{
				Started.TapToStart(Steps.Download_01);
				Started.Until(() =>
				{
					AssetBundleSceneController bundles = Started.Find<AssetBundleSceneController>();
					if (bundles != null && bundles.ADVController.isActiveAndEnabled)
						bundles.ADVController.OnTap_Next();
					return BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle;
				}, "the tutorial's battle", 30000);
				Assert.Equal(1010001, WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
				EntityCommandController commands = PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController;
				BattleTutorialManager tutorial = BattleTutorialManager.GetInstance;

				foreach (string key in new[] { "intro_001", "intro_002", "intro_003", "intro_004", "intro_005", "move_001", "move_002" })
				{
					TapThrough("tutorial_battle001_" + key);
					Assert.False(commands.HasCommand);
				}
				Player.Program.Run("drag 667 375 667 575 1");
				TapThrough("tutorial_battle001_move_003");
				TapThrough("tutorial_battle001_swipe_001");
				Player.Program.Run("drag 400 300 800 300 0.1");
				TapThrough("tutorial_battle001_swipe_002");
				for (int i = 1; i <= 3; i++)
					TapThrough("tutorial_battle001_attack_00" + i);
				TapUntil(() => UI.CurrentDialog != null, "the first enemy's death");
				Assert.Equal(BattleTutorialManager.Actions.Attack, tutorial.GetCurrentAction());
				TapThrough("tutorial_battle001_attack_004");
				TapUntil(() => UI.TapTarget != null, "the skill button is pointed at");
				Player.Program.Run("tap");
				EngineLoop.Step();
				Assert.True(PlayerManager.GetInstance.MyPlayer.Entity.SkillController.IsInSkill);
				TapThrough("tutorial_battle001_skill_002");
				TapThrough("tutorial_battle001_skill_003");
				TapUntil(() => BattlePhaseManager.GetInstance.CurrentState == BattlePhaseManager.States.OutroWin, "the win");
				Started.Until(() => WorldManager.NextScene == "BattleResultScene", "the result");
				Assert.Equal(Steps.Download_02, TutorialManager.GetInstance.CurrentStep);
			}
		}

		/// <summary>
		/// The second battle tutorial (scenes loaded after the first, the event system kept from
		/// BaseScene): the taps on its dialogs reach no hero; it points at the input mode button, and
		/// the tap switches the mode.
		/// </summary>
		[Fact]
		public void SecondBattleTutorialsTapReachesTheInputModeButton()
		{
			using (new Started())
			{
				Started.TapToStart(Steps.Battle_002);
				Started.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, "the tutorial's battle", 20000);
				Assert.Equal(1010002, WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
				BattleGameManager.PlayerInputTypes mode = BattleGameManager.GetInstance.CurrentInputType;

				TapThrough("tutorial_battle002_input_001");
				Assert.False(PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController.HasCommand);
				Started.Until(() => UI.TapTarget == BattleUIController.GetInstance.InputModeContainer, "the input mode button is pointed at");
				TapThrough("tutorial_battle002_input_002");
				Assert.NotEqual(mode, BattleGameManager.GetInstance.CurrentInputType);
				TapThrough("tutorial_battle002_input_003");
			}
		}

		/// <summary>
		/// The third battle tutorial: after its input dialogs, the boss comes when the hero walks near
		/// its place (the stage's level graph), with the boss movie (the GameMovie phase, the level
		/// graph paused meanwhile and resumed) and its cut-in; then the boss dialogs.
		/// </summary>
		[Fact]
		public void ThirdBattleTutorialsBossComesWithItsMovieWhenTheHeroWalksNear()
		{
			using (new Started())
			{
				Started.TapToStart(Steps.Battle_003);
				Started.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, "the tutorial's battle", 20000);
				for (int i = 1; i <= 3; i++)
					TapThrough("tutorial_battle003_input_00" + i);
				Assert.Empty(EnemyManager.GetInstance.EssentialEnemies);
				bool movie = false, cutIn = false;
				EngineLoop.OnFrameEnd += () =>
				{
					movie |= BattlePhaseManager.GetInstance.CurrentState == BattlePhaseManager.States.GameMovie;
					cutIn |= BattleCutInManager.GetInstance.BossCutIn.IsPlaying;
				};
				Started.Until(() =>
				{
					Player.Program.Run("drag 667 375 667 575 1");
					return movie;
				}, "the boss movie", 10);
				TapThrough("tutorial_battle003_boss_001");
				Assert.True(cutIn);
				Assert.Single(EnemyManager.GetInstance.EssentialEnemies);
			}
		}
	}
}
