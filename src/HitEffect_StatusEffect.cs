/// <summary>
/// Puts a timed passive effect (poison, stun, ATK down...) on the target it hits
/// </summary>
public class HitEffect_StatusEffect : AHitEffect
{
	public PassiveEffectData.PassiveEffects EffectType;
	public float EffectTime = 5f;
	public float TickTime = 1f;
	public float EffectValue = 10f;

	protected override void OnTargetContact(EntityController attacker, EntityController target)
	{
		SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(attacker, target, EffectType, EffectTime, TickTime, EffectValue);
	}
}
