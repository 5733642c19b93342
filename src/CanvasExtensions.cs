using UnityEngine;

/// <summary>
/// Puts a canvas on one of the game's sorting layers, in front of the layers before it.
/// </summary>
public static class CanvasExtensions
{
	public enum SortingLayerTypes
	{
		UI,
		Dialog,
	}

	public static void SetCanvasLayer(this Canvas canvas, SortingLayerTypes layer)
	{
		canvas.overrideSorting = true;
		canvas.sortingLayerName = layer.ToString();
	}

	/// <summary>
	/// The canvas-local position of a screen point, the canvas centre being the origin (the canvas
	/// spans the screen).
	/// </summary>
	public static Vector2 ScreenToCanvas(this Canvas canvas, Vector3 screenPosition)
	{
		RectTransform canvasRect = canvas.transform as RectTransform;
		Vector2 canvasSize = canvasRect != null && canvasRect.sizeDelta.sqrMagnitude > 0f ? canvasRect.sizeDelta : new Vector2(Screen.width, Screen.height);
		return new Vector2((screenPosition.x / Screen.width - 0.5f) * canvasSize.x, (screenPosition.y / Screen.height - 0.5f) * canvasSize.y);
	}
}
