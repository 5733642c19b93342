using UnityEngine;

/// <summary>
/// A box warning shape
/// </summary>
public class VisualHitbox_Box : AVisualHitbox
{
	protected override GameObject GetVisualPrefab(BattleFXManager fxManager)
	{
		return fxManager.Renderer_VisualCollider_Box;
	}
}
