// Stand-in for the Unity engine: Sprite, a rectangle of a texture.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		/// <summary>Stand-in: a blank sprite, as a scene or an asset bundle gives one.</summary>
		public Sprite()
		{
			name = "";
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}
}
