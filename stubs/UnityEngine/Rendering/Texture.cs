// Stand-in for the Unity engine: Texture and Texture2D, which keep their size and the image bytes
// given to them (nothing is decoded but a PNG's size).
namespace UnityEngine
{
	public class Texture : Object
	{
		protected Texture() {}

		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		static Texture2D white;

		internal byte[] imageBytes;

		/// <summary>Stand-in: a blank texture, as a scene or an asset bundle gives one.</summary>
		public Texture2D() : this(0, 0) {}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			name = "";
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
					white = new Texture2D(4, 4) { name = "white" };
				return white;
			}
		}
	}

	public static class ImageConversion
	{
		/// <summary>Keeps the bytes; a PNG also gives its width and height.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			tex.imageBytes = (byte[])data.Clone();
			// A PNG starts with an 8-byte signature, then the IHDR chunk: width and height big-endian at 16 and 20.
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return true;
		}
	}
}
