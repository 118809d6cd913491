// Stand-in for UnityEngine.Application and AsyncOperation. Levels are not written as scenes: loading one
// destroys at once every root object not kept with DontDestroyOnLoad and sends OnLevelWasLoaded on the next frame.
// The host sets dataPath (the build output, holding Resources/ and ProjectSettings/) and persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public float progress { get { return 1f; } }
		public int priority { get; set; }
	}

	public static class Application
	{
		private static string s_dataPath;
		private static string s_persistentDataPath;
		private static readonly List<string> s_levels = new List<string>();
		private static string s_loadedLevelName = "main";
		private static int s_loadedLevel;
		private static bool s_quitting;

		// The folder holding Resources/ and ProjectSettings/ (the host sets it to the build output).
		public static string dataPath
		{
			get { return s_dataPath ?? (s_dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\')); }
			set { s_dataPath = value == null ? null : value.TrimEnd('/', '\\'); Resources.Reset(); LayerMask.Reset(); }
		}

		public static string persistentDataPath
		{
			get { return s_persistentDataPath ?? (s_persistentDataPath = Path.Combine(Path.GetTempPath(), "alrato-persistent")); }
			set { s_persistentDataPath = value == null ? null : value.TrimEnd('/', '\\'); }
		}

		#region levels

		public static string loadedLevelName { get { return s_loadedLevelName; } }

		private static List<string> Levels()
		{
			if (s_levels.Count == 0) s_levels.Add("main");
			return s_levels;
		}

		private static int LevelIndex(string name)
		{
			List<string> levels = Levels();
			int i = levels.IndexOf(name);
			if (i < 0)
			{
				levels.Add(name);
				i = levels.Count - 1;
			}
			return i;
		}

		public static void LoadLevel(string name)
		{
			if (string.IsNullOrEmpty(name)) { Debug.LogError("LoadLevel: no level name"); return; }
			Load(name, LevelIndex(name));
		}

		public static void LoadLevel(int index)
		{
			List<string> levels = Levels();
			if (index < 0 || index >= levels.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Load(levels[index], index);
		}

		private static void Load(string name, int index)
		{
			EngineLoop.DestroyScene();
			s_loadedLevelName = name;
			s_loadedLevel = index;
			Time.s_levelLoadTime = Time.time;
			EngineLoop.LevelLoaded(index);
		}

		#endregion

		#region quit

		// Set by Quit; the host ends its loop when it sees it.
		public static bool isQuitting { get { return s_quitting; } }

		public static void Quit()
		{
			if (s_quitting) return;
			s_quitting = true;
			EngineLoop.SendToAll("OnApplicationQuit", null, false);
		}

		#endregion

		public static bool isPlaying { get { return true; } }

		public static string version { get; set; } = "1.0";

		internal static void Reset()
		{
			s_levels.Clear();
			s_loadedLevelName = "main";
			s_loadedLevel = 0;
			s_quitting = false;
		}
	}
}
