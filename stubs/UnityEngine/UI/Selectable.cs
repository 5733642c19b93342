// Stand-in for the Unity engine: Selectable, the base of the controls (interactable, its target image).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		Graphic targetGraphicValue;

		public bool interactable { get; set; } = true;

		// A scene built in code may add the graphic after the control, so it is looked up on first use.
		public Image image
		{
			get
			{
				if (targetGraphicValue == null)
					targetGraphicValue = GetComponent<Graphic>();
				return targetGraphicValue as Image;
			}
			set { targetGraphicValue = value; }
		}

		// False when the control or an enabled CanvasGroup on it or above it is not interactable.
		public virtual bool IsInteractable()
		{
			if (!interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
					if (group.enabled && !group.interactable)
						return false;
			return true;
		}
	}
}
