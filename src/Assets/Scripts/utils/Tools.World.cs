using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Scenes and their data, materials, units and colours.
	/// </summary>
	public static partial class Tools
	{
		// Resources folder of the path graphs: "path/(scene)" holds the graph bytes of the scene.
		public const string R_PATH_DATA = "path/";

		#region Scenes
		// The name of the loaded level.
		public static string GetSceneName()
		{
			return Application.loadedLevelName;
		}

		// The path graph of the scene (the bytes AstarPath deserializes), null if there is none.
		public static byte[] GetResourcePathData(string sceneName)
		{
			if (string.IsNullOrEmpty(sceneName))
			{
				return null;
			}

			TextAsset asset = Resources.Load(R_PATH_DATA + sceneName, typeof(TextAsset)) as TextAsset;
			return asset != null ? asset.bytes : null;
		}
		#endregion

		#region Materials
		// The surface material of the collider: its physic material's, else the default material.
		public static MaterialInfo GetMaterial(Collider collider, Vector3 point)
		{
			return InfoManager.GetMaterialInfo(collider != null ? collider.sharedMaterial : null);
		}

		public static void SetAlpha(Material material, float alpha)
		{
			if (material == null)
			{
				return;
			}

			Color color = material.color;
			color.a = alpha;
			material.color = color;
		}
		#endregion

		#region Units and time
		// metres per second to kilometres per hour
		public static float MStoKmH(float speed)
		{
			return speed * 3.6f;
		}

		// Seconds of a real 24-hour day to the logic seconds they last in the game, whose day is the weather's day
		// length (a real day without weather).
		public static float RealToWorldTime(float seconds)
		{
			if (WeatherManager.instance == null)
			{
				return seconds;
			}

			return WeatherManager.RealToWorldTime(seconds);
		}
		#endregion

		#region Colours
		// The colour of a temperature (degrees): from deep blue at the cold end of C_TEMPERATURE_RANGE through white at 0
		// to deep red at the hot end.
		public static Color TemperatureColor(float temperature)
		{
			Color32[] colors = Consts.TEMPERATURE_COLORS;
			Vector2 range = Consts.C_TEMPERATURE_RANGE;

			float t = Mathf.InverseLerp(range.x, range.y, temperature);
			int index = Mathf.Clamp(Mathf.RoundToInt(t * (colors.Length - 1)), 0, colors.Length - 1);

			return colors[index];
		}
		#endregion
	}
}
