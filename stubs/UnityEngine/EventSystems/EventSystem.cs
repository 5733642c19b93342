// Stand-in for the Unity engine: EventSystem (the current one is the first enabled; it clicks what
// the pointer is pressed and released on, as its input module does) and RaycastResult.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		/// <summary>The first enabled one still alive (a reset of the engine loop leaves no OnDisable).</summary>
		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(system => system == null);
				return systems.Count > 0 ? systems[0] : null;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
			base.OnDisable();
		}

		/// <summary>
		/// The graphics under the pointer: active, enabled raycast targets, under no CanvasGroup that
		/// blocks no raycasts nor a disabled Canvas, whose rect on the screen holds the position. Rects are laid out from
		/// the anchors as the engine does, a scene's root object spanning the screen: a blank object
		/// (anchored at a point, no size) covers nothing.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (UI.Graphic graphic in FindObjectsOfType<UI.Graphic>())
				if (graphic.raycastTarget && graphic.isActiveAndEnabled && BlocksRaycasts(graphic.transform) && ScreenRect(graphic.transform).Contains(eventData.position))
					raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
		}

		GameObject pressed;

		/// <summary>
		/// The input module's part: mouse button 0 pressed over a graphic picks the click handler on
		/// the topmost one (the last made, being drawn last) or above it, and released over the same
		/// handler clicks it.
		/// </summary>
		protected virtual void Update()
		{
			if (current != this)
				return;
			if (Input.GetMouseButtonDown(0))
				pressed = ClickHandlerAt(Input.mousePosition);
			if (Input.GetMouseButtonUp(0))
			{
				if (pressed != null && pressed == ClickHandlerAt(Input.mousePosition))
					ExecuteEvents.Execute(pressed, new PointerEventData(this) { position = Input.mousePosition }, ExecuteEvents.pointerClickHandler);
				pressed = null;
			}
		}

		GameObject ClickHandlerAt(Vector2 position)
		{
			var results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = position }, results);
			if (results.Count == 0)
				return null;
			for (Transform transform = results[results.Count - 1].gameObject.transform; transform != null; transform = transform.parent)
				if (transform.GetComponents<Component>().Any(component => component is IPointerClickHandler && (!(component is Behaviour) || ((Behaviour)component).isActiveAndEnabled)))
					return transform.gameObject;
			return null;
		}

		/// <summary>False under a CanvasGroup that blocks no raycasts, or under a disabled Canvas (not drawn).</summary>
		static bool BlocksRaycasts(Transform transform)
		{
			for (; transform != null; transform = transform.parent)
			{
				CanvasGroup group = transform.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.blocksRaycasts)
					return false;
				Canvas canvas = transform.GetComponent<Canvas>();
				if (canvas != null && !canvas.enabled)
					return false;
			}
			return true;
		}

		static Rect ScreenRect(Transform transform)
		{
			var rect = transform as RectTransform;
			if (transform.parent == null || rect == null)
				return new Rect(0f, 0f, Screen.width, Screen.height);
			Rect parent = ScreenRect(transform.parent);
			Vector2 anchorMin = parent.min + Vector2.Scale(rect.anchorMin, parent.size);
			Vector2 anchorMax = parent.min + Vector2.Scale(rect.anchorMax, parent.size);
			Vector2 size = anchorMax - anchorMin + rect.sizeDelta;
			Vector2 pivot = anchorMin + Vector2.Scale(anchorMax - anchorMin, rect.pivot) + rect.anchoredPosition;
			return new Rect(pivot - Vector2.Scale(size, rect.pivot), size);
		}
	}
}
