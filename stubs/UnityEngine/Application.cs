// Stand-in for UnityEngine.Application, AsyncOperation and RuntimePlatform. Levels are not written as scenes: loading one
// destroys at once every root object not kept with DontDestroyOnLoad and sends OnLevelWasLoaded on the next frame.
// The host sets dataPath (the build output, holding Resources/ and ProjectSettings/) and persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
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

		public static string temporaryCachePath { get { return Path.GetTempPath().TrimEnd('/', '\\'); } }

		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

		#region levels

		public static string loadedLevelName { get { return s_loadedLevelName; } }

		public static int loadedLevel { get { return s_loadedLevel; } }

		public static int levelCount { get { Levels(); return s_levels.Count; } }

		public static bool isLoadingLevel { get { return false; } }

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

		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }

		public static AsyncOperation LoadLevelAsync(int index) { LoadLevel(index); return new AsyncOperation(); }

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

		public static void CancelQuit() { s_quitting = false; }

		#endregion

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		public static bool isWebPlayer { get { return false; } }

		public static bool isMobilePlatform { get { return false; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static string version { get; set; } = "1.0";

		public static string unityVersion { get { return "4.6.0f1"; } }

		public static string productName { get; set; } = "CyroZo";

		public static string companyName { get; set; } = "alrato";

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static void OpenURL(string url) { }

		internal static void Reset()
		{
			s_levels.Clear();
			s_loadedLevelName = "main";
			s_loadedLevel = 0;
			s_quitting = false;
		}
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
		Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
		Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
		ChineseTraditional = 41, Unknown = 42
	}
}
