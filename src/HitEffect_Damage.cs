using UnityEngine;

/// <summary>
/// The hit itself: damage from the attacker's ATK times DamageFactor (DamageManager), and POISE
/// damage that knocks the target back, away from the attacker, once its POISE is gone. A smash
/// attack that kills sends a smashable enemy flying off the screen.
/// </summary>
public class HitEffect_Damage : AHitEffect
{
	public float DamageFactor = 1f;
	public bool IsSkillDamage = false;
	public bool IsSmashAttack = false;
	public int PoiseDamage = 0;
	public float KnockbackForce = 1f;

	protected override void OnTargetContact(EntityController attacker, EntityController target)
	{
		if (attacker == null || !target.IsValid())
		{
			return;
		}

		SimpleSingleton<DamageManager>.GetInstance.DoDamage(attacker, target, DamageFactor, IsSkillDamage, IsSmashAttack);

		if (PoiseDamage > 0 && target.IsValid())
		{
			Vector3 direction = target.LocalTransform.position - attacker.LocalTransform.position;
			direction.y = 0f;
			SimpleSingleton<DamageManager>.GetInstance.DoPoiseDamage(attacker, target, PoiseDamage, direction.normalized, KnockbackForce);
		}
	}
}
