// Stand-in for UnityEngine.Time: game and real time as EngineLoop.Step advances them. "Real" time is the real time the host
// passes to each step (not the wall clock), so that runs are repeatable; inside FixedUpdate, time and deltaTime are the fixed ones.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static float s_deltaTime;
		internal static double s_fixedTime;
		internal static float s_unscaledTime;
		internal static float s_unscaledDeltaTime;
		internal static float s_realtime;
		internal static float s_smoothDeltaTime;
		internal static float s_levelLoadTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		private static float s_fixedDeltaTime = 0.02f;
		private static float s_timeScale = 1f;

		public static float time { get { return (float)(s_inFixedStep ? s_fixedTime : s_time); } }

		public static float deltaTime { get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; } }

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }

		public static float realtimeSinceStartup { get { return s_realtime; } }

		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_time = s_fixedTime = 0.0;
			s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = s_realtime = s_smoothDeltaTime = s_levelLoadTime = 0f;
			s_frameCount = 0;
			s_inFixedStep = false;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1f;
		}
	}
}
