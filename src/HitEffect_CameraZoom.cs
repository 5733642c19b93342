/*
 * Hit effect that passes ZoomValue to the battle camera's zoom when PlayerManager's MyPlayer
 * entity is the attacker; other contacts do nothing.
 */
using UnityEngine;

public class HitEffect_CameraZoom : AHitEffect
{
    public float ZoomValue;
    public bool OnlyIfPlayer = true;

    protected override void OnTargetContact(EntityController attacker, EntityController target)
    {
        if (SimpleSingleton<PlayerManager>.GetInstance.MyPlayer != null && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == attacker)
        {
            SimpleSingleton<BattleCameraController>.GetInstance.DoZoomEffect(ZoomValue);
        }
    }
}
