using System.Linq;
using UnityEngine;
using Xunit;
using Actions = EntityCommandController.PlayerActions;

namespace Game.Tests
{
	/// <summary>
	/// Battle entities (jobs 36, 38, 39) in quest 101's battle, as the loaders built them: the hero
	/// under player input, the enemies under AI, their models' clips ending their actions (the
	/// dodge: 0.5 s, another action allowed from 0.3 s, ended at 0.45 s).
	/// </summary>
	public class EntityTests
	{
		static void ToBattle()
		{
			Started.ToMainScene();
			BattleFlowTests.Launch(false);
			BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
		}

		static Actions[] Queue(EntityCommandController commands)
		{
			return commands.Commands.Select(c => c.playerAction).ToArray();
		}

		static AEntityCommand.CommandParameters Toward(Vector3 direction)
		{
			return new AEntityCommand.CommandParameters { Vector3Param = direction };
		}

		[Fact]
		public void AnEnemyDiesWhenItsHPReachesZeroAndIsUnspawnedAfterwards()
		{
			using (new Started())
			{
				ToBattle();
				AEntityContainer enemy = EnemyManager.GetInstance.EssentialEnemies[0];
				EntityController entity = enemy.Entity;
				int unspawned = 0;
				entity.DeathController.OnUnspawn += () => unspawned++;

				entity.CharacteristicsController.SubHP(PlayerManager.GetInstance.MyPlayer.Entity, entity.CharacteristicsController.MaxHP - 1, false, false, false);
				Assert.False(entity.DeathController.IsDead);
				entity.CharacteristicsController.SubHP(PlayerManager.GetInstance.MyPlayer.Entity, 5, false, false, false);
				Assert.True(entity.DeathController.IsDead);
				Assert.False(entity.CanExecuteAction());
				Assert.Equal(EntityContainer_Input.InputTypes.None, enemy.Input.InputType);

				EngineLoop.RunSeconds(1f);
				Assert.Equal(0, unspawned);
				EngineLoop.RunSeconds(1.5f);
				Assert.Equal(1, unspawned);
			}
		}

		[Fact]
		public void QueuedCommandsWaitInPriorityOrderAndExpireAfterTheirBuffer()
		{
			using (new Started())
			{
				ToBattle();
				EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
				EntityCommandController commands = PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController;
				commands.AddCommand(Actions.Dodge, Toward(Vector3.right));
				EngineLoop.Step();
				Assert.True(hero.DodgeController.IsDodging);

				// Behind the running dodge, a skill goes before an attack queued earlier.
				commands.AddCommand(Actions.Attack);
				commands.AddCommand(Actions.Skill);
				Assert.Equal(new[] { Actions.Dodge, Actions.Skill, Actions.Attack }, Queue(commands));

				// A skill waits 0.25 s, an attack 0.5 s: the attack cuts in once the dodge allows it.
				EngineLoop.RunSeconds(0.27f);
				Assert.Equal(new[] { Actions.Dodge, Actions.Attack }, Queue(commands));
				EngineLoop.RunSeconds(0.08f);
				Assert.Equal(new[] { Actions.Attack }, Queue(commands));
				Assert.False(hero.DodgeController.IsDodging);
				Assert.Equal(EntityAttackController.AttackStates.Attack, hero.AttackController.State);

				Started.Until(() => !commands.HasCommand, "the attack's clip ends it", 60);
			}
		}

		[Fact]
		public void AGuardCutsInOnceTheDodgeAllowsItAndStopsKnockbacks()
		{
			using (new Started())
			{
				ToBattle();
				EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
				EntityCommandController commands = PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController;
				commands.AddCommand(Actions.Dodge, Toward(Vector3.right));
				EngineLoop.Step();
				Assert.True(Vector3.Angle(Vector3.right, hero.LocalTransform.forward) < 1f);

				// Until the animation allows it, the guard waits behind the dodge.
				commands.AddCommand(Actions.Guard, Toward(Vector3.back));
				EngineLoop.RunSeconds(0.25f);
				Assert.True(hero.DodgeController.IsDodging);
				EngineLoop.RunSeconds(0.1f);
				Assert.False(hero.DodgeController.IsDodging);
				Assert.True(hero.GuardController.IsGuarding);
				Assert.True(Vector3.Angle(Vector3.back, hero.LocalTransform.forward) < 1f);

				Assert.Equal(EntityKnockbackController.KnockbackTypes.None, hero.KnockbackController.DoKnockback(Vector3.left, 1f));
				Assert.False(hero.KnockbackController.IsInKnockback);

				// The swipe's clip ends the guard.
				EngineLoop.RunSeconds(0.15f);
				Assert.False(hero.GuardController.IsGuarding);
				Assert.False(commands.HasCommand);
				Assert.Equal(EntityKnockbackController.KnockbackTypes.Knockback, hero.KnockbackController.DoKnockback(Vector3.left, 1f));
			}
		}
	}
}
