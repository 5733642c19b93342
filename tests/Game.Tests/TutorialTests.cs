using System.Linq;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;
using Steps = TutorialManager.TutorialSteps;

namespace Game.Tests
{
	/// <summary>
	/// The tutorials (jobs 22, 33, 44): each dialog waits for a tap, and a tap on a pointed target
	/// reaches it. The new user's first deck slot holds card 1001 with gadget 2001 (character level
	/// 1: one gadget place).
	/// </summary>
	public class TutorialTests
	{
		static TutorialUIController UI
		{
			get { return TutorialUIController.GetInstance; }
		}

		/// <summary>Runs until the dialog of that key is shown, then taps.</summary>
		static void TapThrough(string contentKey)
		{
			Started.Until(() => UI.CurrentDialog != null && UI.CurrentDialog.ContentKey == contentKey, contentKey + " is shown");
			Input.Tap(Vector2.zero);
			EngineLoop.Step();
		}

		[Fact]
		public void DeckEditTutorialLeadsToTheDeckEditorThenMovesToTheNextStep()
		{
			using (new Started())
			{
				Started.ToMainScene(Steps.DeckEdit);
				TapThrough("tutorial_deckedit_001");
				Started.Shown<MainUI_CardMenuController>(Menu.CardMenu);
				Started.Until(() => UI.TapTarget != null, "the deck edit button is pointed at");
				Input.Tap(Vector2.zero);
				Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);

				// The slot has its gadget: straight to the outro, the step being finished first.
				Started.Until(() => UI.CurrentDialog != null, "the outro is shown");
				Assert.Equal(Steps.Battle_002, TutorialManager.GetInstance.CurrentStep);
				TapThrough("tutorial_deckedit_004");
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

		[Fact]
		public void DeckEditTutorialEquipsAGadgetOnAFirstSlotWithoutOne()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				// The first slot's gadget is taken off, on both sides; then the step is replayed.
				WebModelData.GetInstance.UserInfos.CurrentDeck.characters[0].gadget_id.Clear();
				game.Server.EditUser(WebModelData.GetInstance.UserInfos.view_id, state => state["deck"].AsArray()[0]["characters"].AsArray()[0]["gadget_id"].AsArray().Clear());
				PlayerPrefsHelper.SetTutorialStep((int)Steps.DeckEdit);
				Started.Find<SubTutorial_DeckEdit>().TryStartProcess();

				TapThrough("tutorial_deckedit_001");
				Started.Until(() => UI.TapTarget != null, "the deck edit button is pointed at");
				Input.Tap(Vector2.zero);
				var edition = Started.Shown<MainUI_DeckEditionController>(Menu.DeckEdition);
				Started.Until(() => UI.TapTarget == edition.DeckEntries[0].Characters[0].SubCardEntryHolders[0], "the first gadget place is pointed at");
				Input.Tap(Vector2.zero);
				TapThrough("tutorial_deckedit_002");
				Started.Until(() => UI.TapTarget != null && UI.TapTarget.GetComponent<UnityEngine.UI.Button>() != null, "the confirm button is pointed at");
				Input.Tap(Vector2.zero);

				TapThrough("tutorial_deckedit_004");
				Assert.Single(WebModelData.GetInstance.UserInfos.CurrentDeck.characters[0].gadget_id);
				Assert.Equal(Steps.Battle_002, TutorialManager.GetInstance.CurrentStep);
			}
		}

		/// <summary>
		/// The first battle tutorial, started from the bundle scene: the move and the attack end when
		/// reported done (as the level design's SetTutorialStepCleared reports them), the dodge when
		/// the hero has dodged.
		/// </summary>
		[Fact]
		public void FirstBattleTutorialAdvancesAsItsActionsComplete()
		{
			using (new Started())
			{
				// Battle_001 follows the downloads: the bundle scene starts its quest.
				Started.TapToStart(Steps.Battle_001);
				Started.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, "the tutorial's battle", 20000);
				Assert.Equal(1010001, WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
				EntityAbilityController abilities = PlayerManager.GetInstance.MyPlayer.Entity.AbilityController;
				BattleTutorialManager tutorial = BattleTutorialManager.GetInstance;

				for (int i = 1; i <= 5; i++)
					TapThrough("tutorial_battle001_intro_00" + i);
				TapThrough("tutorial_battle001_move_001");
				TapThrough("tutorial_battle001_move_002");
				Started.Until(() => tutorial.GetCurrentAction() == BattleTutorialManager.Actions.Move, "the move is taught");
				tutorial.SetActionCompleted(BattleTutorialManager.Actions.Move);
				TapThrough("tutorial_battle001_move_003");
				TapThrough("tutorial_battle001_swipe_001");
				Started.Until(() => tutorial.GetCurrentAction() == BattleTutorialManager.Actions.Swipe, "the dodge is taught");
				Assert.False(abilities.CanAttack);

				// A swipe on the battle's input panel, as a finger makes it, dodges.
				Input.PointerDown(new Vector2(400, 300));
				EngineLoop.Step();
				Input.PointerMove(new Vector2(800, 300));
				EngineLoop.Step();
				Input.PointerUp(new Vector2(800, 300));
				EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
				Started.Until(() => hero.DodgeController.IsDodging, "the dodge");
				// The engine's part: the model's swipe animation ends.
				new AnimatorSwipeActionBehaviour().OnStateMachineExit(hero.ModelLoader.ModelInfos.Animator, 0);
				TapThrough("tutorial_battle001_swipe_002");
				for (int i = 1; i <= 3; i++)
					TapThrough("tutorial_battle001_attack_00" + i);
				Started.Until(() => tutorial.GetCurrentAction() == BattleTutorialManager.Actions.Attack, "the attack is taught");
				tutorial.SetActionCompleted(BattleTutorialManager.Actions.Attack);
				TapThrough("tutorial_battle001_attack_004");
				Started.Until(() => tutorial.GetCurrentAction() == BattleTutorialManager.Actions.Skill, "the skill is taught");
				Assert.True(abilities.CanAttack && abilities.CanMove);
			}
		}
		/// <summary>The second battle tutorial points at the input mode button; the tap switches the mode.</summary>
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
				Started.Until(() => UI.TapTarget == BattleUIController.GetInstance.InputModeContainer, "the input mode button is pointed at");
				TapThrough("tutorial_battle002_input_002");
				Assert.NotEqual(mode, BattleGameManager.GetInstance.CurrentInputType);
				TapThrough("tutorial_battle002_input_003");
			}
		}
	}
}
