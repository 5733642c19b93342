/*
 * Gives the AHitbox base a sphere shape, for both its collider and its visual.
 */
using UnityEngine;

/// <summary>
/// A sphere hitbox
/// </summary>
public class Hitbox_Sphere : AHitbox
{
	protected override Collider CreateCollider()
	{
		// Each call adds another SphereCollider component.
		return gameObject.AddComponent<SphereCollider>();
	}

	protected override GameObject GetVisualPrefab(BattleFXManager fxManager)
	{
		return fxManager.Renderer_VisualCollider_Sphere;
	}
}
