using UnityEngine;

/// <summary>
/// A sphere warning shape
/// </summary>
public class VisualHitbox_Sphere : AVisualHitbox
{
	protected override GameObject GetVisualPrefab(BattleFXManager fxManager)
	{
		return fxManager.Renderer_VisualCollider_Sphere;
	}
}
