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
}
