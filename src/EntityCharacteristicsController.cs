/*
 * Holds one battle entity's HP, SP and poise, and scales the base stats from the character model
 * by clamped multipliers. Changes to current values all go through the SetCurr setters, which
 * clamp them and raise the change events. The Add/Sub methods call those setters and then raise
 * heal or damage events, and SubHP also records battle statistics. Poise refills on a timer in
 * Update, while SP refills only when UpdateSPRegen is called. The killer and resistance tables
 * start at a neutral 1.0 and grow by adding bonuses.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DelayedCall;
using static Constants;
using Models;

[RequireComponent(typeof(EntityController))]
public class EntityCharacteristicsController : MonoBehaviour
{
	private EntityController entityController;
	
	#region UserCharacter
	public BattleCharacterModel UserCharacter
	{
		get { return entityController.ModelCharacter; }
	}
	#endregion
	
	
	#region Events
	public event Action OnHPChanged;
	public event Action OnSPChanged;
	public event Action OnPOISEChanged;
	
	public event Action<int, bool, bool, bool> OnHPDamage;
	public event Action<int> OnHPHeal;
	public event Action<int> OnSPDamage;
	public event Action<int> OnSPHeal;
	
	public event Action<int> OnDidDirectDamage;
	#endregion
	
	
	#region States
	/// <summary>
	/// Each state reads false when its controller is absent, so an entity without that component
	/// never counts as in that state.
	/// </summary>
	public bool IsInSkillExecution
	{
		get { return entityController.SkillController != null ? entityController.SkillController.IsInSkill : false; }
	}
	public bool IsInvincible
	{
		get { return entityController.InvincibilityController == null ? false : entityController.InvincibilityController.IsInvincible; }
	}
	public bool IsInGuard
	{
		get { return entityController.GuardController == null ? false : entityController.GuardController.IsGuarding; }
	}
	#endregion
	
	#region InternalData
	public float Weight
	{
		get { return entityController.ModelLoader.ModelInfos.Weight; }
	}
	
	public int natural_MaxHP
	{
		get { return UserCharacter.hp; }
	}
	public int natural_MaxSP
	{
		get { return UserCharacter.sp; }
	}
	public int natural_ATK
	{
		get { return UserCharacter.atk; }
	}
	public int natural_DEF
	{
		get { return UserCharacter.def; }
	}
	public int natural_MaxPOISE
	{
		get { return UserCharacter.poise; }
	}
	public int natural_CRIT_RATE
	{
		get { return UserCharacter.critical_rate; }
	}
	public float Timer_POISERegen
	{
		get { return UserCharacter.POISE_RegenTimer; }
	}
	public float Timer_POISEFullRegen
	{
		get { return UserCharacter.POISE_FullRegenTimer; }
	}
	
	/// <summary>
	/// The factor setters clamp at zero, so derived stats never go negative; 1 is neutral.
	/// </summary>
	public float factor_MaxHP
	{
		get { return _factor_MaxHP; }
		set { _factor_MaxHP = Mathf.Max(0f, value); }
	}
	
	public float factor_MaxSP
	{
		get { return _factor_MaxSP; }
		set { _factor_MaxSP = Mathf.Max(0f, value); }
	}
	
	public float factor_MaxPOISE
	{
		get
		{
			return 1f;
		}
	}
	
	public float factor_ATK
	{
		get { return _factor_ATK; }
		set { _factor_ATK = Mathf.Max(0f, value); }
	}
	
	public float factor_DEF
	{
		get { return _factor_DEF; }
		set { _factor_DEF = Mathf.Max(0f, value); }
	}
	
	public float factor_CRIT_RATE
	{
		get { return _factor_CRIT_RATE; }
		set { _factor_CRIT_RATE = Mathf.Max(0f, value); }
	}
	#endregion
	
	#region CurrentData
	/// <summary>
	/// For example, a base HP of 1000 with factor_MaxHP 1.25 gives 1250.
	/// </summary>
	public int MaxHP
	{
		get { return Mathf.RoundToInt(natural_MaxHP * factor_MaxHP); }
	}
	public int CurrHP
	{
		get;
		protected set;
	}
	public float CurrHPRatio
	{
		get
		{
			// Guards the division when MaxHP is zero.
			if (MaxHP <= 0)
				return 0f; // happens when no Character is selected
			else
				return (float)CurrHP / MaxHP;
		}
	}
	
	public int MaxSP
	{
		get { return Mathf.RoundToInt(natural_MaxSP * factor_MaxSP); }
	}
	public int CurrSP
	{
		get;
		protected set;
	}
	public float CurrSPRatio
	{
		get
		{
			if (MaxSP <= 0)
				return 0f; // happens when no Character is selected
			else
				return (float)CurrSP / MaxSP;
		}
	}
	
	public float factor_SPUsage
	{
		get { return _factor_SPUsage; }
		set { _factor_SPUsage = Mathf.Max(0f, value); }
	}
	
	public float factor_Heal
	{
		get { return _factor_Heal; }
		set { _factor_Heal = Mathf.Max(0f, value); }
	}
	
	/// <summary>
	/// About 1.67 SP per second.
	/// </summary>
	public float SPRegenSpeed
	{
		get { return 1f / 0.6f; } // should take 0.6 seconds to generate one SP
	}
	/// <summary>
	/// Fractional SP carried between UpdateSPRegen calls so that partial progress is not lost.
	/// </summary>
	private float CurrSPRegenValue = 0f;
	
	public int MaxPOISE
	{
		get { return Mathf.RoundToInt(natural_MaxPOISE * factor_MaxPOISE); }
	}
	public int CurrPOISE
	{
		get;
		protected set;
	}
	/// <summary>
	/// Restarted on every SetCurrPOISE call, so each hit delays the ordinary refill again.
	/// </summary>
	private float CurrTimer_POISE;
	/// <summary>
	/// Started only when poise first drops from full, so later hits do not extend it and poise
	/// refills at the latest this long after the first hit.
	/// </summary>
	private float CurrTimer_POISEFullRegen;
	
	public int ATK
	{
		get { return Mathf.RoundToInt(natural_ATK * factor_ATK); }
	}
	
	public int DEF
	{
		get { return Mathf.RoundToInt(natural_DEF * factor_DEF); }
	}
	
	public int CRIT_RATE
	{
		get { return Mathf.RoundToInt(natural_CRIT_RATE * factor_CRIT_RATE); }
	}
	#endregion
	
	#region SpecialRatios
	public float KillerRatio
	{
		get { return _killerRatio; }
		set { _killerRatio = Mathf.Max(0f, value); }
	}
	public float ResistanceRatio
	{
		get { return _resistanceRatio; }
		set { _resistanceRatio = Mathf.Max(0f, value); }
	}
	
	/// <summary>
	/// Keyed by the int value of the element or type enum; the Get methods treat a missing key as
	/// 1.0.
	/// </summary>
	public Dictionary<int, float> KillerElementRatio = new Dictionary<int, float>();
	public Dictionary<int, float> KillerTypeRatio = new Dictionary<int, float>();
	public Dictionary<int, float> ResistanceElementRatio = new Dictionary<int, float>();
	public Dictionary<int, float> ResistanceTypeRatio = new Dictionary<int, float>();
	#endregion
	
	#region AbilityFactors

	public float factor_SkillDamage
	{
		get { return _factor_Skill_Damage; }
		set { _factor_Skill_Damage = Mathf.Max(0f, value); }
	}
	public float factor_SkillHeal
	{
		get { return _factor_Skill_Heal; }
		set { _factor_Skill_Heal = Mathf.Max(0f, value); }
	}
	public float factor_SkillEffectTime
	{
		get { return _factor_Skill_EffectTime; }
		set { _factor_Skill_EffectTime = Mathf.Max(0f, value); }
	}
	#endregion
	
	
	private float _factor_MaxHP = 1;
	private float _factor_MaxSP = 1;
	private float _factor_ATK = 1;
	private float _factor_DEF = 1;
	private float _factor_CRIT_RATE = 1;
	
	private float _factor_SPUsage = 1;
	private float _factor_Heal = 1;
	
	private float _killerRatio = 1f;
	private float _resistanceRatio = 1f;
	
	private float _factor_Skill_Damage = 1f;
	private float _factor_Skill_Heal = 1f;
	private float _factor_Skill_EffectTime = 1f;

	private void Awake()
	{
		entityController = GetComponent<EntityController>();
	}

	public void SetUserCharacter(BattleCharacterModel userCharacter)
	{
		// Refills HP, SP and poise against the current maxima, so the model and factors must
		// already be in place.
		Reset();
	}

	public void LoadFromSaveData(SaveManager.CharacterSave saveData)
	{
		// SetCurrHP clamps to MaxHP, so character and factors must be set before loading or the
		// saved values may be cut down.
		SetCurrHP((int)saveData.CurrHP);
		SetCurrSP((int)saveData.CurrSP);
		SetCurrPOISE((int)saveData.CurrPoise);
	}

	public SaveManager.CharacterSave GenerateSaveData()
	{
		// Only current values are saved; factors and ratios are not.
		var save = new SaveManager.CharacterSave();
		save.CurrHP = CurrHP;
		save.CurrSP = CurrSP;
		save.CurrPoise = CurrPOISE;
		return save;
	}
	
	public void Reset()
	{
		SetFullHealth();
		SetFullSP();
		SetFullPOISE();
	}
	
	public void SetFullHealth()
	{
		SetCurrHP(MaxHP);
	}
	
	public void SetFullSP()
	{
		SetCurrSP(MaxSP);
	}

	public void SetFullPOISE()
	{
		SetCurrPOISE(MaxPOISE);
	}
	
	public void SetCurrHP(int newHP)
	{
		newHP = Mathf.Clamp(newHP, 0, MaxHP);
		// While the tutorial is unfinished, a hero whose HP would hit zero is held at 1 and healed
		// for half its max HP, rounded up. With MaxHP 101, for example, the heal is 51.
		if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished == false &&
			entityController.Container.Faction == AEntityContainer.Factions.Heroes &&
			newHP <= 0)
		{
			newHP = 1;
			SimpleSingleton<DamageManager>.GetInstance.DoHeal(entityController, entityController, Mathf.CeilToInt(MaxHP * 0.5f));
		}
		
		// The event fires only on a real change, so repeated clamped writes stay silent.
		if (newHP != CurrHP)
		{
			CurrHP = newHP;
			
			if (OnHPChanged != null)
				OnHPChanged();
		}
	}
	
	public void SetCurrSP(int newSP)
	{
		newSP = Mathf.Clamp(newSP, 0, MaxSP);
		if (newSP != CurrSP)
		{
			CurrSP = newSP;
			
			if (OnSPChanged != null)
				OnSPChanged();
		}
	}
	
	public void SetCurrPOISE(int newPOISE)
	{
		// The regen timer restarts even when the clamped value is unchanged.
		newPOISE = Mathf.Clamp(newPOISE, 0, MaxPOISE);
		
		CurrTimer_POISE = Timer_POISERegen;
		if (newPOISE != CurrPOISE)
		{
			// The test uses the value before the change, so the full-regen countdown starts only
			// when poise leaves full.
			if (CurrPOISE >= MaxPOISE)
				CurrTimer_POISEFullRegen = Timer_POISEFullRegen;
			
			CurrPOISE = newPOISE;
			
			if (OnPOISEChanged != null)
				OnPOISEChanged();
		}
	}
	
	
	public virtual void AddHP(int hp)
	{
		if (entityController.isActiveAndEnabled)
			SoundManager.PlayBattleSE(BattleSE.Heal);
		
		// OnHPHeal receives the requested amount even when clamping at MaxHP applied less.
		SetCurrHP(CurrHP + hp);
		
		if (OnHPHeal != null)
			OnHPHeal(hp);
	}
	
	public Vector3 LastSmashDamageDirection { get; private set; }
	public virtual void SubHP(EntityController from, int hp, bool isCriticalHit, bool isGuardedDamage, bool isSmashAttack)
	{
		// The statistics and OnHPDamage below use the raw hp, not the amount actually removed
		// after clamping.
		SetCurrHP(CurrHP - hp);

		if (isSmashAttack)
		{
			// Without an attacker the smash direction defaults to straight up; otherwise it points
			// from the attacker to this entity.
			LastSmashDamageDirection = Vector3.up;
			if (from != null)
			{
				LastSmashDamageDirection = (entityController.LocalTransform.position - from.LocalTransform.position).normalized;
			}
		}
		
		if (entityController.Container.Faction == AEntityContainer.Factions.Heroes)
		{
			// Damage to the active player's entity is counted both as taken and as self-taken.
			SimpleSingleton<BattleStatisticsManager>.GetInstance.AddTakenDamage(hp);

			if (SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Entity == entityController)
				SimpleSingleton<BattleStatisticsManager>.GetInstance.AddSelfTakenDamage(hp);
		}
		else if (entityController.Container.Faction == AEntityContainer.Factions.Villains)
		{
			// Damage to a villain is recorded as damage done.
			SimpleSingleton<BattleStatisticsManager>.GetInstance.AddDoneDamage(hp);
		}
		
		// This fires on every call, even when HP was already zero.
		if (OnHPDamage != null)
			OnHPDamage(hp, isCriticalHit, isGuardedDamage, isSmashAttack);
	}
	
	public virtual void AddSP(int sp)
	{
		if (entityController.isActiveAndEnabled)
			SoundManager.PlayBattleSE(BattleSE.Heal);
		
		SetCurrSP(CurrSP + sp);
		
		if (OnSPHeal != null)
			OnSPHeal(sp);
	}
	
	public virtual void SubSP(int sp)
	{
		SetCurrSP(CurrSP - sp);
		
		if (OnSPDamage != null)
			OnSPDamage(sp);
	}
	
	public virtual void SubPOISE(int poise)
	{
		SetCurrPOISE(CurrPOISE - poise);
	}
	
	
	private void updatePOISE()
	{
		// Both timers count down only while poise is below max. Whichever reaches zero first
		// restores poise in full, so there is no gradual refill. With regen 2s and full regen 5s,
		// hits every 1.5s keep resetting the first timer, and poise still returns 5s after the
		// first hit.
		if (CurrPOISE < MaxPOISE)
		{
			CurrTimer_POISE -= Time.deltaTime;
			CurrTimer_POISEFullRegen -= Time.deltaTime;
			
			if (CurrTimer_POISE <= 0f || CurrTimer_POISEFullRegen <= 0f)
				SetFullPOISE();
		}
	}
	public void UpdateSPRegen()
	{
		// While SP is full the accumulator is frozen, not reset.
		if (CurrSP < MaxSP)
		{
			CurrSPRegenValue += Time.deltaTime * SPRegenSpeed;
			// The check is strictly greater than 1. At 60 fps about 0.028 is added per frame, so
			// roughly 37 frames pass before 1 SP is granted. The fractional remainder is kept, and
			// each grant goes through AddSP, which plays the heal sound.
			if (CurrSPRegenValue > 1)
			{
				int incr = Mathf.FloorToInt(CurrSPRegenValue);
				AddSP(incr);
				CurrSPRegenValue -= incr;
			}
		}
	}
	
	private void Update()
	{
		// Only poise is driven here; SP regen needs an outside call to UpdateSPRegen.
		updatePOISE();
	}
	
	#region Ratios
	public void OnDoDirectDamage(int damageDone)
	{
		if (OnDidDirectDamage != null)
			OnDidDirectDamage(damageDone);
	}
	
	public float GetKillerRatioForElement(ApiConstants.CardElements element)
	{
		float value = 1.0f;
		// On a miss TryGetValue sets value to 0, so the explicit 1.0 return is what keeps the
		// neutral default.
		bool TryGetValue = KillerElementRatio.TryGetValue((int)element, out value);
		if (TryGetValue == false)
		{
			return 1.0f;
		}
		return value;
	}
	
	public float GetKillerRatioForType(ApiConstants.CardTypes type)
	{
		float value = 1.0f;
		bool TryGetValue = KillerTypeRatio.TryGetValue((int)type, out value);
		if (TryGetValue == false)
		{
			return 1.0f;
		}
		return value;
	}
	
	public float GetResistanceRatioForElement(ApiConstants.CardElements element)
	{
		float value = 1.0f;
		bool TryGetValue = ResistanceElementRatio.TryGetValue((int)element, out value);
		if (TryGetValue == false)
		{
			return 1.0f;
		}
		return value;
	}
	
	public float GetResistanceRatioForType(ApiConstants.CardTypes type)
	{
		float value = 1.0f;
		bool TryGetValue = ResistanceTypeRatio.TryGetValue((int)type, out value);
		if (TryGetValue == false)
		{
			return 1.0f;
		}
		return value;
	}
	
	
	/// <summary>
	/// Bonuses add together from a neutral 1.0; adding 0.2 and then 0.3 gives 1.5.
	/// </summary>
	public void AddKillerRatioForElement(ApiConstants.CardElements element, float value)
	{
		if (KillerElementRatio.ContainsKey((int)element))
		{
			KillerElementRatio[(int)element] += value;
		}
		else
		{
			KillerElementRatio.Add((int)element, 1.0f + value);
		}
	}
	
	public void AddKillerRatioForType(ApiConstants.CardTypes type, float value)
	{
		if (KillerTypeRatio.ContainsKey((int)type))
		{
			KillerTypeRatio[(int)type] += value;
		}
		else
		{
			KillerTypeRatio.Add((int)type, 1.0f + value);
		}
	}
	
	public void AddResistanceRatioForElement(ApiConstants.CardElements element, float value)
	{
		if (ResistanceElementRatio.ContainsKey((int)element))
		{
			ResistanceElementRatio[(int)element] += value;
		}
		else
		{
			ResistanceElementRatio.Add((int)element, 1.0f + value);
		}
	}
	
	public void AddResistanceRatioForType(ApiConstants.CardTypes type, float value)
	{
		if (ResistanceTypeRatio.ContainsKey((int)type))
		{
			ResistanceTypeRatio[(int)type] += value;
		}
		else
		{
			ResistanceTypeRatio.Add((int)type, 1.0f + value);
		}
	}
	#endregion
}
