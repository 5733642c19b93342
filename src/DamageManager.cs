using UnityEngine;

/// <summary>
/// Applies what hits and effects do to characters: damage, heal, SP, POISE, stuns and status
/// effects. Each change is decided by one client, the one controlling the attacker (or the target
/// when there is no attacker): it is applied there and sent to the others, by the target's view
/// ("Receive") when the target is this client's, else by the attacker's view ("Do").
/// </summary>
public class DamageManager : SimpleSingleton<DamageManager>
{
	#region Constants
	/// <summary>
	/// Damage of a critical hit, and of a guarded one, against a plain hit's
	/// </summary>
	public const float CriticalHitFactor = 1.5f;
	public const float GuardedHitFactor = 0.5f;

	/// <summary>
	/// Seconds both characters' animations stand still on a hit
	/// </summary>
	public const float HitStopMotion = 0.05f;
	#endregion

	#region Damage
	/// <summary>
	/// The damage of a hit: attacker's ATK times the attack's factor (and the skill damage factor
	/// for a skill), less half the target's DEF, at least 1; then times the attacker's killer
	/// ratios and divided by the target's resistance ratios for each other's element and type;
	/// then times the critical and guard factors.
	/// </summary>
	public int GetDamage(EntityController from, EntityController to, float damageFactor, bool isSkill, bool isCriticalHit, bool isGuarded)
	{
		EntityCharacteristicsController attacker = from.CharacteristicsController;
		EntityCharacteristicsController target = to.CharacteristicsController;

		float attack = attacker.ATK * damageFactor;
		if (isSkill)
		{
			attack *= attacker.factor_SkillDamage;
		}
		float damage = Mathf.Max(1f, attack - target.DEF * 0.5f);

		damage *= attacker.KillerRatio * attacker.GetKillerRatioForElement(to.Element) * attacker.GetKillerRatioForType(GetCardType(to));
		float resistance = target.ResistanceRatio * target.GetResistanceRatioForElement(from.Element) * target.GetResistanceRatioForType(GetCardType(from));
		damage /= Mathf.Max(0.01f, resistance);

		if (isCriticalHit)
		{
			damage *= CriticalHitFactor;
		}
		if (isGuarded)
		{
			damage *= GuardedHitFactor;
		}

		return Mathf.Max(1, Mathf.RoundToInt(damage));
	}

	/// <summary>
	/// A hit: rolls the critical on the attacker's CRIT_RATE (percent), computes the damage and
	/// applies it, with the hit FX and a short stop motion
	/// </summary>
	public void DoDamage(EntityController from, EntityController to, float damageFactor, bool isSkill, bool isSmashAttack)
	{
		if (from == null || !IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		bool isCriticalHit = Random.Range(0, 100) < from.CharacteristicsController.CRIT_RATE;
		bool isGuarded = to.CharacteristicsController.IsInGuard;
		int damage = GetDamage(from, to, damageFactor, isSkill, isCriticalHit, isGuarded);

		DoDirectDamage(from, to, damage, isCriticalHit, isGuarded, isSmashAttack);

		LaunchHitFX(to, isGuarded ? BattleFXManager.CommonFXTypes.GuardHit : isCriticalHit ? BattleFXManager.CommonFXTypes.DefaultHitCritical : BattleFXManager.CommonFXTypes.DefaultHitNormal);
		from.AnimationController.DoStopMotion(HitStopMotion);
		to.AnimationController.DoStopMotion(HitStopMotion);
	}

	/// <summary>
	/// Takes that damage from the target's HP as it is
	/// </summary>
	public void DoDirectDamage(EntityController from, EntityController to, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		to.CharacteristicsController.SubHP(from, damage, isCriticalHit, isGuarded, isSmashAttack);
		if (from != null)
		{
			from.CharacteristicsController.OnDoDirectDamage(damage);
		}

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveDamage(from, damage, isCriticalHit, isGuarded, isSmashAttack);
		}
		else
		{
			from.NetworkController.SendAction_DoDamage(damage, isCriticalHit, isGuarded, isSmashAttack, to);
		}
	}
	#endregion

	#region Heal
	/// <summary>
	/// Gives HP back, times the target's heal factor
	/// </summary>
	public void DoHeal(EntityController from, EntityController to, int heal)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		heal = Mathf.RoundToInt(heal * to.CharacteristicsController.factor_Heal);
		to.CharacteristicsController.AddHP(heal);

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveHeal(from, heal);
		}
		else
		{
			from.NetworkController.SendAction_DoHeal(heal, to);
		}
	}
	#endregion

	#region SP
	public void DoSPDamage(EntityController from, EntityController to, int spDamage)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		to.CharacteristicsController.SubSP(spDamage);

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveSPDamage(from, spDamage);
		}
		else
		{
			from.NetworkController.SendAction_DoSPDamage(spDamage, to);
		}
	}

	public void DoSPHeal(EntityController from, EntityController to, int spHeal)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		to.CharacteristicsController.AddSP(spHeal);

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveSPHeal(from, spHeal);
		}
		else
		{
			from.NetworkController.SendAction_DoSPHeal(spHeal, to);
		}
	}
	#endregion

	#region POISE and stun
	/// <summary>
	/// Takes POISE away; a target left with none is knocked back along the direction (unless it
	/// guards)
	/// </summary>
	public void DoPoiseDamage(EntityController from, EntityController to, int poiseDamage, Vector3 direction, float knockbackForce)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid())
		{
			return;
		}

		to.CharacteristicsController.SubPOISE(poiseDamage);

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceivePoiseDamage(from, poiseDamage);
		}
		else
		{
			from.NetworkController.SendAction_DoPoiseDamage(poiseDamage, to);
		}

		if (to.CharacteristicsController.CurrPOISE <= 0 && to.KnockbackController != null)
		{
			EntityKnockbackController.KnockbackTypes knockbackType = to.KnockbackController.DoKnockback(direction, knockbackForce);
			SendStun(from, to, knockbackType, direction, knockbackForce);
		}
	}

	/// <summary>
	/// Knocks the target back (or off the screen) whatever its POISE
	/// </summary>
	public void DoStun(EntityController from, EntityController to, EntityKnockbackController.KnockbackTypes stunType, Vector3 direction, float knockbackForce)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid(false) || to.KnockbackController == null)
		{
			return;
		}

		to.KnockbackController.DoSpecificKnockback(stunType, direction, knockbackForce);
		SendStun(from, to, stunType, direction, knockbackForce);
	}

	private void SendStun(EntityController from, EntityController to, EntityKnockbackController.KnockbackTypes stunType, Vector3 direction, float knockbackForce)
	{
		if (stunType == EntityKnockbackController.KnockbackTypes.None)
		{
			return;
		}

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveStun(from, stunType, direction, knockbackForce);
		}
		else
		{
			from.NetworkController.SendAction_DoStun(stunType, direction, knockbackForce, to);
		}
	}
	#endregion

	#region Status effects
	/// <summary>
	/// Launches a timed passive effect on the target; the time is times the attacker's skill effect
	/// time factor
	/// </summary>
	public void DoStatusEffect(EntityController from, EntityController to, PassiveEffectData.PassiveEffects effectType, float effectTime, float tickTime, float effectValue)
	{
		if (!IsDecidedHere(from, to) || !to.IsValid() || to.PassiveController == null)
		{
			return;
		}

		if (from != null)
		{
			effectTime *= from.CharacteristicsController.factor_SkillEffectTime;
		}
		to.PassiveController.LaunchPassiveEffect(effectType, effectTime, tickTime, effectValue);

		if (IsSentByTarget(from, to))
		{
			to.NetworkController.SendAction_ReceiveStatusChange(from, effectType, effectTime, tickTime, effectValue);
		}
		else
		{
			from.NetworkController.SendAction_DoStatusChange(effectType, effectTime, tickTime, effectValue, to);
		}
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Whether this client decides: it controls the attacker, or the target when there is none
	/// </summary>
	private bool IsDecidedHere(EntityController from, EntityController to)
	{
		if (to == null)
		{
			return false;
		}
		EntityController decider = from != null ? from : to;
		return decider.NetworkController.IsLocallyControlled;
	}

	private bool IsSentByTarget(EntityController from, EntityController to)
	{
		return from == null || to.NetworkController.IsMine;
	}

	private static ApiConstants.CardTypes GetCardType(EntityController entity)
	{
		if (entity.ModelCharacter != null && entity.ModelCharacter.MasterCard != null)
		{
			return (ApiConstants.CardTypes)entity.ModelCharacter.MasterCard.type_id;
		}
		return ApiConstants.CardTypes.None;
	}

	private void LaunchHitFX(EntityController to, BattleFXManager.CommonFXTypes fxType)
	{
		if (to.FXController != null && ASingleton<BattleFXManager>.HasInstance())
		{
			AFXController fx = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(fxType);
			if (fx != null)
			{
				to.FXController.LaunchFX(fx, ModelBoneAttacher.Bones.Pivot);
			}
		}
	}
	#endregion
}
