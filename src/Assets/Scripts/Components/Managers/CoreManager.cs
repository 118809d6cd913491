/*
 * Keeps the game clock in static fields, so any code reads it through the static properties
 * without holding the component. The first CoreManager to wake resets the clock and survives scene
 * loads. Each Update adds Unity's frame time to game time and, scaled by logicTimeScale, to logic
 * time. Pause and Resume stop and restart that advance, and emit ON_PAUSE or ON_RESUME only when
 * the state changes.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The game clock: frame counter, game and logic time, pause (signal 100) and resume (signal 101).
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Core Manager")]
	public sealed class CoreManager : Manager
	{
		public const int ON_PAUSE = 100;
		public const int ON_RESUME = 101;

		private static CoreManager s_instance = null;

		private static int s_frame = 0;
		private static float s_time = 0.0f;
		private static float s_deltaTime = 0.0f;
		private static float s_logicTime = 0.0f;
		private static float s_logicTimeScale = 1.0f;
		private static bool s_isPaused = false;

		// Private methods
		protected override void Awake()
		{
			// A later duplicate removes only its own component and skips base.Awake, so it never
			// resets the running clock.
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;
			s_frame = 0;
			s_time = s_deltaTime = s_logicTime = 0.0f;
			s_logicTimeScale = 1.0f;
			s_isPaused = false;

			DontDestroyOnLoad(gameObject);
		}

		private void Update()
		{
			++s_frame;

			// While paused, deltaTime is 0, so time and logic time hold still while frame keeps
			// counting.
			s_deltaTime = s_isPaused ? 0.0f : Time.deltaTime;
			s_time += s_deltaTime;
			s_logicTime += s_deltaTime * s_logicTimeScale;
		}

		// Public methods
		public static bool FrameIsUpdatable(int n)
		{
			// An n of 0 or 1 passes every frame; n = 3 passes frames 0, 3, 6 and so on.
			return n <= 1 || s_frame % n == 0;
		}

		public static void Pause()
		{
			if (s_isPaused)
				return;

			s_isPaused = true;

			if (s_instance != null)
				s_instance.EmitSignal(ON_PAUSE);
		}

		public static void Resume()
		{
			if (!s_isPaused)
				return;

			s_isPaused = false;

			if (s_instance != null)
				s_instance.EmitSignal(ON_RESUME);
		}

		// Fields
		public static CoreManager instance { get { return s_instance; } }
		public override int type { get { return alrato.Manager.Core; } }

		public static int frame { get { return s_frame; } }
		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		/// <summary>
		/// Unity's unscaled frame time, which ignores both this pause and Time.timeScale.
		/// </summary>
		public static float realDeltaTime { get { return Time.unscaledDeltaTime; } }
		public static float fixedDeltaTime { get { return s_isPaused ? 0.0f : Time.fixedDeltaTime; } }
		public static float logicTime { get { return s_logicTime; } }
		public static float logicDeltaTime { get { return s_deltaTime * s_logicTimeScale; } }
		public static bool isPaused { get { return s_isPaused; } }

		public static float logicTimeScale
		{
			get { return s_logicTimeScale; }
			set { s_logicTimeScale = value; }
		}
	}
}
