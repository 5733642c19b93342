using Models;

/// <summary>
/// Base of the passive effects (one class a kind, PassiveEffectData.GetEffectTypeForId). An
/// effect that changes a character's stats tells by how much, as ratios of the stats.
/// </summary>
public abstract class APassiveEffect
{
	/// <summary>
	/// Ratios added to the stats, e.g. bonus_ATK 0.15 for +15% ATK; bonuses add up.
	/// </summary>
	public struct ParametersBonus
	{
		public float bonus_HP;
		public float bonus_SP;
		public float bonus_ATK;
		public float bonus_DEF;

		public static ParametersBonus operator +(ParametersBonus a, ParametersBonus b)
		{
			return new ParametersBonus
			{
				bonus_HP = a.bonus_HP + b.bonus_HP,
				bonus_SP = a.bonus_SP + b.bonus_SP,
				bonus_ATK = a.bonus_ATK + b.bonus_ATK,
				bonus_DEF = a.bonus_DEF + b.bonus_DEF,
			};
		}
	}

	/// <summary>
	/// The stat bonus of this effect at that value for the character; none by default.
	/// </summary>
	public virtual ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, int effectValue)
	{
		return default(ParametersBonus);
	}
}
