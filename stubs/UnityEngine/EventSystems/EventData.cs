// Stand-in for the Unity engine: the event data passed to the handlers (base and pointer).
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData {}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) {}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}

		public Vector2 position { get; set; }
	}
}
