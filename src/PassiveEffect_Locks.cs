/// <summary>
/// Effects that take abilities away (or hide the character) while they run; the ability
/// controller counts the locks, so several effects may hold the same one.
/// </summary>
public abstract class APassiveEffect_Lock : APassiveEffect
{
	/// <summary>
	/// Lock runs once when the effect starts and Unlock once when it stops. Each subclass's Unlock
	/// calls the matching unlock for every lock its Lock took, in the same order, so that one
	/// effect's stop releases only the holds that effect added.
	/// </summary>
	protected abstract void Lock(EntityAbilityController abilities);
	protected abstract void Unlock(EntityAbilityController abilities);

	/// <summary>
	/// The owner's ability controller is read here and read again in OnStopEffect rather than kept,
	/// so both calls go to whatever Owner.AbilityController returns at that moment.
	/// </summary>
	protected override void OnStartEffect()
	{
		Lock(Owner.AbilityController);
	}

	protected override void OnStopEffect()
	{
		Unlock(Owner.AbilityController);
	}
}

public class PassiveEffect_LockSkill : APassiveEffect_Lock
{
	/// <summary>
	/// EffectType gives the same kind that PassiveEffectData.GetEffectTypeForId maps to this class,
	/// so the lookup and the instance agree.
	/// </summary>
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.LockSkill; } }
	protected override void Lock(EntityAbilityController abilities) { abilities.LockSkill(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockSkill(); }
}

public class PassiveEffect_LockAttack : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.LockAttack; } }
	protected override void Lock(EntityAbilityController abilities) { abilities.LockAttack(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockAttack(); }
}

public class PassiveEffect_LockMove : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.LockMove; } }
	protected override void Lock(EntityAbilityController abilities) { abilities.LockMove(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockMove(); }
}

public class PassiveEffect_LockDodge : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.LockDodge; } }
	protected override void Lock(EntityAbilityController abilities) { abilities.LockDodge(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockDodge(); }
}

public class PassiveEffect_LockCharacterSwitch : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.LockCharacterSwitch; } }
	/// <summary>
	/// The effect's name says CharacterSwitch while the controller's methods say SwitchCharacter;
	/// both refer to the same lock pair.
	/// </summary>
	protected override void Lock(EntityAbilityController abilities) { abilities.LockSwitchCharacter(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockSwitchCharacter(); }
}

/// <summary>
/// The character cannot pick targets by itself
/// </summary>
public class PassiveEffect_TargetDisable : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.TargetDisable; } }
	/// <summary>
	/// Only the character's own automatic target choice is held here; others can still target it,
	/// unlike Stealth.
	/// </summary>
	protected override void Lock(EntityAbilityController abilities) { abilities.LockAutoTarget(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnlockAutoTarget(); }
}

/// <summary>
/// Others' auto-targeting skips the character
/// </summary>
public class PassiveEffect_Stealth : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Stealth; } }
	/// <summary>
	/// Stealth is a set/unset pair rather than a lock pair, but it follows the same start and stop
	/// rule as the other effects.
	/// </summary>
	protected override void Lock(EntityAbilityController abilities) { abilities.SetStealth(); }
	protected override void Unlock(EntityAbilityController abilities) { abilities.UnsetStealth(); }
}

/// <summary>
/// No attack, move, dodge, guard or skill, with the stunned animation
/// </summary>
public class PassiveEffect_Stun : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Stun; } }

	/// <summary>
	/// Stun takes five locks at once, guard among them; none of the single-lock effects takes
	/// guard. The stunned flag goes to the animation controller, not to the ability controller.
	/// </summary>
	protected override void Lock(EntityAbilityController abilities)
	{
		abilities.LockAttack();
		abilities.LockMove();
		abilities.LockDodge();
		abilities.LockGuard();
		abilities.LockSkill();
		Owner.AnimationController.SetStunned(true);
	}

	/// <summary>
	/// Releases the same five locks as Lock, then clears the stunned flag.
	/// </summary>
	protected override void Unlock(EntityAbilityController abilities)
	{
		abilities.UnlockAttack();
		abilities.UnlockMove();
		abilities.UnlockDodge();
		abilities.UnlockGuard();
		abilities.UnlockSkill();
		Owner.AnimationController.SetStunned(false);
	}
}

/// <summary>
/// As a stun, but the animation stands still
/// </summary>
public class PassiveEffect_Freeze : APassiveEffect_Lock
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Freeze; } }

	/// <summary>
	/// Freeze takes the same five locks as Stun. Instead of the stunned flag, it sets the animation
	/// speed to 0, which holds the current pose.
	/// </summary>
	protected override void Lock(EntityAbilityController abilities)
	{
		abilities.LockAttack();
		abilities.LockMove();
		abilities.LockDodge();
		abilities.LockGuard();
		abilities.LockSkill();
		Owner.AnimationController.SetAnimSpeed(0f);
	}

	/// <summary>
	/// Releases the five locks and sets the animation speed to 1.
	/// </summary>
	protected override void Unlock(EntityAbilityController abilities)
	{
		abilities.UnlockAttack();
		abilities.UnlockMove();
		abilities.UnlockDodge();
		abilities.UnlockGuard();
		abilities.UnlockSkill();
		Owner.AnimationController.SetAnimSpeed(1f);
	}
}
