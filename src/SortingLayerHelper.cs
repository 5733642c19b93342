/*
 * Once in Awake, sets the named sorting layer on this object's Renderer and Canvas, whichever of
 * them exist; an empty name changes nothing.
 */
using UnityEngine;

public class SortingLayerHelper : MonoBehaviour
{
	public SortingLayer		test;
	public string			SortingLayer = string.Empty;
	
	void Awake()
	{
		if (!string.IsNullOrEmpty(SortingLayer))
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sortingLayerName = SortingLayer;
			}

			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null)
			{
				canvas.sortingLayerName = SortingLayer;
			}
		}
	}
}
