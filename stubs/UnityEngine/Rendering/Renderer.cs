// Stand-in for the Unity engine: Renderer, which keeps its materials and sorting values.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materialList = new Material[0];
		bool materialsCopied;

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			materialList = (Material[])materialList.Clone();
			materialsCopied = false;
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materialList.Clone(); }
			set
			{
				materialList = value != null ? (Material[])value.Clone() : new Material[0];
				materialsCopied = false;
			}
		}

		/// <summary>On first use this renderer gets its own copy of each shared material.</summary>
		public Material[] materials
		{
			get
			{
				if (!materialsCopied)
				{
					for (int i = 0; i < materialList.Length; i++)
						if (materialList[i] != null)
							materialList[i] = new Material(materialList[i]) { name = materialList[i].name + " (Instance)" };
					materialsCopied = true;
				}
				return (Material[])materialList.Clone();
			}
			set
			{
				materialList = value != null ? (Material[])value.Clone() : new Material[0];
				materialsCopied = true;
			}
		}

		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
}
