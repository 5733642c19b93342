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
	/// The APassiveEffect class of each kind; a kind without one has no effect.
	/// </summary>
	public static readonly Dictionary<PassiveEffects, Type> GetEffectTypeForId = new Dictionary<PassiveEffects, Type>()
	{
		{ PassiveEffects.PARAM_ATK_Up, typeof(PassiveEffect_ATK_Up) },
		{ PassiveEffects.PARAM_ATK_Down, typeof(PassiveEffect_ATK_Down) },
		{ PassiveEffects.PARAM_DEF_Up, typeof(PassiveEffect_DEF_Up) },
		{ PassiveEffects.PARAM_DEF_Down, typeof(PassiveEffect_DEF_Down) },
		{ PassiveEffects.Speed_Up, typeof(PassiveEffect_Speed_Up) },
		{ PassiveEffects.Speed_Down, typeof(PassiveEffect_Speed_Down) },
		{ PassiveEffects.Stealth, typeof(PassiveEffect_Stealth) },
		{ PassiveEffects.Burn, typeof(PassiveEffect_Burn) },
		{ PassiveEffects.Poison, typeof(PassiveEffect_Poison) },
		{ PassiveEffects.Freeze, typeof(PassiveEffect_Freeze) },
		{ PassiveEffects.Stun, typeof(PassiveEffect_Stun) },
		{ PassiveEffects.LockSkill, typeof(PassiveEffect_LockSkill) },
		{ PassiveEffects.LockAttack, typeof(PassiveEffect_LockAttack) },
		{ PassiveEffects.LockMove, typeof(PassiveEffect_LockMove) },
		{ PassiveEffects.LockDodge, typeof(PassiveEffect_LockDodge) },
		{ PassiveEffects.LockCharacterSwitch, typeof(PassiveEffect_LockCharacterSwitch) },
		{ PassiveEffects.TargetDisable, typeof(PassiveEffect_TargetDisable) },
		{ PassiveEffects.Regen, typeof(PassiveEffect_Regen) },
		{ PassiveEffects.RegenSP, typeof(PassiveEffect_RegenSP) },
	};

	/// <summary>
	/// Kinds of which a character may hold several at once, each counting down its own time (the
	/// bonuses add up); any other kind is not launched again while one runs.
	/// </summary>
	public static readonly List<PassiveEffects> StackableEffects = new List<PassiveEffects>()
	{
		PassiveEffects.PARAM_ATK_Up,
		PassiveEffects.PARAM_ATK_Down,
		PassiveEffects.PARAM_DEF_Up,
		PassiveEffects.PARAM_DEF_Down,
		PassiveEffects.Regen,
		PassiveEffects.RegenSP,
	};
}
