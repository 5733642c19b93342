// Stand-in for the Unity engine: Canvas, CanvasGroup and CanvasRenderer, which keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component
	{
		readonly List<Material> materials = new List<Material>();

		public int materialCount
		{
			get { return materials.Count; }
			set
			{
				while (materials.Count < value)
					materials.Add(null);
				if (materials.Count > value)
					materials.RemoveRange(value, materials.Count - value);
			}
		}

		public void SetMaterial(Material material, int index)
		{
			materials[index] = material;
		}

		/// <summary>
		/// The mesh is ignored in this stub, unlike Unity, where the renderer draws the mesh it is
		/// given.
		/// </summary>
		public void SetMesh(Mesh mesh) {}
	}
}
