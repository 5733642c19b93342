using System.Linq;
using NodeCanvas.StateMachines;
using UnityEngine;
using Xunit;
using Actions = EntityCommandController.PlayerActions;

namespace Game.Tests
{
	/// <summary>
	/// Combos, charges, hits, skills, passive effects and the graph tasks (jobs 38-40), in quest
	/// 101's battle: my hero (card 1001, ATK 50) against an enemy 5001 (DEF 10, POISE 10), with the
	/// models as the bundles hold them: the hero's combo of three strikes (damage x1, x1, x1.5;
	/// poise 4, 4, 10) through the box hitbox in front, its charge of a level a second, whose third
	/// level smashes (x3) all around. The level graphs are built here.
	/// </summary>
	public class CombatTests
	{
		static EntityController hero, enemy;

		static EntityCommandController Commands
		{
			get { return PlayerManager.GetInstance.MyPlayer.Input.Input.CommandController; }
		}

		static void ToBattle()
		{
			Started.ToMainScene();
			BattleFlowTests.Launch(false);
			BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
			// Past the second of invincibility a spawn gives.
			EngineLoop.RunSeconds(1.5f);
			hero = PlayerManager.GetInstance.MyPlayer.Entity;
			enemy = EnemyManager.GetInstance.EssentialEnemies[0].Entity;
			hero.ModelCharacter.critical_rate = 0;
			// Out of the enemies' reach: their behaviour trees walk to a hero within 20.
			hero.WarpToPosition(hero.LocalTransform.position + Vector3.back * 30f, Vector3.forward);
		}

		/// <summary>The enemy, its AI off, stands just in front of my hero, facing it.</summary>
		static void FaceOff()
		{
			enemy.Container.Input.SetAsInputType(EntityContainer_Input.InputTypes.None);
			enemy.WarpToPosition(hero.LocalTransform.position + hero.LocalTransform.forward * 1.2f, -hero.LocalTransform.forward);
			EngineLoop.Step();
		}

		/// <summary>My hero taps attack; the step's clip strikes and ends the command.</summary>
		static void Strike()
		{
			Commands.AddCommand(Actions.Attack);
			EngineLoop.Step();
			Started.Until(() => !Commands.HasCommand, "the strike's clip ends it", 60);
		}

		[Fact]
		public void TapsInTheComboWindowRunTheComboToItsCountUntilItResets()
		{
			using (new Started())
			{
				ToBattle();
				for (int step = 0; step < 3; step++)
				{
					Commands.AddCommand(Actions.Attack);
					EngineLoop.Step();
					Assert.Equal(step, hero.AnimationController.Animator.GetInteger("AttackIndex"));
					Assert.Equal(EntityAttackController.AttackStates.Attack, hero.AttackController.State);
					Assert.True(hero.AnimationController.Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack_Combo_0" + (step + 1)));
					Started.Until(() => !Commands.HasCommand, "the step's clip ends it", 60);
				}

				// Past the holder's count of 3 a tap fails until the clip goes back to locomotion,
				// which resets the combo.
				Commands.AddCommand(Actions.Attack);
				EngineLoop.Step();
				Assert.False(Commands.HasCommand);
				Assert.Equal(2, hero.AnimationController.Animator.GetInteger("AttackIndex"));
				EngineLoop.RunSeconds(0.3f);
				Commands.AddCommand(Actions.Attack);
				EngineLoop.Step();
				Assert.Equal(0, hero.AnimationController.Animator.GetInteger("AttackIndex"));
			}
		}

		[Fact]
		public void AChargeRisesALevelAfterTheModelsTimeAndItsReleaseAttacks()
		{
			using (new Started())
			{
				ToBattle();
				Commands.AddCommand(Actions.Charge);
				EngineLoop.Step();
				Assert.Equal(1, hero.ChargeController.ChargeLevel);

				EngineLoop.RunSeconds(0.9f);
				Assert.Equal(1, hero.ChargeController.ChargeLevel);
				EngineLoop.RunSeconds(0.2f);
				Assert.Equal(2, hero.ChargeController.ChargeLevel);
				Assert.Equal(2f, hero.AnimationController.Animator.GetFloat("ChargeLevel"));

				Commands.AddCommand(Actions.ReleaseCharge);
				EngineLoop.Step();
				Assert.False(hero.ChargeController.IsCharging);
				Assert.Equal(EntityAttackController.AttackStates.Attack, hero.AttackController.State);
				Assert.True(hero.AnimationController.Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack_Charge_02"));
			}
		}

		[Fact]
		public void EachStrikeLowersTheTargetsHPByTheFormulaOnceAndTheComboBreaksItsPoiseIntoAKnockback()
		{
			using (new Started())
			{
				ToBattle();
				FaceOff();
				EntityCharacteristicsController target = enemy.CharacteristicsController;
				int strike = Mathf.RoundToInt(hero.CharacteristicsController.ATK * 1f - target.DEF * 0.5f);
				int final = Mathf.RoundToInt(hero.CharacteristicsController.ATK * 1.5f - target.DEF * 0.5f);

				Strike();
				Assert.Equal(target.MaxHP - strike, target.CurrHP);
				Assert.False(enemy.KnockbackController.IsInKnockback);
				Strike();
				Assert.Equal(target.MaxHP - 2 * strike, target.CurrHP);
				Strike();
				Assert.Equal(target.MaxHP - 2 * strike - final, target.CurrHP);
				Assert.True(enemy.KnockbackController.IsInKnockback);
			}
		}

		[Fact]
		public void AFullChargeSmashesAnEnemyToDeathAndSendsItFlying()
		{
			using (new Started())
			{
				ToBattle();
				FaceOff();
				enemy.CharacteristicsController.SubHP(hero, enemy.CharacteristicsController.MaxHP - 1, false, false, false);
				Commands.AddCommand(Actions.Charge);
				Started.Until(() => hero.ChargeController.ChargeLevel == 3, "the third charge level", 200);
				Commands.AddCommand(Actions.ReleaseCharge);
				Started.Until(() => enemy.DeathController.IsDead, "the release's clip strikes", 60);

				Assert.Equal(0, enemy.CharacteristicsController.CurrHP);
				Assert.True(Vector3.Dot(enemy.CharacteristicsController.LastSmashDamageDirection, hero.LocalTransform.forward) > 0.9f);
				Assert.True(enemy.KnockbackController.IsFlying);
			}
		}

		[Fact]
		public void ASkillTakesItsSPAndMakesTheUserInvincibleUntilItEnds()
		{
			using (new Started())
			{
				ToBattle();
				EntityCharacteristicsController stats = hero.CharacteristicsController;
				SkillTimer skill = hero.SkillController.GetSkillForIndex(0);
				int sp = stats.CurrSP;

				PlayerManager.GetInstance.MyPlayer.Input.Input.DoSkill(0, skill.SkillData.AnimationID, false);
				EngineLoop.Step();

				Assert.Equal(sp - skill.SP, stats.CurrSP);
				Assert.True(hero.SkillController.IsInSkill);
				Assert.True(stats.IsInvincible);
				// The skill's clip ends it.
				EngineLoop.RunSeconds(1f);
				Assert.False(hero.SkillController.IsInSkill);
				Assert.False(stats.IsInvincible);
			}
		}

		[Fact]
		public void ATimedPoisonTicksEverySecondThenEnds()
		{
			using (new Started())
			{
				ToBattle();
				EntityCharacteristicsController target = enemy.CharacteristicsController;
				int tick = Mathf.RoundToInt(target.MaxHP * 0.1f);

				DamageManager.GetInstance.DoStatusEffect(hero, enemy, PassiveEffectData.PassiveEffects.Poison, 3f, 1f, 10f);
				// A poison does not stack: the second one is dropped.
				DamageManager.GetInstance.DoStatusEffect(hero, enemy, PassiveEffectData.PassiveEffects.Poison, 3f, 1f, 10f);
				EngineLoop.RunSeconds(1.5f);
				Assert.Equal(target.MaxHP - tick, target.CurrHP);
				Assert.True(enemy.PassiveController.HasEffect(PassiveEffectData.PassiveEffects.Poison));

				EngineLoop.RunSeconds(2f);
				Assert.Equal(target.MaxHP - 3 * tick, target.CurrHP);
				Assert.False(enemy.PassiveController.HasEffect(PassiveEffectData.PassiveEffects.Poison));
			}
		}

		[Fact]
		public void StatBonusesStackAndAreTakenBackWhenTheyEnd()
		{
			using (new Started())
			{
				ToBattle();
				int atk = hero.CharacteristicsController.ATK;
				DamageManager.GetInstance.DoStatusEffect(hero, hero, PassiveEffectData.PassiveEffects.PARAM_ATK_Up, 1f, 1f, 25f);
				DamageManager.GetInstance.DoStatusEffect(hero, hero, PassiveEffectData.PassiveEffects.PARAM_ATK_Up, 2f, 1f, 25f);
				Assert.Equal(Mathf.RoundToInt(atk * 1.5f), hero.CharacteristicsController.ATK);

				EngineLoop.RunSeconds(1.5f);
				Assert.Equal(Mathf.RoundToInt(atk * 1.25f), hero.CharacteristicsController.ATK);
				EngineLoop.RunSeconds(1f);
				Assert.Equal(atk, hero.CharacteristicsController.ATK);
			}
		}

		/// <summary>
		/// The enemies run their models' behaviour trees (ModelInfos.BVRTree): from their spawn points
		/// 10 away they walk to my hero, who stands still, and queue their attacks until its HP is gone.
		/// </summary>
		[Fact]
		public void TheEnemiesAIWalksToTheStillHeroAndKillsIt()
		{
			using (new Started())
			{
				Started.ToMainScene();
				BattleFlowTests.Launch(false);
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				hero = PlayerManager.GetInstance.MyPlayer.Entity;
				enemy = EnemyManager.GetInstance.EssentialEnemies[0].Entity;
				Started.Until(() => hero.DeathController.IsDead, "my hero's death", 60 * 60);

				Assert.Equal(0, hero.CharacteristicsController.CurrHP);
				Assert.True(Vector3.Distance(hero.LocalTransform.position, enemy.LocalTransform.position) < 2f);
			}
		}

		[Fact]
		public void ALevelGraphUnlocksItsDoorWhenMyPlayerComesInRange()
		{
			using (new Started())
			{
				ToBattle();
				// The level graph: when my player comes within 3 of the point, unlock the door.
				var door = new GameObject("Door").AddComponent<WallElement>();
				door.Lock();
				var point = new GameObject("Point").transform;
				point.position = hero.LocalTransform.position + Vector3.forward * 10f;
				var level = new GameObject("LevelGraph").AddComponent<FSMOwner>();
				level.tasks.Add(new IsPlayerInRange { Target = point, Range = 3f });
				level.tasks.Add(new UnlockDoor { Door = door.transform });
				level.StartBehaviour();

				EngineLoop.RunSeconds(0.5f);
				Assert.True(door.IsLocked);

				hero.WarpToPosition(point.position + Vector3.right, Vector3.forward);
				EngineLoop.RunSeconds(0.5f);
				Assert.False(door.IsLocked);
			}
		}

		[Fact]
		public void ALevelGraphSpawnsTheEnemyOfEachPointUnderItsTransformThere()
		{
			using (new Started())
			{
				ToBattle();
				int enemies = EnemyManager.GetInstance.EssentialEnemies.Count;
				var wave = new GameObject("Wave").transform;
				var point = new GameObject("SpawnPoint").AddComponent<SpawnPoint_Enemy>();
				point.transform.SetParent(wave);
				point.transform.position = hero.LocalTransform.position + Vector3.forward * 25f;
				point.ModelId = 5001;
				point.SpawnOnInit = false;
				var level = new GameObject("LevelGraph").AddComponent<FSMOwner>();
				level.tasks.Add(new ExecuteSpawn { SpawnPoint = wave });
				level.StartBehaviour();

				Started.Until(() => EnemyManager.GetInstance.EssentialEnemies.Count > enemies, "the spawn");
				EngineLoop.RunSeconds(0.5f);
				Assert.Equal(enemies + 1, EnemyManager.GetInstance.EssentialEnemies.Count);
				Assert.Same(point.Enemy, EnemyManager.GetInstance.EssentialEnemies.Last());
				Assert.True(Vector3.Distance(point.transform.position, point.Enemy.Entity.LocalTransform.position) < 0.1f);
			}
		}

		/// <summary>
		/// An enemy's tree walks it to my hero only while it sees the hero: a wall put up between
		/// them as the stage loads holds the enemies at their spawn points until it is taken away.
		/// </summary>
		[Fact]
		public void TheEnemiesWaitBehindAWallUntilTheySeeTheHero()
		{
			using (new Started())
			{
				Started.ToMainScene();
				BattleFlowTests.Launch(false);
				Started.Until(() => BattleMapLoader.HasInstance() && BattleMapLoader.GetInstance.IsLoaded, "the stage");
				var wall = new GameObject("Wall").AddComponent<BoxCollider>();
				wall.transform.position = new Vector3(0f, 1f, 5f);
				wall.size = new Vector3(20f, 4f, 0.5f);
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				EngineLoop.RunSeconds(2f);
				enemy = EnemyManager.GetInstance.EssentialEnemies[0].Entity;
				Vector3 spawn = enemy.LocalTransform.position;
				EngineLoop.RunSeconds(1f);
				Assert.Equal(spawn, enemy.LocalTransform.position);

				wall.gameObject.SetActive(false);
				EngineLoop.RunSeconds(1f);
				Assert.True(enemy.LocalTransform.position.z < spawn.z - 1f);
			}
		}
	}
}
