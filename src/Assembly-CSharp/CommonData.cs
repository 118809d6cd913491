/*
 * Holds the game's version constants, three settings singletons (Video, Audio and Control) and the
 * enums those settings use. Each singleton keeps its values in a string-keyed ValueDictionary.
 * Every property getter reads its key with a default, so a missing key yields that default.
 * Setters only write the dictionary; Video.Apply and Audio.Apply then hand the change to
 * VideoManager or AudioManager through OnApplySettings. Serialize wraps the whole dictionary and
 * Deserialize replaces it, and Settings calls both for all three singletons together.
 */
using System;
using UnityEngine;

namespace alrato
{
#region Classes
	public static class Version
	{
		public enum Status
		{
			Alpha = 0,
			Beta,
			Release
		}

		public const byte MAJOR = 0;
		public const byte MINOR = 68;
		public const byte BUILD = 9;
		public const string DESCRIPTION = "Alpha 15";

		public const Status STATUS = Status.Alpha;
		
		/// <summary>
		/// Any status other than Beta or Release, including Alpha, yields "ALPHA".
		/// </summary>
		public static string GetTextStatus()
		{
			switch (STATUS)
			{
			case Status.Beta:
				return "BETA";
			case Status.Release:
				return "RELEASE";
			}
			
			return "ALPHA";
		}

		/// <summary>
		/// With MAJOR 0, MINOR 68 and BUILD 9 this gives "0.068 build 9 ALPHA": {1:000} pads the
		/// minor number to three digits, and the " build 9" piece already carries its leading
		/// space.
		/// </summary>
		public static string GetTextVersion()
		{
			return string.Format("{0}.{1:000}{2} {3}", MAJOR, MINOR, " build " + BUILD, GetTextStatus());
		}
	}

	public sealed class Video : Singleton<Video>, ISerializable
	{
		/// <summary>
		/// Stores every video option under a string key. Enum options are kept as int and cast back
		/// by the getters, so the enum numbering is part of the stored format.
		/// </summary>
		private ValueDictionary m_pSettings = new ValueDictionary();

		// Fields
		public static bool fullscreen
		{
			get { return instance.m_pSettings.GetValue("fullscreen", true); }
			set { instance.SetSetting("fullscreen", new Value(value)); }
		}

		public static Vector2i resolution
		{
			get { return instance.m_pSettings.GetValue("resolution", new Vector2i(800, 600)); }
			set { instance.SetSetting("resolution", new Value(value)); }
		}

	// Private & Scalable
		public static QualityType shadowResolution
		{
			get { return (QualityType)instance.m_pSettings.GetValue("shadow_resolution", 3); }
			set { instance.SetQuality("shadow_resolution", value); }
		}
		
		public static QualityType shadowFilter
		{
			get { return (QualityType)instance.m_pSettings.GetValue("shadow_filter", 3); }
			set { instance.SetQuality("shadow_filter", value); }
		}
		
		public static QualityType shadowQuality
		{
			// Default 6 is QualityType.Maximum, unlike the default of 3 (Medium) used by the other
			// quality keys. VideoManager also uses this value as the QualitySettings level index.
			get { return (QualityType)instance.m_pSettings.GetValue("shadow_quality", 6); }
			set { instance.SetQuality("shadow_quality", value); }
		}
		
		public static QualityType ssao
		{
			get { return (QualityType)instance.m_pSettings.GetValue("ssao", 3); }
			set { instance.SetQuality("ssao", value); }
		}
		
		public static QualityType hdof
		{
			get { return (QualityType)instance.m_pSettings.GetValue("hdof", 3); }
			set { instance.SetQuality("hdof", value); }
		}

		public static AntiAliasingType antiAliasing
		{
			// Stored as the enum's int, which equals the sample count (0, 2, 4 or 8) that
			// VideoManager passes straight to QualitySettings.antiAliasing.
			get { return (AntiAliasingType)instance.m_pSettings.GetValue("anti_aliasing", 0); }
			set { instance.SetSetting("anti_aliasing", new Value((int)value)); }
		}
		
		public static VSyncType vsync
		{
			get { return (VSyncType)instance.m_pSettings.GetValue("vsync", 0); }
			set { instance.SetSetting("vsync", new Value((int)value)); }
		}
		
		public static QualityType textureQuality
		{
			get { return (QualityType)instance.m_pSettings.GetValue("texture_quality", 3); }
			set { instance.SetQuality("texture_quality", value); }
		}
		
		public static QualityType lightQuality
		{
			get { return (QualityType)instance.m_pSettings.GetValue("light_quality", 3); }
			set { instance.SetQuality("light_quality", value); }
		}
		
		public static QualityType effectsQuality
		{
			get { return (QualityType)instance.m_pSettings.GetValue("effects_quality", 3); }
			set { instance.SetQuality("effects_quality", value); }
		}

		public static QualityType physicsQuality
		{
			get { return (QualityType)instance.m_pSettings.GetValue("physics_quality", 3); }
			set { instance.SetQuality("physics_quality", value); }
		}
		
		public static QualityType animationQuality
		{
			get { return (QualityType)instance.m_pSettings.GetValue("animation_quality", 3); }
			set { instance.SetQuality("animation_quality", value); }
		}

		public static float contrast
		{
			get { return instance.m_pSettings.GetValue("contrast", 1.0f); }
			set { instance.m_pSettings["contrast"] = value; }
		}
		
		public static float brightness
		{
			get { return instance.m_pSettings.GetValue("brightness", 0.0f); }
			set { instance.m_pSettings["brightness"] = value; }
		}
		
		// Methods
		// Protected methods
		public Value Serialize()
		{
			return new Value(m_pSettings);
		}
		
		public bool Deserialize(Value value)
		{
			// When ToDictionary yields null, an empty dictionary takes its place, so every getter
			// falls back to its default. The result is true in every case.
			m_pSettings = value.ToDictionary() ?? new ValueDictionary();
			return true;
		}
		
		private void SetSetting(string name, Value value)
		{
			m_pSettings[name] = value;
		}

		private void SetQuality(string name, QualityType value)
		{
			SetSetting(name, new Value((int)value));
		}

		// Public methods
		public static void Apply()
		{
			// Setters only change stored values, and nothing reaches the engine until this runs.
			// Value.invalid is passed because VideoManager reads the values from this class rather
			// than from the argument.
			VideoManager.instance.OnApplySettings(SettingsType.Video, Value.invalid);
		}
	}

	public sealed class Audio : Singleton<Audio>, ISerializable
	{
		private ValueDictionary m_pSettings = new ValueDictionary();

		// Fields
		public static float volume
		{
			get { return instance.m_pSettings.GetValue("volume", 50.0f); }
			// The master and effects volumes are percentages clamped to 0–100, so 120 is stored as
			// 100. The three volumes below are fractions clamped to 0–1, with a default of 0.5.
			set { instance.SetSetting("volume", new Value(Mathf.Clamp(value, 0.0f, 100.0f))); }
		}
		
		public static float effectsVolume
		{
			get { return instance.m_pSettings.GetValue("effects_volume", 50.0f); }
			set { instance.SetSetting("effects_volume", new Value(Mathf.Clamp(value, 0.0f, 100.0f))); }
		}

		public static float footStepsVolume
		{
			get { return instance.m_pSettings.GetValue("footsteps_volume", 0.5f); }
			set { instance.SetSetting("footsteps_volume", new Value(Mathf.Clamp01(value))); }
		}

		public static float backgroundVolume
		{
			get { return instance.m_pSettings.GetValue("background_volume", 0.5f); }
			set { instance.SetSetting("background_volume", new Value(Mathf.Clamp01(value))); }
		}

		public static float musicVolume
		{
			get { return instance.m_pSettings.GetValue("music_volume", 0.5f); }
			set { instance.SetSetting("music_volume", new Value(Mathf.Clamp01(value))); }
		}

		// Methods
		// Protected methods
		public Value Serialize()
		{
			return new Value(m_pSettings);
		}
		
		public bool Deserialize(Value value)
		{
			m_pSettings = value.ToDictionary() ?? new ValueDictionary();
			return true;
		}
		
		private void SetSetting(string name, Value value)
		{
			m_pSettings[name] = value;
		}

		// Public methods
		public static void Apply()
		{
			AudioManager.instance.OnApplySettings(SettingsType.Audio, Value.invalid);
		}
	}

	public sealed partial class Control : Singleton<Control>, ISerializable
	{
		private ValueDictionary m_pSettings = new ValueDictionary();

		// Protected methods
		public Value Serialize()
		{
			return new Value(m_pSettings);
		}
		
		public bool Deserialize(Value value)
		{
			m_pSettings = value.ToDictionary() ?? new ValueDictionary();
			return true;
		}

		// Public methods
		/// <summary>
		/// Keys bound to the action, primary first: names of KeyCode values from the "bindings" of the control settings.
		/// </summary>
		public static string[] GetKeys(string action)
		{
			// An empty array comes back when there is no bindings dictionary, when the action is
			// null, empty or unbound, or when its entry is not a list.
			ValueDictionary bindings = instance.m_pSettings.GetValue<ValueDictionary>("bindings", null);
			Value keys;
			if (bindings == null || string.IsNullOrEmpty(action) || !bindings.TryGetValue(action, out keys) || keys.ToList() == null)
				return new string[0];

			return keys.ToArray<string>();
		}

		/// <summary>
		/// Readable name of the primary key bound to the action.
		/// </summary>
		public static string GetText(string action)
		{
			return InputManager.GetText(action);
		}
	}

	/// <summary>
	/// Tells OnApplySettings implementations which group changed; Video.Apply sends Video and
	/// Audio.Apply sends Audio.
	/// </summary>
	public enum SettingsType
	{
		Core = 0,
		
		System,
		
		Control,
		
		Video,
		
		Audio
	}

	// Video types
	public enum QualityType
	{
		/// <summary>
		/// Order matters. VideoManager casts these values to the QualitySettings level index and
		/// the pixel light count, and SetupLight compares them with &lt; to enforce a minimum
		/// shadow level.
		/// </summary>
		Disabled = 0,

		VeryLow,

		Low,

		Medium,

		High,

		VeryHigh,

		Maximum
	}

	public enum AntiAliasingType
	{
		Disabled = 0,
		
		Low = 2,
		
		Medium = 4,
		
		High = 8
	}

	/// <summary>
	/// Cast directly to QualitySettings.vSyncCount, so Enabled waits for one vertical blank per
	/// frame.
	/// </summary>
	public enum VSyncType
	{
		Disabled = 0,
		
		Enabled
	}
#endregion
}
