// Stand-in for a click call joined in the engine's inspector (a Button's persistent OnClick entry,
// or an EventTrigger's): a click on the object calls Method on Target, with Argument when the
// method takes an int. Being serialized data, it is copied with its object and its Target remapped.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public class PersistentClick : MonoBehaviour, IPointerClickHandler
	{
		public Component Target;
		public string Method;
		public int Argument;

		/// <summary>Adds the call to the object.</summary>
		public static PersistentClick Join(GameObject clicked, Component target, string method, int argument = 0)
		{
			var click = clicked.AddComponent<PersistentClick>();
			click.Target = target;
			click.Method = method;
			click.Argument = argument;
			return click;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			var method = Target.GetType().GetMethod(Method, new[] { typeof(int) });
			if (method != null)
				method.Invoke(Target, new object[] { Argument });
			else
				Target.GetType().GetMethod(Method, System.Type.EmptyTypes).Invoke(Target, null);
		}
	}
}
