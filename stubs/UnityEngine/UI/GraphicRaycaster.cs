// Stand-in for the Unity engine: GraphicRaycaster, the raycaster of a canvas's graphics.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : BaseRaycaster {}
}
