// Stand-in for UnityEngine.QualitySettings, AnisotropicFiltering, BlendWeights and ShadowProjection: the rendering quality
// the game sets and reads back. The project defines seven quality levels (the game's QualityType names); the values start at
// Unity's defaults. Anti-aliasing takes only 0, 2, 4 or 8 samples (other values round down), v-sync 0..4.
namespace UnityEngine
{
	public enum AnisotropicFiltering
	{
		Disable = 0,
		Enable = 1,
		ForceEnable = 2
	}

	public enum BlendWeights
	{
		OneBone = 1,
		TwoBones = 2,
		FourBones = 4
	}

	public enum ShadowProjection
	{
		CloseFit = 0,
		StableFit = 1
	}

	public static class QualitySettings
	{
		private static readonly string[] s_names = { "Disabled", "Very Low", "Low", "Medium", "High", "Very High", "Maximum" };

		private static int s_level;
		private static int s_antiAliasing;
		private static int s_vSyncCount;

		static QualitySettings()
		{
			EngineLoop.onReset += Reset;
			Reset();
		}

		internal static void Reset()
		{
			s_level = s_names.Length - 1;
			s_antiAliasing = 0;
			s_vSyncCount = 1;
			pixelLightCount = 4;
			shadowCascades = 4;
			shadowDistance = 150f;
			shadowProjection = ShadowProjection.StableFit;
			masterTextureLimit = 0;
			anisotropicFiltering = AnisotropicFiltering.Enable;
			softVegetation = true;
			blendWeights = BlendWeights.FourBones;
			particleRaycastBudget = 4096;
		}

		public static string[] names { get { return (string[])s_names.Clone(); } }

		public static int GetQualityLevel() { return s_level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			// Only the index changes, clamped to 0..6, and applyExpensiveChanges is ignored; in
			// Unity a new level also replaces pixelLightCount, the shadow settings, anti-aliasing
			// and the rest with that level's values.
			s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
		}

		public static int antiAliasing
		{
			get { return s_antiAliasing; }
			set { s_antiAliasing = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0; }
		}

		public static int vSyncCount
		{
			get { return s_vSyncCount; }
			set { s_vSyncCount = Mathf.Clamp(value, 0, 4); }
		}

		public static int pixelLightCount { get; set; }
		public static int shadowCascades { get; set; }
		public static float shadowDistance { get; set; }
		public static ShadowProjection shadowProjection { get; set; }
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public static bool softVegetation { get; set; }
		public static BlendWeights blendWeights { get; set; }
		public static int particleRaycastBudget { get; set; }
	}
}
