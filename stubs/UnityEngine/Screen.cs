// Stand-in for UnityEngine.Screen and Resolution: the game window. The display offers a fixed list of resolutions (the
// desktop being the largest, 1920x1200); the window starts at 1024x768 windowed; SetResolution changes width, height and
// full screen at once. currentResolution is the window's size in full screen and the desktop's otherwise, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen
	{
		private static readonly int[,] s_sizes = new int[,]
		{
			{ 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 },
			{ 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }
		};

		private const int C_START_WIDTH = 1024;
		private const int C_START_HEIGHT = 768;
		private const int C_REFRESH_RATE = 60;

		private static int s_width = C_START_WIDTH;
		private static int s_height = C_START_HEIGHT;
		private static bool s_fullScreen = false;

		static Screen()
		{
			EngineLoop.onReset += Reset;
		}

		internal static void Reset()
		{
			s_width = C_START_WIDTH;
			s_height = C_START_HEIGHT;
			s_fullScreen = false;
		}

		public static int width { get { return s_width; } }

		public static int height { get { return s_height; } }

		public static bool fullScreen
		{
			get { return s_fullScreen; }
			set { s_fullScreen = value; }
		}

		// Every resolution the display supports, smallest first.
		public static Resolution[] resolutions
		{
			get
			{
				List<Resolution> list = new List<Resolution>();
				for (int i = 0; i < s_sizes.GetLength(0); i++)
					list.Add(new Resolution { width = s_sizes[i, 0], height = s_sizes[i, 1], refreshRate = C_REFRESH_RATE });
				return list.ToArray();
			}
		}

		public static Resolution currentResolution
		{
			get
			{
				if (s_fullScreen) return new Resolution { width = s_width, height = s_height, refreshRate = C_REFRESH_RATE };
				Resolution[] all = resolutions;
				return all[all.Length - 1];
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_width = Mathf.Max(1, width);
			s_height = Mathf.Max(1, height);
			s_fullScreen = fullscreen;
		}
	}
}
