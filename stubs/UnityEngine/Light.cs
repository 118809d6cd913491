// Stand-in for UnityEngine.Light, LightType, LightShadows, LightRenderMode, RenderSettings, FogMode, WindZone and
// WindZoneMode: they keep the values the game sets (nothing is lit or blown).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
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
		Auto = 0,
		ForcePixel = 1,
		ForceVertex = 2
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
		public float shadowBias { get; set; } = 0.05f;
		public float shadowSoftness { get; set; } = 4f;
		public float shadowSoftnessFade { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
		public LightRenderMode renderMode { get; set; }
		public Texture cookie { get; set; }
		public float cookieSize { get; set; } = 10f;
		public Flare flare { get; set; }
		public float bounceIntensity { get; set; } = 1f;
		public bool alreadyLightmapped { get; set; }
		public Vector2 areaSize { get; set; } = new Vector2(1f, 1f);

		public Light()
		{
			s_lights.Add(this);
		}

		// The enabled lights of a type on active objects whose culling mask takes the layer.
		public static Light[] GetLights(LightType type, int layer)
		{
			s_lights.RemoveAll(l => l.m_destroyed);
			List<Light> result = new List<Light>();
			foreach (Light l in s_lights)
			{
				if (l.type != type || !l.isActiveAndEnabled || !l.m_gameObject.m_live) continue;
				if (layer >= 0 && layer < 32 && (l.cullingMask & (1 << layer)) == 0) continue;
				result.Add(l);
			}
			return result.ToArray();
		}
	}

	public class Flare : Object
	{
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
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
		Directional = 0,
		Spherical = 1
	}

	public class WindZone : Component
	{
		public WindZoneMode mode { get; set; }
		public float radius { get; set; } = 20f;
		public float windMain { get; set; } = 1f;
		public float windTurbulence { get; set; } = 1f;
		public float windPulseMagnitude { get; set; } = 0.5f;
		public float windPulseFrequency { get; set; } = 0.01f;
	}
}
