// Stand-in for the Unity engine: GUIText, a legacy screen text; it keeps its text and material,
// and the Player's `screen` prints the text.
namespace UnityEngine
{
	public sealed class GUIText : Behaviour
	{
		Material materialValue;

		public string text { get; set; } = "";

		public Material material
		{
			get
			{
				if (materialValue == null)
					materialValue = new Material();
				return materialValue;
			}
			set { materialValue = value; }
		}
	}
}
