// Stand-in for UnityEngine.Material and UnityEngine.Shader: they keep the properties the game sets (colors, textures, floats,
// keywords) so it can read them back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any non-null name gives a Shader here. It is made on first request and cached by name,
		/// so the same name always returns the same object. Unity returns null for a name that
		/// matches no shader.
		/// </summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		private readonly List<string> m_keywords = new List<string>();
		private int m_renderQueue = -1;

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Material(string contents)
		{
			shader = Shader.Find(contents);
		}

		internal Material() { }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			shader = mat.shader;
			Copy(mat.m_colors, m_colors);
			Copy(mat.m_floats, m_floats);
			Copy(mat.m_vectors, m_vectors);
			Copy(mat.m_textures, m_textures);
			Copy(mat.m_scales, m_scales);
			Copy(mat.m_offsets, m_offsets);
			m_keywords.Clear();
			m_keywords.AddRange(mat.m_keywords);
			m_renderQueue = mat.m_renderQueue;
		}

		private static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
		{
			to.Clear();
			foreach (KeyValuePair<string, T> p in from) to[p.Key] = p.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return m_floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0, 0); }
	}
}
