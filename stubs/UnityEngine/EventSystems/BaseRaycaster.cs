// Stand-in for the Unity engine: BaseRaycaster, the base of the components that find what the pointer is over.
namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour {}
}
