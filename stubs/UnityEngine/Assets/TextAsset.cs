// Stand-in for the Unity engine: TextAsset, a text or binary file kept as an asset.
using System;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") {}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? "");
			name = "";
		}

		public TextAsset(ReadOnlySpan<byte> bytes)
		{
			data = bytes.ToArray();
			name = "";
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return (byte[])data.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
