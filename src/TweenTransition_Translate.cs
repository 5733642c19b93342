using UnityEngine;

/// <summary>
/// Slides the menu by one screen: sideways when it replaces or is replaced (see
/// ATweenTransition.GetSide), from and to the bottom when it opens or closes.
/// </summary>
public class TweenTransition_Translate : ATweenTransition
{
	protected override void Apply(UIMenu menu, UIMenu.AnimationTypes animType, float visibility)
	{
		Transform target = menu.transform;
		RestPose rest = GetRestPose(target);

		Vector3 offset;
		int side = GetSide(animType);
		if (side != 0)
		{
			offset = new Vector3(side * GetSize(target).x, 0f, 0f);
		}
		else
		{
			offset = new Vector3(0f, -GetSize(target).y, 0f);
		}

		target.localPosition = rest.localPosition + offset * (1f - visibility);
	}

	/// <summary>
	/// The menu's own size when it has a laid-out RectTransform, else the screen's.
	/// </summary>
	private static Vector2 GetSize(Transform target)
	{
		var rectTransform = target as RectTransform;
		if (rectTransform != null && rectTransform.rect.width > 0f && rectTransform.rect.height > 0f)
		{
			return new Vector2(rectTransform.rect.width, rectTransform.rect.height);
		}
		return new Vector2(Screen.width, Screen.height);
	}
}
