// Stand-in for UnityEngine.Resources: loads from Application.dataPath + "/Resources" (paths without extension, any letter
// case, as in Unity). Text files (.json, .txt, .bytes, …) are TextAssets; "name.prefab.json" files are prefabs (see
// PrefabLoader.cs), kept as inactive templates outside the scene; any other asset type asked for (Texture2D, AudioClip,
// Material, …) is a blank placeholder of that type named after the path, the same instance each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		internal const string C_PREFAB_EXT = ".prefab.json";

		private static readonly string[] s_textExts = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		private static readonly string[] s_imageExts = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".tif", ".tiff", ".bmp", ".gif", ".exr" };
		private static readonly string[] s_audioExts = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

		private static Dictionary<string, List<string>> s_index;		// lower-case path without extension -> files
		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, TextAsset> s_texts = new Dictionary<string, TextAsset>();
		private static readonly Dictionary<string, List<Object>> s_placeholders = new Dictionary<string, List<Object>>();

		private static string Root { get { return Application.dataPath + "/Resources"; } }

		#region Load

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Key(path);

			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || (type.IsInterface && !typeof(Object).IsAssignableFrom(type)))
			{
				GameObject template = Prefab(key);
				if ((object)template == null) return null;
				if (type == typeof(GameObject)) return template;
				return template.GetComponent(type);
			}
			if (type == typeof(TextAsset)) return Text(key);
			if (type == typeof(Object))
			{
				GameObject template = Prefab(key);
				if ((object)template != null) return template;
				TextAsset text = Text(key);
				if ((object)text != null) return text;
				string file = FindFile(key, s_imageExts);
				if (file != null) return Placeholder(key, typeof(Texture2D), path);
				file = FindFile(key, s_audioExts);
				if (file != null) return Placeholder(key, typeof(AudioClip), path);
				file = FindFile(key, new[] { ".mat" });
				if (file != null) return Placeholder(key, typeof(Material), path);
				return null;
			}
			// No file is looked up on this path, so asking for such a type gives a placeholder
			// even when nothing exists at the path, where Unity returns null.
			return Placeholder(key, type, path);
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		// Every file in the folder and its subfolders that loads as the type (placeholder types: the files that exist).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Key(path ?? "");
			List<string> keys = new List<string>();
			foreach (string k in Index().Keys)
			{
				if (key.Length == 0 || k == key || k.StartsWith(key + "/")) keys.Add(k);
			}
			keys.Sort(StringComparer.Ordinal);
			List<Object> result = new List<Object>();
			foreach (string k in keys)
			{
				Object o = Load(k, type);
				if ((object)o != null && type.IsInstanceOfType(o) && !result.Contains(o)) result.Add(o);
			}
			return result.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing and only hands back a new AsyncOperation, unlike Unity, which unloads
			// the assets nothing references any more.
			return new AsyncOperation();
		}

		/// <summary>
		/// The empty body keeps the asset cached, so a later Load returns the same object, unlike
		/// Unity, which frees the asset and reloads it from disk on its next use.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		#endregion

		#region files

		private static string Key(string path)
		{
			return path.Replace('\\', '/').Trim().Trim('/').ToLowerInvariant();
		}

		private static Dictionary<string, List<string>> Index()
		{
			if (s_index != null) return s_index;
			Dictionary<string, List<string>> index = new Dictionary<string, List<string>>();
			string root = Root;
			if (Directory.Exists(root))
			{
				foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
					if (rel.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || rel.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)) continue;
					string lower = rel.ToLowerInvariant();
					string key = lower.EndsWith(C_PREFAB_EXT) ? lower.Substring(0, lower.Length - C_PREFAB_EXT.Length) : StripExtension(lower);
					List<string> files;
					if (!index.TryGetValue(key, out files)) index[key] = files = new List<string>();
					files.Add(file);
				}
			}
			s_index = index;
			return index;
		}

		private static string StripExtension(string rel)
		{
			int slash = rel.LastIndexOf('/');
			int dot = rel.LastIndexOf('.');
			return dot > slash ? rel.Substring(0, dot) : rel;
		}

		private static string FindFile(string key, string[] exts)
		{
			List<string> files;
			if (!Index().TryGetValue(key, out files)) return null;
			foreach (string f in files)
			{
				string lower = f.ToLowerInvariant();
				if (lower.EndsWith(C_PREFAB_EXT)) continue;
				foreach (string e in exts)
				{
					if (lower.EndsWith(e)) return f;
				}
			}
			return null;
		}

		private static string FindPrefabFile(string key)
		{
			List<string> files;
			if (!Index().TryGetValue(key, out files)) return null;
			foreach (string f in files)
			{
				if (f.EndsWith(C_PREFAB_EXT, StringComparison.OrdinalIgnoreCase)) return f;
			}
			return null;
		}

		private static string LastPart(string path)
		{
			path = path.Replace('\\', '/').TrimEnd('/');
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		#endregion

		#region assets

		private static GameObject Prefab(string key)
		{
			GameObject template;
			if (s_prefabs.TryGetValue(key, out template)) return template;
			string file = FindPrefabFile(key);
			s_prefabs[key] = null;	// a prefab that names itself as an asset gets null, not a loop
			template = file == null ? null : PrefabLoader.Load(file, key);
			s_prefabs[key] = template;
			return template;
		}

		private static TextAsset Text(string key)
		{
			TextAsset text;
			if (s_texts.TryGetValue(key, out text)) return text;
			string file = FindFile(key, s_textExts);
			if (file == null)
			{
				// Any other non-art file also reads as text, as Unity's TextAsset does for its own list of extensions.
				List<string> files;
				if (Index().TryGetValue(key, out files))
				{
					foreach (string f in files)
					{
						string lower = f.ToLowerInvariant();
						if (lower.EndsWith(C_PREFAB_EXT) || Array.Exists(s_imageExts, lower.EndsWith) || Array.Exists(s_audioExts, lower.EndsWith)) continue;
						file = f;
						break;
					}
				}
			}
			text = file == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			s_texts[key] = text;
			return text;
		}

		private static Object Placeholder(string key, Type type, string path)
		{
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract || type == typeof(Object) || !typeof(Object).IsAssignableFrom(type)) return null;
			List<Object> list;
			if (!s_placeholders.TryGetValue(key, out list)) s_placeholders[key] = list = new List<Object>();
			foreach (Object o in list)
			{
				if (type.IsInstanceOfType(o)) return o;
			}
			Object made;
			// The placeholder texture is 64×64 whatever the image's size, and the material uses
			// the Diffuse shader rather than what the .mat file holds, so neither matches the
			// asset as Unity's would.
			if (type == typeof(Texture2D)) made = new Texture2D(64, 64);
			else if (type == typeof(Material)) made = new Material(Shader.Find("Diffuse"));
			else
			{
				try { made = (Object)Activator.CreateInstance(type, true); }
				catch (Exception) { made = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); made.NewInstanceId(); }
			}
			made.name = LastPart(path);
			list.Add(made);
			made.OnLoadedAsResource(key);
			return made;
		}

		#endregion

		// Forgets the folder index and everything loaded (EngineLoop.Reset, a new Application.dataPath).
		internal static void Reset()
		{
			s_index = null;
			foreach (GameObject t in s_prefabs.Values)
			{
				if ((object)t != null) EngineLoop.DestroyNow(t);
			}
			s_prefabs.Clear();
			s_texts.Clear();
			s_placeholders.Clear();
		}
	}
}
