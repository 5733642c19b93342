using UnityEngine;

/// <summary>
/// Fades the whole menu through a CanvasGroup on it, added when the menu has none.
/// </summary>
public class TweenTransition_Alpha : ATweenTransition
{
	protected override void Apply(UIMenu menu, UIMenu.AnimationTypes animType, float visibility)
	{
		var canvasGroup = menu.GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = menu.gameObject.AddComponent<CanvasGroup>();
		}
		canvasGroup.alpha = visibility;
	}
}
