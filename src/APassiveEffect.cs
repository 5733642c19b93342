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
	/// The kind this class carries out
	/// </summary>
	public abstract PassiveEffectData.PassiveEffects EffectType { get; }

	/// <summary>
	/// True from LaunchEffect until StopEffect
	/// </summary>
	public bool IsRunning { get; private set; }

	/// <summary>
	/// Seconds left; infinity for an effect that lasts the whole battle (a passive skill's)
	/// </summary>
	public float TimeRemaining { get; private set; }

	/// <summary>
	/// Seconds between two ticks (OnTickEffect); 0 or less for none
	/// </summary>
	public float TickTime { get; private set; }
	public float EffectValue { get; private set; }

	/// <summary>
	/// True while the character's object is inactive (a benched character): time stands still
	/// </summary>
	public bool IsPaused { get; private set; }

	protected EntityController Owner { get; private set; }

	private float currTickTimer;

	/// <summary>
	/// The stat bonus of this effect at that value for the character; none by default.
	/// </summary>
	public virtual ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, int effectValue)
	{
		return default(ParametersBonus);
	}

	/// <summary>
	/// Starts the effect on the entity for that time, ticking every tick seconds
	/// </summary>
	public void LaunchEffect(EntityController owner, float effectTime, float tickTime, float effectValue)
	{
		Owner = owner;
		TimeRemaining = effectTime;
		TickTime = tickTime;
		EffectValue = effectValue;
		currTickTimer = tickTime;
		IsRunning = true;
		OnStartEffect();
	}

	/// <summary>
	/// Called each frame of the battle phase: counts the time down and ticks
	/// </summary>
	public void UpdateEffect()
	{
		if (!IsRunning || IsPaused)
		{
			return;
		}

		float deltaTime = TimeManager.DeltaTime;
		TimeRemaining -= deltaTime;

		if (TickTime > 0f)
		{
			currTickTimer -= deltaTime;
			while (currTickTimer <= 0f && IsRunning)
			{
				currTickTimer += TickTime;
				OnTickEffect();
			}
		}
	}

	/// <summary>
	/// Ends the effect and takes back what it changed; a second call does nothing
	/// </summary>
	public void StopEffect()
	{
		if (IsRunning)
		{
			IsRunning = false;
			OnStopEffect();
		}
	}

	public void OnEnable()
	{
		IsPaused = false;
	}

	public void OnDisable()
	{
		IsPaused = true;
	}

	protected virtual void OnStartEffect()
	{
	}

	protected virtual void OnTickEffect()
	{
	}

	protected virtual void OnStopEffect()
	{
	}
}
