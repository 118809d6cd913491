/*
 * Connects the options screen's sliders, drop-downs and checkboxes to the Audio and Video
 * settings. Awake checks each serialized control and logs an error for any left unassigned. For
 * each control that is present, it registers a getter that reads the current setting and a change
 * handler that writes it back. Each handler takes the new value from the control, returns early
 * when it equals the stored setting, and otherwise assigns it and calls Apply on Audio or Video.
 * The static name tables give the labels PreferencesEnumerator shows for each raw value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
    public class PreferencesLayer : MonoBehaviour
    {
        [SerializeField]
        private UIButton m_pDifficulty;
        [SerializeField]
        private UIButton m_pLanguage;
        [SerializeField]
        private UISlider m_pSliderVolume;
        [SerializeField]
        private UISlider m_pSliderVolumeEffects;
        [SerializeField]
        private UISlider m_pSliderVolumeFootsteps;
        [SerializeField]
        private UISlider m_pSliderVolumeAmbient;
        [SerializeField]
        private UISlider m_pSliderVolumeMusic;
        [SerializeField]
        private UIToggle m_pFullscreen;
        [SerializeField]
        private UISlider m_pSliderBrightness;
        [SerializeField]
        private UISlider m_pSliderContrast;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownAA;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownEffects;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownTextures;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownShadowsQuality;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownShadowsResolution;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownShadowsFilter;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownLighting;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownAnimation;
        [SerializeField]
        private QualityOptionsDropDown m_pDropDownPhysics;
        [SerializeField]
        private CheckBox m_pCheckboxSSAO;
        [SerializeField]
        private CheckBox m_pCheckboxVSync;
        [SerializeField]
        private CheckBox m_pCheckboxHDOF;
        /// <summary>
        /// Labels for QualityType values keyed by integer value; PreferencesEnumerator.GetName
        /// looks names up here, so every value a quality drop-down can show needs an entry.
        /// </summary>
        public static Dictionary<int, string> m_qualityTypeNames = new Dictionary<int, string>()
        {
            { 0, "Disabled" },
            { 1, "Very Low" },
            { 2, "Low" },
            { 3, "Medium" },
            { 4, "High" },
            { 5, "Very High" },
            { 6, "Maximum" }
        };
        /// <summary>
        /// Keys are raw stored values, not list positions, which is why they jump from 0 to 2, 4
        /// and 8.
        /// </summary>
        public static Dictionary<int, string> m_AATypeNames = new Dictionary<int, string>()
        {
            { 0, "Disabled" },
            { 2, "MSAA 2x" },
            { 4, "MSAA 4x" },
            { 8, "MSAA 8x" }
        };
        /// <summary>
        /// Labels for VSyncType values, read by PreferencesEnumerator.GetName and keyed by raw
        /// value.
        /// </summary>
        public static Dictionary<int, string> m_VSyncTypeNames = new Dictionary<int, string>()
        {
            { 0, "Disabled" },
            { 1, "Every frame" },
            { 2, "Every 2nd frame" }
        };
        /// <summary>
        /// Each control is handled independently, so a missing reference only logs an error and
        /// leaves the others wired.
        /// </summary>
        private void Awake()
        {
            // The difficulty and language buttons are only put into the false state through
            // UITools.SetButtonState; nothing else here attaches to them.
            if (m_pDifficulty != null)
            {
                UITools.SetButtonState(m_pDifficulty, false);
            }
            else
            {
                Debug.LogError("Difficulty dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pLanguage != null)
            {
                UITools.SetButtonState(m_pLanguage, false);
            }
            else
            {
                Debug.LogError("Language dropDown is not assigned in inspector for " + 
                    Tools.GetFullName(transform));
            }
            // The slider value is set before the handler is added, so this first assignment cannot
            // trigger SetVolumeMaster. If the slider carries a UIOptionsOnEnableValue, the getter
            // is also added to its float callback, giving that component a way to pull the current
            // setting.
            if (m_pSliderVolume != null)
            {
                m_pSliderVolume.value = GetVolumeMaster();
                m_pSliderVolume.onChange.Add(new EventDelegate(SetVolumeMaster));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderVolume.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetVolumeMaster;
                }
            }
            else
            {
                Debug.LogError("Master volume slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            // Same pattern as the master slider; the volume sliders differ only in which Audio
            // field their getter and setter use.
            if (m_pSliderVolumeEffects != null)
            {
                m_pSliderVolumeEffects.value = GetVolumeEffects();
                m_pSliderVolumeEffects.onChange.Add(new EventDelegate(SetVolumeEffects));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderVolumeEffects.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetVolumeEffects;
                }
            }
            else
            {
                Debug.LogError("Effects volume slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pSliderVolumeFootsteps != null)
            {
                m_pSliderVolumeFootsteps.value = GetVolumeFootsteps();
                m_pSliderVolumeFootsteps.onChange.Add(new EventDelegate(SetVolumeFootsteps));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderVolumeFootsteps.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetVolumeFootsteps;
                }
            }
            else
            {
                Debug.LogError("Effects volume slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pSliderVolumeAmbient != null)
            {
                m_pSliderVolumeAmbient.value = GetVolumeAmbient();
                m_pSliderVolumeAmbient.onChange.Add(new EventDelegate(SetVolumeAmbient));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderVolumeAmbient.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetVolumeAmbient;
                }
            }
            else
            {
                Debug.LogError("Effects volume slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pSliderVolumeMusic != null)
            {
                m_pSliderVolumeMusic.value = GetVolumeMusic();
                m_pSliderVolumeMusic.onChange.Add(new EventDelegate(SetVolumeMusic));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderVolumeMusic.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetVolumeMusic;
                }
            }
            else
            {
                Debug.LogError("Music volume slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            // Brightness and contrast follow the same slider pattern but write to Video, so their
            // changes go through Video.Apply instead of Audio.Apply.
            if (m_pSliderBrightness != null)
            {
                m_pSliderBrightness.value = GetBrightness();
                m_pSliderBrightness.onChange.Add(new EventDelegate(SetBrightness));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderBrightness.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetBrightness;
                }
            }
            else
            {
                Debug.LogError("Brightness slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pSliderContrast != null)
            {
                m_pSliderContrast.value = GetContrast();
                m_pSliderContrast.onChange.Add(new EventDelegate(SetContrast));
                UIOptionsOnEnableValue onEnableValue =
                    m_pSliderContrast.GetComponent<UIOptionsOnEnableValue>();
                if (onEnableValue != null)
                {
                    onEnableValue.callbackFloat += GetContrast;
                }
            }
            else
            {
                Debug.LogError("Contrast slider is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }

            // Drop-downs call the getter themselves in QualityOptionsDropDown.GetValue, on Awake
            // and OnEnable. They invoke onChange only after their enumerator has moved to the
            // picked entry, which is why the setters can read the drop-down's current.
            if (m_pDropDownAA != null)
            {
                m_pDropDownAA.getter += GetAntiAliasing;
                m_pDropDownAA.onChange += SetAntiAliasing;
            }
            else
            {
                Debug.LogError("AA dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownEffects != null)
            {
                m_pDropDownEffects.getter += GetEffectsQuality;
                m_pDropDownEffects.onChange += SetEffectsQuality;
            }
            else
            {
                Debug.LogError("Effects quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownTextures != null)
            {
                m_pDropDownTextures.getter += GetTextureQuality;
                m_pDropDownTextures.onChange += SetTextureQuality;
            }
            else
            {
                Debug.LogError("Textures quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownShadowsQuality != null)
            {
                m_pDropDownShadowsQuality.getter += GetShadowQuality;
                m_pDropDownShadowsQuality.onChange += SetShadowQuality;
            }
            else
            {
                Debug.LogError("Shadows Quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownShadowsResolution != null)
            {
                m_pDropDownShadowsResolution.getter += GetShadowResolution;
                m_pDropDownShadowsResolution.onChange += SetShadowResolution;
            }
            else
            {
                Debug.LogError("Shadows Resolution dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownShadowsFilter != null)
            {
                m_pDropDownShadowsFilter.getter += GetShadowFilter;
                m_pDropDownShadowsFilter.onChange += SetShadowFilter;
            }
            else
            {
                Debug.LogError("Shadows Filter dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownLighting != null)
            {
                m_pDropDownLighting.getter += GetLightQuality;
                m_pDropDownLighting.onChange += SetLightQuality;
            }
            else
            {
                Debug.LogError("Lighting quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownAnimation != null)
            {
                m_pDropDownAnimation.getter += GetAnimationQuality;
                m_pDropDownAnimation.onChange += SetAnimationQuality;
            }
            else
            {
                Debug.LogError("Animation quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pDropDownPhysics != null)
            {
                m_pDropDownPhysics.getter += GetPhysicsQuality;
                m_pDropDownPhysics.onChange += SetPhysicsQuality;
            }
            else
            {
                Debug.LogError("Physics quality dropDown is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            // Checkboxes take the same getter and onChange pair; their setters read the box
            // through intOn instead of a drop-down's current.
            if (m_pCheckboxSSAO != null)
            {
                m_pCheckboxSSAO.getter += GetSSAO;
                m_pCheckboxSSAO.onChange += SetSSAO;
            }
            else
            {
                Debug.LogError("SSAO checkbox is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pCheckboxVSync != null)
            {
                m_pCheckboxVSync.getter += GetVSync;
                m_pCheckboxVSync.onChange += SetVSync;
            }
            else
            {
                Debug.LogError("VSync checkbox is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
            if (m_pCheckboxHDOF != null)
            {
                m_pCheckboxHDOF.getter += GetHDOF;
                m_pCheckboxHDOF.onChange += SetHDOF;
            }
            else
            {
                Debug.LogError("HDOF checkbox is not assigned in inspector for " +
                    Tools.GetFullName(transform));
            }
        }
        /// <summary>
        /// Only hands off to Settings.Save; the handlers below apply changes at once through Apply
        /// but never call this.
        /// </summary>
        public void Save()
        {
            Settings.Save();
        }
        public float GetVolumeMaster()
        {
            return Audio.volume;
        }
        /// <summary>
        /// UIProgressBar.current is the NGUI control whose onChange is being raised, so this
        /// handler only makes sense as a slider's onChange callback.
        /// </summary>
        public void SetVolumeMaster()
        {
            float tempValue = UIProgressBar.current.value;
            // Tools.EqualFloat decides equality, so an event carrying the value already stored
            // skips Apply.
            if (Tools.EqualFloat(tempValue, Audio.volume)) return;
            Audio.volume = tempValue;
            Audio.Apply();
        }
        public float GetVolumeEffects()
        {
            return Audio.effectsVolume;
        }
        /// <summary>
        /// Repeats the read, compare, assign and Apply steps against Audio.effectsVolume.
        /// </summary>
        public void SetVolumeEffects()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Audio.effectsVolume)) return;
            Audio.effectsVolume = tempValue;
            Audio.Apply();
        }
        public float GetVolumeFootsteps()
        {
            return Audio.footStepsVolume;
        }
        /// <summary>
        /// Same steps against Audio.footStepsVolume; the slider is the one wired in Awake with this
        /// method.
        /// </summary>
        public void SetVolumeFootsteps()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Audio.footStepsVolume)) return;
            Audio.footStepsVolume = tempValue;
            Audio.Apply();
        }
        public float GetVolumeAmbient()
        {
            return Audio.backgroundVolume;
        }
        /// <summary>
        /// Same steps against Audio.backgroundVolume, which the ambient slider drives.
        /// </summary>
        public void SetVolumeAmbient()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Audio.backgroundVolume)) return;
            Audio.backgroundVolume = tempValue;
            Audio.Apply();
        }
        public float GetVolumeMusic()
        {
            return Audio.musicVolume;
        }
        /// <summary>
        /// Same steps against Audio.musicVolume.
        /// </summary>
        public void SetVolumeMusic()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Audio.musicVolume)) return;
            Audio.musicVolume = tempValue;
            Audio.Apply();
        }
        /// <summary>
        /// Static and not wired by Awake; assigning the value already in effect returns before
        /// Video.Apply.
        /// </summary>
        public static bool fullscreen
        {
            get { return Video.fullscreen; }
            set
            {
                if (Video.fullscreen == value)
                {
                    return;
                }
                Video.fullscreen = value;
                Video.Apply();
            }
        }
        /// <summary>
        /// Converts between UnityEngine.Resolution and the x/y pair Video stores. Only width and
        /// height are compared and copied, so the returned Resolution leaves its other fields at
        /// their defaults.
        /// </summary>
        public static Resolution resolution
        {
            get { return new Resolution() { width = Video.resolution.x, height = Video.resolution.y }; }
            set
            {
                if (Video.resolution.x == value.width && Video.resolution.y == value.height)
                {
                    return;
                }
                Video.resolution = new Vector2i(value.width, value.height);
                Video.Apply();
            }
        }
        public float GetBrightness()
        {
            return Video.brightness;
        }
        /// <summary>
        /// Reads the slider value like the volume setters, then applies through Video.
        /// </summary>
        public void SetBrightness()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Video.brightness)) return;
            Video.brightness = tempValue;
            Video.Apply();
        }
        public float GetContrast()
        {
            return Video.contrast;
        }
        /// <summary>
        /// Same steps as SetBrightness against Video.contrast.
        /// </summary>
        public void SetContrast()
        {
            float tempValue = UIProgressBar.current.value;
            if (Tools.EqualFloat(tempValue, Video.contrast)) return;
            Video.contrast = tempValue;
            Video.Apply();
        }
        /// <summary>
        /// Drop-down getters return the enum as its raw int, the same form PreferencesEnumerator
        /// stores and QualityOptionsDropDown.current compares against.
        /// </summary>
        public int GetShadowQuality()
        {
            return (int)Video.shadowQuality;
        }
        /// <summary>
        /// Reads the drop-down's current value, already updated from the popup selection, and casts
        /// the raw int back to QualityType; the drop-down only offers values from its enumerator's
        /// list.
        /// </summary>
        private void SetShadowQuality()
        {
            int tempValue = m_pDropDownShadowsQuality.current;
            if ((int)Video.shadowQuality == tempValue) return;
            Video.shadowQuality = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetShadowResolution()
        {
            return (int)Video.shadowResolution;
        }
        /// <summary>
        /// Same steps as SetShadowQuality against Video.shadowResolution, also stored as
        /// QualityType.
        /// </summary>
        private void SetShadowResolution()
        {
            int tempValue = m_pDropDownShadowsResolution.current;
            if ((int)Video.shadowResolution == tempValue) return;
            Video.shadowResolution = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetShadowFilter()
        {
            return (int)Video.shadowFilter;
        }
        /// <summary>
        /// Same steps against Video.shadowFilter, again cast to QualityType.
        /// </summary>
        private void SetShadowFilter()
        {
            int tempValue = m_pDropDownShadowsFilter.current;
            if ((int)Video.shadowFilter == tempValue) return;
            Video.shadowFilter = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetSSAO()
        {
            return (int)Video.ssao;
        }
        /// <summary>
        /// The checkbox integer is cast to QualityType, so SSAO is held in the quality enum, and
        /// GetSSAO hands that same integer back to the checkbox.
        /// </summary>
        private void SetSSAO()
        {
            int tempValue = m_pCheckboxSSAO.intOn;
            if ((int)Video.ssao == tempValue) return;
            Video.ssao = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetHDOF()
        {
            return (int)Video.hdof;
        }
        /// <summary>
        /// Like SetSSAO, the checkbox integer is stored in Video.hdof as a QualityType.
        /// </summary>
        private void SetHDOF()
        {
            int tempValue = m_pCheckboxHDOF.intOn;
            if ((int)Video.hdof == tempValue) return;
            Video.hdof = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetAntiAliasing()
        {
            return (int)Video.antiAliasing;
        }
        /// <summary>
        /// Casts to AntiAliasingType, whose raw values are what the drop-down reports, so the
        /// number passes through unchanged.
        /// </summary>
        private void SetAntiAliasing()
        {
            int tempValue = m_pDropDownAA.current;
            if ((int)Video.antiAliasing == tempValue) return;
            Video.antiAliasing = (AntiAliasingType)tempValue;
            Video.Apply();
        }
        public int GetVSync()
        {
            return (int)Video.vsync;
        }
        /// <summary>
        /// A checkbox drives VSyncType here, so only the integers the checkbox yields reach
        /// Video.vsync.
        /// </summary>
        private void SetVSync()
        {
            int tempValue = m_pCheckboxVSync.intOn;
            if ((int)Video.vsync == tempValue) return;
            Video.vsync = (VSyncType)tempValue;
            Video.Apply();
        }
        public int GetTextureQuality()
        {
            return (int)Video.textureQuality;
        }
        /// <summary>
        /// Same read, compare, cast and Apply steps against Video.textureQuality.
        /// </summary>
        private void SetTextureQuality()
        {
            int tempValue = m_pDropDownTextures.current;
            if ((int)Video.textureQuality == tempValue) return;
            Video.textureQuality = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetLightQuality()
        {
            return (int)Video.lightQuality;
        }
        /// <summary>
        /// Same steps for Video.lightQuality, driven by the lighting drop-down.
        /// </summary>
        private void SetLightQuality()
        {
            int tempValue = m_pDropDownLighting.current;
            if ((int)Video.lightQuality == tempValue) return;
            Video.lightQuality = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetEffectsQuality()
        {
            return (int)Video.effectsQuality;
        }
        /// <summary>
        /// Same steps for Video.effectsQuality.
        /// </summary>
        private void SetEffectsQuality()
        {
            int tempValue = m_pDropDownEffects.current;
            if ((int)Video.effectsQuality == tempValue) return;
            Video.effectsQuality = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetPhysicsQuality()
        {
            return (int)Video.physicsQuality;
        }
        /// <summary>
        /// Same steps for Video.physicsQuality.
        /// </summary>
        private void SetPhysicsQuality()
        {
            int tempValue = m_pDropDownPhysics.current;
            if ((int)Video.physicsQuality == tempValue) return;
            Video.physicsQuality = (QualityType)tempValue;
            Video.Apply();
        }
        public int GetAnimationQuality()
        {
            return (int)Video.animationQuality;
        }
        /// <summary>
        /// Same steps for Video.animationQuality.
        /// </summary>
        private void SetAnimationQuality()
        {
            int tempValue = m_pDropDownAnimation.current;
            if ((int)Video.animationQuality == tempValue) return;
            Video.animationQuality = (QualityType)tempValue;
            Video.Apply();
        }
    }
}
