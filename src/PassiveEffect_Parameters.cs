using Models;

/// <summary>
/// Effects that raise or lower a stat by EffectValue percent for as long as they run, e.g. 25 for
/// +25% ATK. The change is taken back when the effect stops.
/// </summary>
public abstract class APassiveEffect_Parameter : APassiveEffect
{
	/// <summary>
	/// +1 for a bonus, -1 for a malus
	/// </summary>
	protected abstract float Sign { get; }

	protected float Ratio
	{
		get { return Sign * EffectValue / 100f; }
	}

	/// <summary>
	/// Adds the ratio to the stat's factor (a negative ratio takes it away)
	/// </summary>
	protected abstract void AddToFactor(float ratio);

	protected override void OnStartEffect()
	{
		AddToFactor(Ratio);
	}

	protected override void OnStopEffect()
	{
		AddToFactor(-Ratio);
	}
}

public class PassiveEffect_ATK_Up : APassiveEffect_Parameter
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.PARAM_ATK_Up; } }
	protected override float Sign { get { return 1f; } }

	protected override void AddToFactor(float ratio)
	{
		Owner.CharacteristicsController.factor_ATK += ratio;
	}

	public override ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, int effectValue)
	{
		return new ParametersBonus { bonus_ATK = Sign * effectValue / 100f };
	}
}

public class PassiveEffect_ATK_Down : PassiveEffect_ATK_Up
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.PARAM_ATK_Down; } }
	protected override float Sign { get { return -1f; } }
}

public class PassiveEffect_DEF_Up : APassiveEffect_Parameter
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.PARAM_DEF_Up; } }
	protected override float Sign { get { return 1f; } }

	protected override void AddToFactor(float ratio)
	{
		Owner.CharacteristicsController.factor_DEF += ratio;
	}

	public override ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, int effectValue)
	{
		return new ParametersBonus { bonus_DEF = Sign * effectValue / 100f };
	}
}

public class PassiveEffect_DEF_Down : PassiveEffect_DEF_Up
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.PARAM_DEF_Down; } }
	protected override float Sign { get { return -1f; } }
}

/// <summary>
/// Animation speed, so moves and attacks alike; the animation controller keeps it within 0.5..1.5
/// </summary>
public class PassiveEffect_Speed_Up : APassiveEffect_Parameter
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Speed_Up; } }
	protected override float Sign { get { return 1f; } }

	protected override void AddToFactor(float ratio)
	{
		Owner.AnimationController.SpeedFactor += ratio;
	}
}

public class PassiveEffect_Speed_Down : PassiveEffect_Speed_Up
{
	public override PassiveEffectData.PassiveEffects EffectType { get { return PassiveEffectData.PassiveEffects.Speed_Down; } }
	protected override float Sign { get { return -1f; } }
}
