using UnityEngine;

/// <summary>
/// Zooms the menu from nothing to its size when it comes in, and back to nothing when it goes.
/// </summary>
public class TweenTransition_Scale : ATweenTransition
{
	protected override void Apply(UIMenu menu, UIMenu.AnimationTypes animType, float visibility)
	{
		Transform target = menu.transform;
		RestPose rest = GetRestPose(target);

		target.localScale = rest.localScale * visibility;
	}
}
