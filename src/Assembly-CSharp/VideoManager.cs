/*
 * A manager that turns the Video settings into Unity Screen and QualitySettings values and passes
 * each settings call on to its linked core objects. The first instance becomes the static instance
 * in Awake, and any later one destroys itself. OnApplySettings does the engine work only for
 * SettingsType.Video, then forwards the call to each linked CoreObject. OnCreateLink refreshes
 * each newly linked object, and SetupLight sets a light's shadow mode from the same shadowQuality
 * setting.
 */
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;

using UnityEngine;
using Pathfinding;
using Pathfinding.Serialization.JsonFx;
using Debug = UnityEngine.Debug;

namespace alrato
{
	[AddComponentMenu("CyroZo/Managers/Video Manager")]
	public sealed class VideoManager : Manager
	{
		private static VideoManager s_instance = null;

		// Fields
		
		public static VideoManager instance
		{
			get { return s_instance; }
		}
		
		public override int type
		{
			get { return alrato.Manager.Video; }
		}

		// Private methods
		protected override void Awake()
		{
			if (s_instance != null)
			{
				// Destroy(this) removes this component only, not its GameObject.
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;
		}

		protected override void Start()
		{
			base.Start();
		}

		private void Update()
		{
		}

		// Public methods
		public override bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Video)
			{
				Vector2i res = alrato.Video.resolution;

				// Either dimension below the minimum resets both; for example, 1024x576 becomes
				// 800x600 because 576 < 600.
				if (res.x < 800 || res.y < 600)
				{
					res = new Vector2i(800, 600);
				}
				
				// SetResolution runs only when the size or fullscreen flag differs, which avoids a
				// needless mode switch.
				if (Screen.width != res.x || 
				    Screen.height != res.y || 
				    Screen.fullScreen != alrato.Video.fullscreen)
				{
					Screen.SetResolution(res.x, res.y, alrato.Video.fullscreen);
				}

				// The shadowQuality value (0–6) doubles as the Unity quality level index. It is
				// set before the overrides below because changing the level replaces the
				// individual QualitySettings values.
				QualitySettings.SetQualityLevel((int)alrato.Video.shadowQuality);
				
				// Values outside the enum take the Disabled settings: no cascades and a shadow
				// distance of 30.
				switch (alrato.Video.shadowQuality)
				{
				case QualityType.Disabled:
				default:
					QualitySettings.shadowCascades = 0;
					QualitySettings.shadowDistance = 30.0f;
					break;
				case QualityType.VeryLow: 
					QualitySettings.shadowCascades = 0;
					QualitySettings.shadowDistance = 40.0f;
					break;
				case QualityType.Low:
					QualitySettings.shadowCascades = 0;
					QualitySettings.shadowDistance = 40.0f;
					break;
				case QualityType.Medium: 
					QualitySettings.shadowCascades = 2;
					QualitySettings.shadowDistance = 40.0f;
					break;
				case QualityType.High: 
					QualitySettings.shadowCascades = 2;
					QualitySettings.shadowDistance = 45.0f;
					break;
				case QualityType.VeryHigh:
					QualitySettings.shadowCascades = 2;
					QualitySettings.shadowDistance = 50.0f;
					break;
				case QualityType.Maximum: 
					QualitySettings.shadowCascades = 4;
					QualitySettings.shadowDistance = 60.0f;
					break;
				}

				QualitySettings.shadowProjection = ShadowProjection.CloseFit;
				QualitySettings.antiAliasing = (int)alrato.Video.antiAliasing;
				QualitySettings.vSyncCount = (int)alrato.Video.vsync;
				// The light quality number becomes the per-pixel light count directly; for
				// example, High (4) allows four pixel lights.
				QualitySettings.pixelLightCount = (int)alrato.Video.lightQuality;
				
				// masterTextureLimit 2 shows textures at a quarter of full size, 1 at half and 0
				// at full. This switch has no default, so a value outside the enum leaves both
				// settings as the quality level set them.
				switch (alrato.Video.textureQuality)
				{
				case QualityType.Disabled:
				case QualityType.VeryLow:
				case QualityType.Low: 
					QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
					QualitySettings.masterTextureLimit = 2;
					break;
				case QualityType.Medium: 
					QualitySettings.masterTextureLimit = 2;
					QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
					break;
				case QualityType.High:
				case QualityType.VeryHigh:
					QualitySettings.masterTextureLimit = 1;
					QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
					break;
				case QualityType.Maximum: 
					QualitySettings.masterTextureLimit = 0;
					QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
					break;
				}

				switch (alrato.Video.effectsQuality)
				{
				case QualityType.Disabled:
				case QualityType.VeryLow:
				case QualityType.Low:
				case QualityType.Medium:
				default:
					QualitySettings.softVegetation = false;
					break;
				case QualityType.High:
				case QualityType.VeryHigh:
				case QualityType.Maximum: 
					QualitySettings.softVegetation = true;
					break;
				}

				switch (alrato.Video.animationQuality)
				{
				case QualityType.Disabled:
				case QualityType.VeryLow:
				case QualityType.Low:
				default:
					QualitySettings.blendWeights = BlendWeights.OneBone;
					break;
				case QualityType.Medium:
				case QualityType.High:
					QualitySettings.blendWeights = BlendWeights.TwoBones;
					break;
				case QualityType.VeryHigh:
				case QualityType.Maximum: 
					QualitySettings.blendWeights = BlendWeights.FourBones;
					break;
				}

				// The default case covers Disabled and out-of-range values with a budget of 128,
				// and the budget rises with each step to 4096 at Maximum.
				switch (alrato.Video.physicsQuality)
				{
				default:
					QualitySettings.particleRaycastBudget = 128;
					break;
				case QualityType.VeryLow:
					QualitySettings.particleRaycastBudget = 256;
					break;
				case QualityType.Low:
					QualitySettings.particleRaycastBudget = 512;
					break;
				case QualityType.Medium:
					QualitySettings.particleRaycastBudget = 1024;
					break;
				case QualityType.High:
					QualitySettings.particleRaycastBudget = 1536;
					break;
				case QualityType.VeryHigh:
					QualitySettings.particleRaycastBudget = 2048;
					break;
				case QualityType.Maximum:
					QualitySettings.particleRaycastBudget = 4096;
					break;
				}
				
				
				// The values are read back from QualitySettings and Screen, so the log shows what
				// the engine holds after the changes.
				string message = 
					"Video settings applied. , " +
					"Quality level: " + QualitySettings.GetQualityLevel() + ", " +
					"particle raycast budget: " + QualitySettings.particleRaycastBudget + ", " +
					"lend weights: " + QualitySettings.blendWeights + ", " +
					"soft vegetation: " + QualitySettings.softVegetation + ", " +
					"anisotropic filtering: " + QualitySettings.anisotropicFiltering + ", " +
					"master texture limit: " + QualitySettings.masterTextureLimit + ", " +
					"pixel light count: " + QualitySettings.pixelLightCount + ", " +
					"vsync count: " + QualitySettings.vSyncCount + ", " +
					"anti aliasing: " + QualitySettings.antiAliasing + ", " +
					"shadow projection: " + QualitySettings.shadowProjection + ", " +
					"shadow cascades: " + QualitySettings.shadowCascades + ", " +
					"shadow distance: " + QualitySettings.shadowDistance + ", " +
					"fullScreen: " + Screen.fullScreen + ", " +
					"resolution: (" + Screen.currentResolution.width + ", " + 
					Screen.currentResolution.height + ")";
				Log.Info(message);
			}
			
			// Runs for every settings type passed here, so linked CoreObjects get the same type
			// and argument. Links that are not CoreObjects are skipped.
			foreach (ILinkable linkable in links)
			{
				CoreObject core = linkable as CoreObject;
				if (core != null)
				{
					core.OnApplySettings(settingsType, settings);
				}
			}
			
			return true;
		}
		
		public static void SetupLight(Light light, bool shadows)
		{
			SetupLight(light, shadows, QualityType.Disabled, -1);
		}
		
		/// <summary>
		/// A layers value of -1 keeps the light's culling mask. A shadowQuality below
		/// shadowsMinLevel means no shadows; for example, minimum Medium with setting Low gives
		/// None. VeryLow to Medium give hard shadows, and High or above give soft ones. The short
		/// overload passes Disabled, so no setting falls below its minimum.
		/// </summary>
		public static void SetupLight(Light light, bool shadows, QualityType shadowsMinLevel, int layers)
		{
			if (shadows)
			{
				if (layers != -1)
				{
					light.cullingMask = layers;
				}
				
				QualityType quality = alrato.Video.shadowQuality;
				
				if (quality < shadowsMinLevel)
				{
					quality = QualityType.Disabled;
				}
				
				switch (quality)
				{
				case QualityType.Disabled:
				default:
					light.shadows = LightShadows.None;
					break;
				case QualityType.VeryLow:
					light.shadows = LightShadows.Hard;
					break;
				case QualityType.Low:
					light.shadows = LightShadows.Hard;
					break;
				case QualityType.Medium:
					light.shadows = LightShadows.Hard;
					break;
				case QualityType.High:
				case QualityType.VeryHigh:
					light.shadows = LightShadows.Soft;
					break;
				case QualityType.Maximum:
					light.shadows = LightShadows.Soft;
					break;
				}
			}
			else
			{
				light.shadows = LightShadows.None;
			}
		}

		/// <summary>
		/// A newly linked CoreObject receives the current video settings at once, as a Video call
		/// with Value.invalid.
		/// </summary>
		public override void OnCreateLink(ILinkable another)
		{
			CoreObject core = another as CoreObject;
			if (core != null)
			{
				core.OnApplySettings(SettingsType.Video, Value.invalid);
			}
		}
	}
}
