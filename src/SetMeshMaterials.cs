/*
 * Pushes a mesh and a list of materials straight into the CanvasRenderer, and reapplies them on
 * enable and on every inspector change, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
public class SetMeshMaterials : MonoBehaviour
{
	public Mesh						TheMesh;
	public List<Material>			Materials;

	private void ResetData()
	{
		CanvasRenderer cr = GetComponent<CanvasRenderer>();

		cr.SetMesh(TheMesh);

		cr.materialCount = Materials.Count;
		for (int i=0; i < Materials.Count; ++i )
		{
			cr.SetMaterial(Materials[i], i);
		}
	}

	void OnEnable()
	{
		ResetData();
	}
	
	void OnValidate()
	{
		ResetData();
	}
}
