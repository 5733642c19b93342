/*
 * Applies a sorting layer and order either to its own renderer or to all renderers below it, which
 * are gathered once in Start. When doUpdate is set, it reapplies them every frame.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Tools/SortingHelper")]
public class SortingHelper : MonoBehaviour 
{
	public int sortingLayerID;
	public string sortingLayerName = string.Empty;
	public int sortingOrder;
	
	public bool doChildren;
	public bool doUpdate = true;
	
	private List<Renderer> renderers = new List<Renderer>();

	void Start () 
	{
		if (doChildren)
		{
			renderers.AddRange(GetComponentsInChildren<Renderer>());
		}
		else
		{
			renderers.Add(GetComponent<Renderer>());
		}
		
		UpdateRenderers();
		enabled = doUpdate;
	}
	
	void Update () 
	{
		UpdateRenderers();
	}
	
	void UpdateRenderers()
	{
		for (int i = 0; i < renderers.Count; i++)
		{
			UpdateRenderer(renderers[i]);
		}
	}
	
	void UpdateRenderer(Renderer r)
	{
		if (r == null)
		{
			return;
		}
		
		r.sortingLayerID = sortingLayerID;
		
		// sortingLayerID is always written, and a non-empty name then overrides it. A sortingOrder
		// of 0 leaves the renderer's order as it is.
		if (sortingLayerName != string.Empty)
		{
			r.sortingLayerName = sortingLayerName;
		}

		if (sortingOrder != 0)
		{
			r.sortingOrder = sortingOrder;
		}
	}
}
