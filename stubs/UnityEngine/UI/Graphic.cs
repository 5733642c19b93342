// Stand-in for the Unity engine: Graphic and MaskableGraphic, the drawn UI components (colour, material, raycast target).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }

		public virtual Material materialForRendering
		{
			get { return material; }
		}
	}

	public abstract class MaskableGraphic : Graphic {}
}
