/*
 * Gives the AHitbox base a box shape, for both its collider and its visual.
 */
using UnityEngine;

/// <summary>
/// A box hitbox
/// </summary>
public class Hitbox_Box : AHitbox
{
	protected override Collider CreateCollider()
	{
		// Each call adds another BoxCollider component.
		return gameObject.AddComponent<BoxCollider>();
	}

	protected override GameObject GetVisualPrefab(BattleFXManager fxManager)
	{
		return fxManager.Renderer_VisualCollider_Box;
	}
}
