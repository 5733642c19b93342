using System;
using System.Collections.Generic;

/// <summary>
/// The kinds of passive effect, as the master data and the network send them (by number, so the
/// order is fixed), and the class that carries out each kind.
/// </summary>
public static class PassiveEffectData
{
	public enum PassiveEffects
	{
		PARAM_ATK_Up,
		PARAM_ATK_Down,
		PARAM_DEF_Up,
		PARAM_DEF_Down,
		Speed_Up,
		Speed_Down,
		Stealth,
		Burn,
		Poison,
		Freeze,
		Stun,
		LockSkill,
		LockAttack,
		LockMove,
		LockDodge,
		LockCharacterSwitch,
		TargetDisable,
		Regen,
		RegenSP,
	}

	/// <summary>
	/// The APassiveEffect class of each kind; a kind without one has no effect. The effect classes
	/// come with the battle.
	/// </summary>
	public static readonly Dictionary<PassiveEffects, Type> GetEffectTypeForId = new Dictionary<PassiveEffects, Type>();
}
