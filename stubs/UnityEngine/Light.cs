// Stand-in for UnityEngine.Light, LightType, LightShadows, LightRenderMode, RenderSettings, FogMode, WindZone and
// WindZoneMode: they keep the values the game sets (nothing is lit or blown).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Spot is missing, though Unity defines it as 0, so a LightType cast from 0 has no name here.
	/// </summary>
	public enum LightType
	{
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public enum LightRenderMode
	{
		Auto = 0
	}

	public class Light : Behaviour
	{
		private static readonly List<Light> s_lights = new List<Light>();

		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
		public LightRenderMode renderMode { get; set; }

		public Light()
		{
			s_lights.Add(this);
		}
	}

	/// <summary>
	/// Exponential is missing, though Unity defines it as 2 between these two.
	/// </summary>
	public enum FogMode
	{
		Linear = 1,
		ExponentialSquared = 3
	}

	public sealed class RenderSettings : Object
	{
		static RenderSettings()
		{
			EngineLoop.onReset += Reset;
		}

		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static float flareFadeSpeed { get; set; } = 3f;
		public static Material skybox { get; set; }

		private static void Reset()
		{
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			haloStrength = 0.5f;
			flareStrength = 1f;
			flareFadeSpeed = 3f;
			skybox = null;
		}
	}

	public enum WindZoneMode
	{
		Directional = 0
	}

	public class WindZone : Component
	{
		public WindZoneMode mode { get; set; }
		public float radius { get; set; } = 20f;
	}
}
