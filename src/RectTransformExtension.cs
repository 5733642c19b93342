using UnityEngine;

/// <summary>
/// Layout helpers on RectTransform.
/// </summary>
public static class RectTransformExtension
{
	/// <summary>
	/// Makes the rect fill its parent: anchors at the parent's corners and no offsets, e.g. an
	/// entry instantiated under a slot takes the slot's whole area.
	/// </summary>
	public static void Stretch(this RectTransform rectTransform)
	{
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.anchoredPosition = Vector2.zero;
		rectTransform.sizeDelta = Vector2.zero;
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
	}
}
