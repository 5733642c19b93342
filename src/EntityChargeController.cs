/*
 * Manages an entity's charge-up through levels 1 to 3. StartCharge sets level 1 and enables the
 * component. Update then adds TimeManager.DeltaTime and steps the level up each time the per-level
 * time from the model's ability infos is passed. Each level change updates the animator, sends a
 * network charge action and swaps the aura effect. ReleaseCharge drops to level 0 and disables the
 * component. It runs on knockback, on disable and when the battle phase ends.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(EntityController))]
public class EntityChargeController : MonoBehaviour
{
	private EntityController entity;
	
	public bool IsCharging { get; private set; }
	
	public int ChargeLevel { get; private set; }
	private float chargeTime;
	
	private AFXController CurrentAuraFX;
	
	ModelAbilityInfos abilityInfos;
	
	private void Awake()
	{
		entity = GetComponent<EntityController>();
		entity.ModelLoader.AddModelLoadedEvent(OnModelLoaded);
	}
	
	private void Start()
	{
		if (entity.KnockbackController != null)
		{
			entity.KnockbackController.OnStartKnockback += ReleaseCharge;
		}
	}
	
	private void OnDisable()
	{
		ReleaseCharge();
	}
	
	private void OnModelLoaded(ModelInfos modelInfos)
	{
		if (modelInfos != null && modelInfos.ModelAbilityInfos != null)
		{
			abilityInfos = modelInfos.ModelAbilityInfos;
		}
	}
	
	public void Reset()
	{
		ReleaseCharge();
	}
	
	/// <summary>
	/// Level 1 maps to index 0. An out-of-range level, or no ability infos yet loaded, falls back
	/// to one second.
	/// </summary>
	public float GetChargeTimeForLevel(int level)
	{
		if (abilityInfos != null)
		{
			int safeIndex = level-1;
			if(safeIndex >= 0 && safeIndex < abilityInfos.ChargeTimePerLevel.Count)
				return abilityInfos.ChargeTimePerLevel[safeIndex];
		}
		return 1.0f;
	}
	
	private void ClearCharge()
	{
		ClearFX();
		
		ChargeLevel = 0;
		IsCharging = false;
		
		entity.AnimationController.SetCharge(false);
		// Sends level 0 so that remote copies also end the charge.
		entity.NetworkController.SendAction_Charge(entity.LocalTransform.position, entity.LocalTransform.forward, ChargeLevel);
	}
	
	private void ClearFX()
	{
		if (CurrentAuraFX != null)
		{
			CurrentAuraFX.Stop();
			CurrentAuraFX = null;
		}
	}
	
	private void SetChargeLevel(int newLevel)
	{
		if (newLevel != ChargeLevel)
		{
			ChargeLevel = newLevel;
			
			entity.AnimationController.SetChargeLevel(ChargeLevel);
			entity.NetworkController.SendAction_Charge(entity.LocalTransform.position, entity.LocalTransform.forward, ChargeLevel);
			
			// Any previous aura is stopped first; a level with no FX case is left without an aura.
			ClearFX();
			if (newLevel == 1)
				CurrentAuraFX = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.Charge_Lv1);
			else if (newLevel == 2)
				CurrentAuraFX = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.Charge_Lv2);
			else if (newLevel == 3)
				CurrentAuraFX = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.Charge_Lv3);
			
			if (CurrentAuraFX != null)
			{
				entity.FXController.LaunchFX(CurrentAuraFX, ModelBoneAttacher.Bones.Pivot);
			}
		}
	}
	
	public void StartCharge()
	{
		if (!IsCharging)
		{
			IsCharging = true;
			
			entity.AnimationController.SetCharge(true);
			SetChargeLevel(1);
			
			chargeTime = 0;
			this.enabled = true;
		}
	}
	
	public void ReleaseCharge()
	{
		if (IsCharging)
		{
			IsCharging = false;
			chargeTime = 0;
			
			ClearCharge();
			
			// This triggers OnDisable, which calls ReleaseCharge again, but IsCharging is already
			// false so it returns at once.
			this.enabled = false;
		}
	}
	
	private void Update()
	{
		if (SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
		{
			if (IsCharging && ChargeLevel < 3)
			{
				chargeTime += TimeManager.DeltaTime;
				// The loop lets one large frame cross several levels, and the leftover time
				// carries over. With times 1 and 2 and a delta of 3.5 at level 1, the level goes
				// to 2 with 2.5 left, then to 3 with 0.5 left.
				while(ChargeLevel < 3 && chargeTime >= GetChargeTimeForLevel(ChargeLevel))
				{
					chargeTime -= GetChargeTimeForLevel(ChargeLevel);
					
					int newLevel = Mathf.Min(ChargeLevel + 1, 3);
					SetChargeLevel(newLevel);
				}
			}
		}
		else
		{
			ReleaseCharge();
		}
	}
}
