// Stand-in for the Unity engine: ScriptableObject, the base of the assets that scripts define
// (here only as the base of StateMachineBehaviour).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
