/*
 * Checks the settings system. Each test starts a host in a new data folder and opens Options from
 * the main menu, then changes settings by clicks, arrow keys or the static settings classes. It
 * compares the results with those classes, with Unity's QualitySettings, Screen and AudioListener,
 * and with the printed screen lines. SettingsProbe is a CoreObject that records each settings type
 * it is asked to apply, in call order. Alpha parses fade values from screen lines, Child finds
 * components by scene path, and SetField writes private fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using alrato;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Returns true for every apply call and keeps the settings types in order, so a test can count
	/// the calls.
	/// </summary>
	public class SettingsProbe : CoreObject
	{
		public List<SettingsType> applied = new List<SettingsType>();

		public override bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			applied.Add(settingsType);
			return true;
		}
	}

	public class SettingsTests
	{
		/// <summary>
		/// Shared by every host a test starts, and Screen clears it before each dump.
		/// </summary>
		private StringWriter m_pOutput = new StringWriter();

		private static string NewDataPath()
		{
			// A unique folder, created before the host uses it.
			string path = Path.Combine(Path.GetTempPath(), "frozen_state_tests", System.Guid.NewGuid().ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		// Starts the game and opens the options screen from the main menu.
		private Host.GameHost Start(string path)
		{
			Host.GameHost host = new Host.GameHost(path, m_pOutput);
			host.Execute("click _Scene/_MainMenu/Options");
			return host;
		}

		// The lines the screen command prints.
		private string[] Screen(Host.GameHost host)
		{
			m_pOutput.GetStringBuilder().Clear();
			host.Execute("screen");
			// Unlike the scene UI tests, entries are trimmed, so trailing '\r' or spaces do not
			// break exact matches.
			return m_pOutput.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
		}

		// The alpha a screen line starting with the text shows (1 when it shows none); fails when no line starts so.
		private static float Alpha(string[] screen, string start)
		{
			// The first line with the prefix is used. The search for " alpha " begins after the
			// prefix, so text inside it cannot match. For `... alpha 0.65 scale 1.00`, the result
			// is 0.65, parsed with the invariant culture so the decimal point always reads.
			string line = System.Array.Find(screen, l => l.StartsWith(start));
			Assert.NotNull(line);
			int at = line.IndexOf(" alpha ", start.Length);
			return at < 0 ? 1.0f : float.Parse(line.Substring(at + 7).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
		}

		private static T Child<T>(string root, string path) where T : Component
		{
			// The root is found by name, then the child by its relative path under it.
			return GameObject.Find(root).transform.Find(path).GetComponent<T>();
		}

		[Fact]
		public void SettingsLoadDefaultsThenTheSavedFile()
		{
			string path = NewDataPath();
			Host.GameHost host = Start(path);
			// No settings file exists before the first save, and the defaults are read.
			Assert.False(File.Exists(Tools.SettingsFile()));
			Assert.Equal(1920, Video.resolution.x);
			Assert.Equal(1.0f, Audio.volume);

			// Clicking the volume slider leaves it at 0.5, as the reload below shows.
			host.Execute("click Options/Audio/Volume");
			host.Execute("click Options/Save");
			Assert.True(File.Exists(Tools.SettingsFile()));

			string saved = File.ReadAllText(Tools.SettingsFile());
			// A second Start on the same folder loads the saved file. Saving again unchanged must
			// write identical text.
			host = Start(path);
			Assert.Equal(0.5f, Audio.volume);
			Assert.Equal("E", Control.GetText("action"));
			Assert.Contains("Options/Audio/Volume (slider) 0.50", Screen(host));
			host.Execute("click Options/Save");
			Assert.Equal(saved, File.ReadAllText(Tools.SettingsFile()));

			// a file without video and audio settings: the options show their defaults
			File.WriteAllText(Tools.SettingsFile(), "{\"control\": {}, \"video\": null, \"audio\": 0}");
			string[] screen = Screen(Start(path));
			Assert.Contains("Options/Video/Fullscreen (toggle) on", screen);
			Assert.Contains("Options/Audio/Footsteps (slider) 0.50", screen);
		}

		[Fact]
		public void VideoSettingsReachTheEngineAndLinkedObjects()
		{
			Start(NewDataPath());
			SettingsProbe probe = new GameObject("probe").AddComponent<SettingsProbe>();
			// Linking applies the current video settings to the probe once. Video.Apply makes the
			// second call.
			Tools.CreateLink(probe, VideoManager.instance);
			Assert.Equal(new[] { SettingsType.Video }, probe.applied);

			Video.shadowQuality = QualityType.VeryLow;
			Video.antiAliasing = AntiAliasingType.High;
			Video.vsync = VSyncType.Enabled;
			Video.resolution = new Vector2i(1280, 720);
			Video.fullscreen = false;
			Video.Apply();

			// The chosen VeryLow shadows, High anti-aliasing and enabled vsync appear as quality
			// level 1, a shadow distance of 40, 8 samples and a vSyncCount of 1.
			Assert.Equal(1, QualitySettings.GetQualityLevel());
			Assert.Equal(40.0f, QualitySettings.shadowDistance);
			Assert.Equal(8, QualitySettings.antiAliasing);
			Assert.Equal(1, QualitySettings.vSyncCount);
			Assert.Equal(1280, UnityEngine.Screen.width);
			Assert.False(UnityEngine.Screen.fullScreen);
			Assert.Equal(2, probe.applied.Count);
		}

		[Fact]
		public void OptionsScreenChangesAndAppliesSettings()
		{
			Host.GameHost host = Start(NewDataPath());

			host.Execute("click Options/Audio/Volume");
			// One arrow step is 0.125: volume goes from 0.5 to 0.625, and music from 0.5 to 0.375
			// with the left arrow.
			host.Execute("key RightArrow");
			Assert.Equal(0.625f, Audio.volume);
			Assert.Equal(0.625f, AudioListener.volume);
			host.Execute("click Options/Audio/Music");
			host.Execute("key LeftArrow");
			Assert.Equal(0.375f, UIManager.instance.audio.volume);

			host.Execute("click Options/Video/Effects");
			Assert.Contains("Options/Video/Effects/Drop-down List/Very High (label) \"Very High\"", Screen(host));
			host.Execute("click Options/Video/Effects/Drop-down List/Very High");
			Assert.Equal(QualityType.VeryHigh, Video.effectsQuality);
			Assert.True(QualitySettings.softVegetation);

			host.Execute("click Options/Video/VSync");
			Assert.Equal(VSyncType.Enabled, Video.vsync);
			Assert.Equal(1, QualitySettings.vSyncCount);
			Assert.Contains("Options/Video/VSync (toggle) on", Screen(host));
		}

		[Fact]
		public void NewResolutionIsKeptOrRevertedAfterFifteenSeconds()
		{
			Host.GameHost host = Start(NewDataPath());

			host.Execute("click Options/Video/Resolution");
			host.Execute("click Options/Video/Resolution/Drop-down List/1280x720");
			Assert.Equal(1280, UnityEngine.Screen.width);
			host.Execute("wait 1");
			// One second into the 15-second countdown, the popup shows 14.
			Assert.Contains("Options/Overlay/ConfirmPopup/Text (label) \"Do you want to keep this resolution?\\n14\"", Screen(host));
			host.Execute("click Options/Overlay/ConfirmPopup/Keep");
			// After Keep, waiting past the deadline reverts nothing, and the popup is gone.
			host.Execute("wait 16");
			Assert.Equal(1280, UnityEngine.Screen.width);
			Assert.Null(GameObject.Find("Options/Overlay/ConfirmPopup"));

			host.Execute("click Options/Video/Resolution");
			host.Execute("click Options/Video/Resolution/Drop-down List/1600x900");
			Assert.Equal(1600, UnityEngine.Screen.width);
			// 14 s and then 1.1 s makes 15.1 s, past the deadline, so the last kept resolution,
			// 1280x720, returns.
			host.Execute("wait 14");
			Assert.Equal(1600, UnityEngine.Screen.width);
			host.Execute("wait 1.1");
			Assert.Equal(1280, UnityEngine.Screen.width);
			Assert.Contains("Options/Video/Resolution (popup) \"1280x720\"", Screen(host));

			// in a window too the resolution kept is the one chosen
			host.Execute("click Options/Video/Fullscreen");
			host.Execute("click Options/Overlay/ConfirmPopup/Keep");
			host.Execute("click Options/Video/Resolution");
			host.Execute("click Options/Video/Resolution/Drop-down List/1600x900");
			host.Execute("click Options/Overlay/ConfirmPopup/Keep");
			host.Execute("click Options/Video/Resolution");
			host.Execute("click Options/Video/Resolution/Drop-down List/1280x720");
			// Revert returns to 1600x900, the resolution last kept while windowed.
			host.Execute("click Options/Overlay/ConfirmPopup/Revert");
			Assert.False(UnityEngine.Screen.fullScreen);
			Assert.Equal(1600, UnityEngine.Screen.width);
			// Closing and reopening Options makes the popup show the restored value.
			host.Execute("click _Scene/_MainMenu/Options");
			host.Execute("click _Scene/_MainMenu/Options");
			Assert.Contains("Options/Video/Resolution (popup) \"1600x900\"", Screen(host));
		}

		[Fact]
		public void LoadingScreenCyclesDotsAndBlinks()
		{
			Host.GameHost host = Start(NewDataPath());
			Assert.True(UIManager.instance.ActivateLoadingScreen(true));
			// About a second in, both label and dots are at alpha 0.6 to 0.7 with two dots, and
			// after 2.2 s more one dot shows.
			host.Execute("wait 1.01");

			string[] screen = Screen(host);
			Assert.InRange(Alpha(screen, "_Game/LoadingUI/Loading/Label (label) \"Loading\""), 0.6f, 0.7f);
			Assert.InRange(Alpha(screen, "_Game/LoadingUI/Loading/Dots (label) \"..\""), 0.6f, 0.7f);
			host.Execute("wait 2.2");
			Assert.InRange(Alpha(Screen(host), "_Game/LoadingUI/Loading/Dots (label) \".\""), 0.7f, 0.8f);
		}

		[Fact]
		public void WideScreenScalesTheWidgetsThatUseTheMaxRatio()
		{
			Host.GameHost host = Start(NewDataPath());
			Assert.Contains("Options/Background (sprite) window", Screen(host));

			host.Execute("click Options/Video/Resolution");
			host.Execute("click Options/Video/Resolution/Drop-down List/1280x720");
			// The background gains a scale suffix only at this resolution.
			Assert.Contains("Options/Background (sprite) window scale 1.11", Screen(host));
		}

		[Fact]
		public void MessageFadesInHoldsAndFadesOut()
		{
			Host.GameHost host = Start(NewDataPath());
			UIMessenger messenger = Child<UIMessenger>("UI Root", "Messenger");

			// After a 0.2 s fade-in, alpha is near half. At 2.2 s the message still shows, and by
			// 4.7 s it is gone.
			messenger.ShowMessage("Settings saved", LogType.Warning);
			host.Execute("wait 0.2");
			Assert.InRange(Alpha(Screen(host), "_Scene/UI Root/Messenger/Label (label) \"Settings saved\""), 0.4f, 0.6f);
			host.Execute("wait 2");
			Assert.Contains("_Scene/UI Root/Messenger/Label (label) \"Settings saved\"", Screen(host));
			host.Execute("wait 2.5");
			Assert.DoesNotContain("_Scene/UI Root/Messenger/Label (label) \"Settings saved\"", string.Join("\n", Screen(host)));
		}

		[Fact]
		public void PointerOverAWindowIsDetected()
		{
			Host.GameHost host = Start(NewDataPath());

			// The corner is off the options window, and the middle point is on it.
			host.Execute("mouse 20 20");
			Assert.False(WindowDetector.instance.isMouseOverWindow);
			host.Execute("mouse 960 600");
			Assert.True(WindowDetector.instance.isMouseOverWindow);
			Assert.Contains("Options/Background (hovered)", Screen(host));
		}

		[Fact]
		public void HintWindowShowsHintsWithTheirTagsReplaced()
		{
			Host.GameHost host = Start(NewDataPath());
			WindowHint hint = Child<WindowHint>("UI Root", "Hint");

			Assert.True(hint.ShowHint("HINT_INVENTORY"));
			host.Execute("wait 0.1");
			Assert.Contains("_Scene/UI Root/Hint/Caption (label) \"\\\"Inventory\\\"\"", Screen(host));

			// The control tag becomes the key's text, and text after the texture tag goes into a
			// separate label.
			Assert.True(hint.ShowHint("Flashlight", "Hold <fs_control_tag>flashlight</fs_control_tag> to recharge." +
				"<fs_tex_tag>manual/flashlight</fs_tex_tag>It lasts an hour."));
			host.Execute("wait 0.1");
			string[] screen = Screen(host);
			Assert.Contains("_Scene/UI Root/Hint/Text/Container/0_label (label) \"Hold F to recharge.\"", screen);
			Assert.Contains("_Scene/UI Root/Hint/Text/Container/44_label (label) \"It lasts an hour.\"", screen);

			host.Execute("click UI Root/Hint/Close");
			Assert.False(hint.isOpened);
			Assert.DoesNotContain("_Scene/UI Root/Hint", string.Join("\n", Screen(host)));

			// a help button placed without a collider makes its own: its click opens its hint
			GameObject help = NGUITools.AddChild(GameObject.Find("Options"));
			help.name = "Help";
			help.AddComponent<UISprite>();
			help.AddComponent<WindowHelpButton>().hintId = "HINT_INVENTORY";
			host.Execute("click Options/Help");
			Assert.True(hint.isOpened);
		}

		[Fact]
		public void NumericSlidersFollowTheirUISlider()
		{
			Host.GameHost host = Start(NewDataPath());
			// Builds a UIIntSlider by hand. Its private slider and label fields are set, then
			// Awake is called by reflection.
			GameObject go = new GameObject("Amount");
			go.AddComponent<UISprite>().width = 400;
			go.AddComponent<BoxCollider>();
			UISlider slider = go.AddComponent<UISlider>();
			UILabel label = new GameObject("Label").AddComponent<UILabel>();
			SetField(go.AddComponent<UIIntSlider>(), "m_pSlider", slider);
			UIIntSlider amount = go.GetComponent<UIIntSlider>();
			SetField(amount, "m_pLblCurrent", label);
			amount.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(amount, null);

			amount.units = "x";
			amount.max = 10;
			amount.min = 2;
			amount.currentValue = 6;
			// 6 in the range 2 to 10 gives (6 − 2) / (10 − 2) = 0.5, and 10 − 2 + 1 = 9 steps.
			Assert.Equal(0.5f, slider.value);
			Assert.Equal(9, slider.numberOfSteps);

			// Slider value 1 maps back to max, 10, and the label adds the units, "10x".
			slider.value = 1.0f;
			Assert.Equal(10, amount.currentValue);
			Assert.Equal("10x", label.text);
		}

		private static void SetField(object target, string name, object value)
		{
			// Only non-public instance fields are found.
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
