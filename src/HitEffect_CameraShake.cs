/*
 * Hit effect that shakes the battle camera when PlayerManager's MyPlayer entity is the attacker or
 * the target, with each case switchable by its flag; nothing happens when MyPlayer is null.
 */
using UnityEngine;

public class HitEffect_CameraShake : AHitEffect
{
	public bool ExecuteIfAttackerIsPlayer = true;
	public bool ExecuteIfTargetIsPlayer = true;

	protected override void OnTargetContact(EntityController attacker, EntityController target)
	{
		if (SimpleSingleton<PlayerManager>.GetInstance.MyPlayer != null)
		{
			if ((ExecuteIfAttackerIsPlayer && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == attacker) || (ExecuteIfTargetIsPlayer && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == target))
			{
				SimpleSingleton<BattleCameraController>.GetInstance.DoShake();
			}
		}
	}
}
