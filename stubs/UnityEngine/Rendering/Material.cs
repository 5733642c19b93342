// Stand-in for the Unity engine: Material and Shader, which only keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>Every shader name is known here: the same name always gives the same Shader.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		const string MainTexture = "_MainTex";
		const string MainColor = "_Color";

		// The tables are never changed in place (a change puts in a changed copy), so a Material
		// copied by Instantiate never sees the later changes of its original, nor the other way.
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		/// <summary>Stand-in: a blank material, as a scene or an asset bundle gives one.</summary>
		public Material() : this(Shader.Find("Standard")) {}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = source.colors;
			floats = source.floats;
			textures = source.textures;
			offsets = source.offsets;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor(MainColor); }
			set { SetColor(MainColor, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(MainTexture); }
			set { SetTexture(MainTexture, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(MainTexture); }
			set { SetTextureOffset(MainTexture, value); }
		}

		static Dictionary<string, T> With<T>(Dictionary<string, T> table, string name, T value)
		{
			var changed = new Dictionary<string, T>(table);
			changed[name] = value;
			return changed;
		}

		static T Get<T>(Dictionary<string, T> table, string name, T otherwise)
		{
			T value;
			return table.TryGetValue(name, out value) ? value : otherwise;
		}

		public void SetColor(string name, Color value) { colors = With(colors, name, value); }
		public Color GetColor(string name) { return Get(colors, name, Color.white); }
		public void SetFloat(string name, float value) { floats = With(floats, name, value); }
		public float GetFloat(string name) { return Get(floats, name, 0f); }
		public void SetTexture(string name, Texture value) { textures = With(textures, name, value); }
		public Texture GetTexture(string name) { return Get(textures, name, null); }
		public void SetTextureOffset(string name, Vector2 value) { offsets = With(offsets, name, value); }
		public Vector2 GetTextureOffset(string name) { return Get(offsets, name, Vector2.zero); }
	}
}
