// Stand-in for UnityEngine.LayerMask and the project's tag and layer settings, read once from
// Application.dataPath + "/ProjectSettings/TagManager.json": {"layers": {"Default": 0, …}, "tags": ["Player", …]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct LayerMask
	{
		private int m_Mask;

		private static Dictionary<string, int> s_layers;
		private static string[] s_names;
		private static List<string> s_tags;
		private static bool s_warned;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			int layer;
			if (layerName != null && Layers().TryGetValue(layerName, out layer)) return layer;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			// A null array gives 0 here, while Unity's GetMask throws ArgumentNullException.
			if (layerNames == null) return 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}

		public override string ToString() { return m_Mask.ToString(); }

		// The tags the project defines (Unity's built-in ones and the file's).
		internal static List<string> Tags()
		{
			Layers();
			return s_tags;
		}

		private static Dictionary<string, int> Layers()
		{
			if (s_layers != null) return s_layers;
			Dictionary<string, int> layers = new Dictionary<string, int>();
			string[] names = new string[32];
			List<string> tags = new List<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
			layers["Default"] = 0; layers["TransparentFX"] = 1; layers["Ignore Raycast"] = 2; layers["Water"] = 4; layers["UI"] = 5;
			string path = Application.dataPath + "/ProjectSettings/TagManager.json";
			bool loaded = false;
			try
			{
				if (File.Exists(path))
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
					{
						JsonElement e;
						if (doc.RootElement.TryGetProperty("layers", out e))
						{
							// Layers from the file are merged over the built-in ones, so the file
							// can renumber Default or the other built-in layers, whose names and
							// numbers Unity keeps fixed.
							foreach (JsonProperty p in e.EnumerateObject()) layers[p.Name] = p.Value.GetInt32();
						}
						if (doc.RootElement.TryGetProperty("tags", out e))
						{
							foreach (JsonElement t in e.EnumerateArray())
							{
								string tag = t.GetString();
								if (!tags.Contains(tag)) tags.Add(tag);
							}
						}
					}
					loaded = true;
				}
				else if (!s_warned)
				{
					s_warned = true;
					Debug.LogWarning("Tag and layer settings not found: " + path);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Tag and layer settings could not be read from " + path + ": " + e.Message);
			}
			foreach (KeyValuePair<string, int> p in layers)
			{
				if (p.Value >= 0 && p.Value < 32) names[p.Value] = p.Key;
			}
			s_names = names;
			s_tags = tags;
			// Without the file the built-in layers answer, and the file is looked for again next time.
			if (!loaded) return layers;
			s_layers = layers;
			return layers;
		}

		internal static void Reset()
		{
			s_layers = null;
			s_names = null;
			s_tags = null;
			s_warned = false;
		}
	}
}
