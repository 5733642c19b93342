using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Battle input (job 38) through the engine's Input as the Player's script drives it: BaseScene's
	/// InputManager, the EntityInput_Player of the player's entity, its command queue and the debug
	/// overlay that lists the queue (on in the scene table's BattleUIDebugScene).
	/// </summary>
	public class InputTests
	{
		[Fact]
		public void ATapQueuesAnAttackAndADragQueuesMovesBehindIt()
		{
			using (new Started())
			{
				Started.ToMainScene();
				WebModelData.GetInstance.CurrentQuestModel.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(101);
				Started.OpenMenu<MainUI_DeckSelectionController>(UIMenuDefinitions.Menu.DeckSelection).OnTap_LaunchQuest();
				Started.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, "the Battle phase", 20000);
				EntityCommandController commands = PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController;
				var overlay = new List<string>();
				EngineLoop.OnFrameEnd += () => overlay.Add(BattleDebugUIController.GetInstance.CommandString);

				// Manual mode: a tap attacks, in progress until its animation's events end it.
				Player.Program.Run("tap 667 375");
				EngineLoop.Step();
				Assert.IsType<EntityAttackCommand>(commands.CurrentCommand.EntityCommand);
				Assert.StartsWith("0\tAttack\t\tInProgress", overlay[overlay.Count - 1]);

				// A drag of 200 px (3.2 cm at 160 dpi) moves each frame: queued behind the attack.
				Player.Program.Drag(new Vector2(667, 375), new Vector2(667, 575), 0.5f);
				Assert.Contains(overlay, shown => shown.Contains("1\tMove\t\tNone"));
				// The attack's clip has ended it; moves are not buffered: once the finger is up, the last
				// one is dropped.
				EngineLoop.Step();
				Assert.False(commands.HasCommand);
			}
		}

		/// <summary>
		/// A tap on the character panel (its image, bottom left) switches to the deck's next hero,
		/// standing where the first stood; the panel and a hero's fall pass over a fallen hero.
		/// </summary>
		[Fact]
		public void TheCharacterPanelSwitchesToTheNextLivingHero()
		{
			using (new Started())
			{
				Started.ToMainScene();
				BattleFlowTests.Launch(false);
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				EngineLoop.RunSeconds(1.5f);
				PlayerDeck deck = PlayerManager.GetInstance.MyDeck;
				Vector3 at = deck.ActivePlayer.Entity.LocalTransform.position;

				Player.Program.Run("tap 140 70");
				EngineLoop.Step();
				Assert.Same(deck.Players[1], PlayerManager.GetInstance.MyPlayer);
				Assert.Equal(at, PlayerManager.GetInstance.MyPlayer.Entity.LocalTransform.position);

				System.Action<int> becomes = slot => Started.Until(() => PlayerManager.GetInstance.MyPlayer == deck.Players[slot], "slot " + slot + " takes over");
				System.Action<int> tapTo = slot => Started.Until(() =>
				{
					Player.Program.Run("tap 140 70");
					EngineLoop.Step();
					return PlayerManager.GetInstance.MyPlayer == deck.Players[slot];
				}, "the panel's switch to slot " + slot, 300);
				deck.ActivePlayer.Entity.DeathController.SetDead(false, Vector3.zero);
				becomes(2);
				tapTo(0);
				tapTo(2);
				deck.ActivePlayer.Entity.DeathController.SetDead(false, Vector3.zero);
				becomes(0);
				Assert.False(deck.IsDead);
			}
		}
	}
}
