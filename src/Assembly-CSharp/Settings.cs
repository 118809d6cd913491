/*
 * Saves and loads the control, video and audio singletons as one JSON document, with one section
 * for each. Load prefers the settings file; without one it reads the bundled default_settings
 * resource and replaces the resolution with the last entry of Screen.resolutions. Load itself
 * calls no Apply.
 */
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace alrato
{
	public sealed class Settings : Singleton<Settings>, ISerializable
	{
		// Protected methods
		public Value Serialize()
		{
			Value node = new Value(new ValueDictionary());
			
			node["control"] = Control.instance.Serialize();
			node["video"] = Video.instance.Serialize();
			node["audio"] = Audio.instance.Serialize();
			
			return node;
		}
		
		public bool Deserialize(Value value)
		{
			Control.instance.Deserialize(value["control"]);
			Video.instance.Deserialize(value["video"]);
			Audio.instance.Deserialize(value["audio"]);
			
			return true;
		}
		
		// Public methods
		public static bool Load()
		{
			string path = Tools.SettingsFile();

			Value settings;

			bool originalSettings = true;
			if (Tools.FileIsExists(path))
			{
				settings = JSON.Load(path);
				originalSettings = false;
			}
			else
			{
				settings = JSON.LoadResource("default_settings");
			}
			
			bool result = instance.Deserialize(settings);

			if (originalSettings)
			{
				Resolution res = Screen.resolutions[Screen.resolutions.Length - 1];
				Video.resolution = new Vector2i(res.width, res.height);
			}
			
			return result;
		}
		
		public static void Save()
		{
			JSON.Save(Tools.SettingsFile(), instance.Serialize());
		}
	}
}
