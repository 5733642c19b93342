using UnityEngine;

/// <summary>
/// Effects that act at each tick: EffectValue percent of the character's max HP (or SP), at least
/// 1. Every client runs the effect (it is sent to the others when launched), so a tick changes the
/// local copy only.
/// </summary>
public abstract class APassiveEffect_Tick : APassiveEffect
{
	protected int GetTickAmount(int maxValue)
	{
		return Mathf.Max(1, Mathf.RoundToInt(maxValue * EffectValue / 100f));
	}
}

public class PassiveEffect_Poison : APassiveEffect_Tick
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Poison; } }

	protected override void OnTickEffect()
	{
		if (Owner.IsValid())
		{
			Owner.CharacteristicsController.SubHP(null, GetTickAmount(Owner.CharacteristicsController.MaxHP), false, false, false);
		}
	}
}

public class PassiveEffect_Burn : PassiveEffect_Poison
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Burn; } }
}

public class PassiveEffect_Regen : APassiveEffect_Tick
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Regen; } }

	protected override void OnTickEffect()
	{
		if (Owner.IsValid() && Owner.CharacteristicsController.CurrHP < Owner.CharacteristicsController.MaxHP)
		{
			Owner.CharacteristicsController.AddHP(GetTickAmount(Owner.CharacteristicsController.MaxHP));
		}
	}
}

public class PassiveEffect_RegenSP : APassiveEffect_Tick
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.RegenSP; } }

	protected override void OnTickEffect()
	{
		if (Owner.IsValid() && Owner.CharacteristicsController.CurrSP < Owner.CharacteristicsController.MaxSP)
		{
			Owner.CharacteristicsController.AddSP(GetTickAmount(Owner.CharacteristicsController.MaxSP));
		}
	}
}
