// Stand-in for the Unity engine: Font and FontStyle, as a Text refers to them.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public sealed class Font : Object {}
}
