/*
 * Runs a single day/night and weather simulation. Each unpaused frame, Update advances a day clock
 * (m_time) and a game time that never wraps. It then feeds these and a weather intensity, m_phase,
 * through curves and gradients to drive the sun, ambient colour, temperature, visibility, snow,
 * wind rotation and three wind sounds. The PhaseProcess coroutine moves m_phase by picking phase
 * schemes and stepping through their levels. Start loads configuration from the weather/weather
 * resource, and Save writes the same layout back. Serialize and Deserialize carry only runtime
 * counters, and nothing advances until Prepare clears the pause flag that Reset sets again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
  /// <summary>
  /// Reports itself as the Weather manager type. The static accessors below read the one instance
  /// that Awake keeps.
  /// </summary>
  [AddComponentMenu("CyroZo/Weather/Weather Manager")]
  public sealed class WeatherManager : Manager, ISerializable
  {
    /// <summary>
    /// Each rate is multiplied by the logic delta time to form a per-frame lerp factor. For
    /// example, with 0.02 s frames VISIBILITY_SPEED gives 0.04, so visibility closes 4% of its gap
    /// each frame. VOLUME_SPEED is multiplied by CoreManager.deltaTime instead.
    /// </summary>
    private const float AMBIENT_SPEED = 5f;
    private const float TEMPERATURE_SPEED = 2f;
    private const float VISIBILITY_SPEED = 2f;
    private const float SNOW_SPEED = 10f;
    private const float VOLUME_SPEED = 4f;
    private const float WIND_SPEED = 2f;
    /// <summary>
    /// Cloud and snow curves are indexed by m_phase, and each keeps its own cursor that trails
    /// m_phase in UpdateSystem.
    /// </summary>
    public WeatherManager.WeatherEffect m_cloud = new WeatherManager.WeatherEffect();
    public WeatherManager.WeatherEffect m_snow = new WeatherManager.WeatherEffect();
    public AnimationCurve m_snowExternalForces;
    /// <summary>
    /// Ambient is sampled at m_time. m_buildingAmbient multiplies into it only when the player is
    /// inside a building whose floors give white.
    /// </summary>
    public Gradient m_ambient;
    public Gradient m_buildingAmbient;
    /// <summary>
    /// The temperature target is m_temperature at m_time plus m_phaseTemperature at m_phase.
    /// </summary>
    public AnimationCurve m_temperature;
    public AnimationCurve m_phaseTemperature;
    public AnimationCurve m_dayNightTemparature;
    /// <summary>
    /// The visibility target averages the time curve and the phase curve. m_vision remaps the
    /// smoothed visibility for the vision accessor.
    /// </summary>
    public AnimationCurve m_visibility;
    public AnimationCurve m_phaseVisibility;
    public AnimationCurve m_vision;
    public Transform m_windSystem;
    /// <summary>
    /// Of the wind curves, UpdateSystem reads m_windAngle, evaluated at m_time, for the wind
    /// system's yaw.
    /// </summary>
    public AnimationCurve m_windAngle;
    public AnimationCurve m_windMain;
    public AnimationCurve m_windTurbulence;
    public AnimationCurve m_windPulseMagnitude;
    public AnimationCurve m_windPulseFrequence;
    /// <summary>
    /// Each wind sound has a volume curve and a phase window from x to y. The curve is sampled at
    /// m_phase's position inside that window, running from 0 at x to 1 at y.
    /// </summary>
    public AudioSource m_windLightSource;
    public AnimationCurve m_windLight;
    public Vector2 m_windLightPhaseTime;
    public AudioSource m_windMediumSource;
    public AnimationCurve m_windMedium;
    public Vector2 m_windMediumPhaseTime;
    public AudioSource m_windHighSource;
    public AnimationCurve m_windHigh;
    public Vector2 m_windHighPhaseTime;
    /// <summary>
    /// The two factors scale the intensity and shadow curves. m_sunAngle plus m_sunAngleTime tilt
    /// the axis the sun rotates around.
    /// </summary>
    public Light m_sun;
    public float m_sunShadowFactor;
    public float m_sunIntensityFactor;
    public float m_sunAngle;
    public AnimationCurve m_sunAngleTime;
    public Gradient m_sunColor;
    public AnimationCurve m_sunShadowStrength;
    public AnimationCurve m_sunIntensity;
    /// <summary>
    /// m_time is the fraction of the current day, wrapped to 0 by UpdateCounters. m_phase is the
    /// weather intensity written by PhaseProcess and used as the input of every phase curve.
    /// m_timeStopped freezes m_time and game time, but not m_phase.
    /// </summary>
    public float m_time;
    public float m_phase;
    public bool m_timeStopped;
    public ParticleSystem m_snowSystem;
    /// <summary>
    /// Fog curves are read by the static fog accessors at the current m_time.
    /// </summary>
    public AnimationCurve m_gfHeightScale;
    public AnimationCurve m_gfHeight;
    public Gradient m_gfColor;
    [SerializeField]
    private float m_pGameTime;
    [SerializeField]
    private float m_pChangeSpeed = 144f;
    /// <summary>
    /// Load fills this list, and Start indexes it by uid into m_pPhaseSchemes; a later scheme with
    /// a repeated uid replaces the earlier one in that map.
    /// </summary>
    public List<WeatherManager.PhaseScheme> m_phaseSchemes = new List<WeatherManager.PhaseScheme>();
    [SerializeField]
    private ParticleSystem m_pSnowParticleSystem;
    [SerializeField]
    private Color m_pAmbient = Color.clear;
    [SerializeField]
    private Color m_pAmbientTarget = Color.clear;
    [SerializeField]
    private float m_pCloudValue;
    [SerializeField]
    private float m_pSnowValue;
    [SerializeField]
    private float m_pTemperature;
    [SerializeField]
    private float m_pVisibility;
    [SerializeField]
    private float m_pSpeed;
    /// <summary>
    /// Is 0 before m_sunDayStart and 1 after m_sunDayEnd, and linear in between. It drives the
    /// sun's rotation, intensity and shadow.
    /// </summary>
    [SerializeField]
    private float m_pSunTime;
    /// <summary>
    /// Holds the uid of the running scheme, or -1 when PhaseProcess must pick a new one.
    /// </summary>
    [SerializeField]
    private int m_pCurrentPhaseScheme = -1;
    [SerializeField]
    private int m_pCurrentPhaseLevel = -1;
    /// <summary>
    /// Records the game time at which the current level began.
    /// </summary>
    [SerializeField]
    private float m_pCurrentPhaseLevelTime;
    private Dictionary<int, WeatherManager.PhaseScheme> m_pPhaseSchemes = new Dictionary<int, WeatherManager.PhaseScheme>();
    /// <summary>
    /// m_sunDayStart and m_sunDayEnd bound the lit part of the day in m_time units. m_dayLength is
    /// how many logic seconds one day lasts.
    /// </summary>
    public float m_sunDayStart = 0.208f;
    public float m_sunDayEnd = 0.91633f;
    public float m_dayLength = 1200f;
    /// <summary>
    /// Starts true, so neither Update nor PhaseProcess advances until Prepare runs.
    /// </summary>
    private bool m_pIsPaused = true;
    private Coroutine m_pPhaseProcess;

    /// <summary>
    /// Set by Awake to the first manager created. Later ones destroy themselves.
    /// </summary>
    private static WeatherManager s_instance = null;

    public float phase
    {
      get
      {
        return this.m_phase;
      }
    }

    /// <summary>
    /// Returns 1 when no manager exists, otherwise the smoothed visibility.
    /// </summary>
    public static float visibility
    {
      get
      {
        if (WeatherManager.s_instance == null)
          return 1f;
        return WeatherManager.s_instance.m_pVisibility;
      }
    }

    /// <summary>
    /// Returns 1 when no manager exists, otherwise m_vision evaluated at the smoothed visibility.
    /// </summary>
    public static float vision
    {
      get
      {
        if (WeatherManager.s_instance == null)
          return 1f;
        return WeatherManager.s_instance.m_vision.Evaluate(WeatherManager.s_instance.m_pVisibility);
      }
    }

    /// <summary>
    /// Expects a manager to exist, as do dayLength and temperature. Evaluated at the current day
    /// fraction.
    /// </summary>
    public static float globalFogHeight
    {
      get
      {
        return WeatherManager.s_instance.m_gfHeight.Evaluate(WeatherManager.s_instance.m_time);
      }
    }

    public static float globalFogHeightScale
    {
      get
      {
        return WeatherManager.s_instance.m_gfHeightScale.Evaluate(WeatherManager.s_instance.m_time);
      }
    }

    public static Color globalFogColor
    {
      get
      {
        return WeatherManager.s_instance.m_gfColor.Evaluate(WeatherManager.s_instance.m_time);
      }
    }

    public static WeatherManager instance
    {
      get
      {
        return WeatherManager.s_instance;
      }
    }

    public static float dayLength
    {
      get
      {
        return WeatherManager.s_instance.m_dayLength;
      }
    }

    public static float temperature
    {
      get
      {
        return WeatherManager.s_instance.m_pTemperature;
      }
    }

    /// <summary>
    /// Returns 0 when no manager exists.
    /// </summary>
    public static float gameTime
    {
      get
      {
        if (WeatherManager.s_instance == null)
          return 0.0f;
        return WeatherManager.s_instance.m_pGameTime;
      }
    }

    public override int type
    {
      get
      {
        return alrato.Manager.Weather;
      }
    }

    /// <summary>
    /// Keeps the first WeatherManager and destroys the whole GameObject of any later one. The kept
    /// one survives scene loads, links to the video and core managers, and listens for core pause
    /// and resume to pause and replay its wind sounds.
    /// </summary>
    protected override void Awake()
    {
      if (WeatherManager.s_instance != null)
      {
        Log.Error("A scene can contain only one WeatherManager!");
        UnityEngine.Object.Destroy(this.gameObject);
      }
      else
      {
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        base.Awake();
        WeatherManager.s_instance = this;
        Tools.CreateLink(this, VideoManager.instance);
        Tools.CreateLink(this, CoreManager.instance);
        Tools.ConnectSignal(CoreManager.instance, CoreManager.ON_PAUSE, this, new SignalDelegate(this.OnPause));
        Tools.ConnectSignal(CoreManager.instance, CoreManager.ON_RESUME, this, new SignalDelegate(this.OnResume));
      }
    }

    /// <summary>
    /// base.Start runs first. The resource load then replaces the scheme list before the uid map is
    /// built, so the map holds the loaded schemes. One counter and system step sets lighting and
    /// ambient before the first Update, and the phase coroutine then keeps running.
    /// </summary>
    protected override void Start()
    {
      base.Start();
      if (this.m_snowSystem == null)
        Log.Error("Snow System: null");
      this.Load(JSON.LoadResource("weather/weather"));
      for (int index = 0; index < this.m_phaseSchemes.Count; ++index)
        this.m_pPhaseSchemes[this.m_phaseSchemes[index].uid] = this.m_phaseSchemes[index];
      this.UpdateCounters();
      this.UpdateSystem();
      this.m_pPhaseProcess = Coroutine.StartCoroutineWithResult(this, this.PhaseProcess());
    }

    /// <summary>
    /// Counters advance before UpdateSystem so lighting uses this frame's time. Sounds run last and
    /// read the same m_phase.
    /// </summary>
    private void Update()
    {
      if (CoreManager.isPaused || this.m_pIsPaused)
        return;
      this.UpdateCounters();
      this.UpdateSystem();
      this.UpdateSounds();
    }

    /// <summary>
    /// Parses the JSON file at path and applies it through Load(Value).
    /// </summary>
    public void Load(string path)
    {
      this.Load(new Value(JSON.Load(path).ToDictionary()));
    }

    /// <summary>
    /// Cloud, snow and the gradients are replaced only when their key is present; the other fields
    /// go through Value.TryGetValue. phase_schemes is indexed directly. Gradients use the layout
    /// written by SaveGradient.
    /// </summary>
    public void Load(Value value)
    {
      ValueDictionary dictionary = value.ToDictionary();
      Value.TryGetValue<float>(dictionary, "day_length", ref this.m_dayLength);
      Value outValue;
      if (dictionary.TryGetValue("cloud", out outValue))
        this.m_cloud.Deserialize(outValue);
      if (dictionary.TryGetValue("snow", out outValue))
        this.m_snow.Deserialize(outValue);
      Value.TryGetValue<AnimationCurve>(dictionary, "snow_external_forces", ref this.m_snowExternalForces);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_angle", ref this.m_windAngle);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_main", ref this.m_windMain);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_turbulence", ref this.m_windTurbulence);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_pulse_magnitude", ref this.m_windPulseMagnitude);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_pulse_frequence", ref this.m_windPulseFrequence);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_light", ref this.m_windLight);
      Value.TryGetValue<Vector2>(dictionary, "wind_light_phase_time", ref this.m_windLightPhaseTime);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_medium", ref this.m_windMedium);
      Value.TryGetValue<Vector2>(dictionary, "wind_medium_phase_time", ref this.m_windMediumPhaseTime);
      Value.TryGetValue<AnimationCurve>(dictionary, "wind_high", ref this.m_windHigh);
      Value.TryGetValue<Vector2>(dictionary, "wind_high_phase_time", ref this.m_windHighPhaseTime);
      Value.TryGetValue<float>(dictionary, "sun_shadow_factor", ref this.m_sunShadowFactor);
      Value.TryGetValue<float>(dictionary, "sun_intensity_factor", ref this.m_sunIntensityFactor);
      Value.TryGetValue<float>(dictionary, "sun_angle", ref this.m_sunAngle);
      Value.TryGetValue<AnimationCurve>(dictionary, "sun_angle_time", ref this.m_sunAngleTime);
      Value.TryGetValue<AnimationCurve>(dictionary, "sun_intensity", ref this.m_sunIntensity);
      Value.TryGetValue<AnimationCurve>(dictionary, "sun_shadow", ref this.m_sunShadowStrength);
      Value.TryGetValue<float>(dictionary, "sun_day_start", ref this.m_sunDayStart);
      Value.TryGetValue<float>(dictionary, "sun_day_end", ref this.m_sunDayEnd);
      if (dictionary.TryGetValue("sun_color", out outValue))
        this.m_sunColor = this.LoadGradient(outValue);
      Value.TryGetValue<AnimationCurve>(dictionary, "temperature", ref this.m_temperature);
      Value.TryGetValue<AnimationCurve>(dictionary, "phase_temperature", ref this.m_phaseTemperature);
      Value.TryGetValue<AnimationCurve>(dictionary, "visibility", ref this.m_visibility);
      Value.TryGetValue<AnimationCurve>(dictionary, "vision", ref this.m_vision);
      Value.TryGetValue<AnimationCurve>(dictionary, "phase_visibility", ref this.m_phaseVisibility);
      if (dictionary.TryGetValue("ambient", out outValue))
        this.m_ambient = this.LoadGradient(outValue);
      if (dictionary.TryGetValue("building_ambient", out outValue))
        this.m_buildingAmbient = this.LoadGradient(outValue);
      Value.TryGetValue<AnimationCurve>(dictionary, "gf_height_scale", ref this.m_gfHeightScale);
      Value.TryGetValue<AnimationCurve>(dictionary, "gf_height", ref this.m_gfHeight);
      if (dictionary.TryGetValue("gf_color", out outValue))
        this.m_gfColor = this.LoadGradient(outValue);
      // Clearing first makes a load replace the scheme list rather than add to it.
      this.m_phaseSchemes.Clear();
      ValueList valueList = dictionary["phase_schemes"].ToList();
      for (int index = 0; index < valueList.Count; ++index)
      {
        WeatherManager.PhaseScheme phaseScheme = new WeatherManager.PhaseScheme();
        phaseScheme.FromValue(valueList[index]);
        this.m_phaseSchemes.Add(phaseScheme);
      }
    }

    /// <summary>
    /// Writes the same keys and layout that Load reads, so curves, gradients and schemes round-trip
    /// through a file. Runtime clocks and smoothed values are not included.
    /// </summary>
    public void Save(string path)
    {
      ValueDictionary dictionary = new ValueDictionary();
      dictionary["day_length"] = new Value(this.m_dayLength);
      dictionary["cloud"] = this.m_cloud.Serialize();
      dictionary["snow"] = this.m_snow.Serialize();
      dictionary["snow_external_forces"] = (Value) this.m_snowExternalForces;
      dictionary["wind_angle"] = (Value) this.m_windAngle;
      dictionary["wind_main"] = (Value) this.m_windMain;
      dictionary["wind_turbulence"] = (Value) this.m_windTurbulence;
      dictionary["wind_pulse_magnitude"] = (Value) this.m_windPulseMagnitude;
      dictionary["wind_pulse_frequence"] = (Value) this.m_windPulseFrequence;
      dictionary["wind_light"] = (Value) this.m_windLight;
      dictionary["wind_light_phase_time"] = (Value) this.m_windLightPhaseTime;
      dictionary["wind_medium"] = (Value) this.m_windMedium;
      dictionary["wind_medium_phase_time"] = (Value) this.m_windMediumPhaseTime;
      dictionary["wind_high"] = (Value) this.m_windHigh;
      dictionary["wind_high_phase_time"] = (Value) this.m_windHighPhaseTime;
      dictionary["sun_shadow_factor"] = (Value) this.m_sunShadowFactor;
      dictionary["sun_intensity_factor"] = (Value) this.m_sunIntensityFactor;
      dictionary["sun_angle"] = (Value) this.m_sunAngle;
      dictionary["sun_angle_time"] = (Value) this.m_sunAngleTime;
      dictionary["sun_shadow"] = (Value) this.m_sunShadowStrength;
      dictionary["sun_intensity"] = (Value) this.m_sunIntensity;
      dictionary["sun_day_start"] = (Value) this.m_sunDayStart;
      dictionary["sun_day_end"] = (Value) this.m_sunDayEnd;
      dictionary["sun_color"] = this.SaveGradient(this.m_sunColor);
      dictionary["temperature"] = (Value) this.m_temperature;
      dictionary["phase_temperature"] = (Value) this.m_phaseTemperature;
      dictionary["visibility"] = (Value) this.m_visibility;
      dictionary["vision"] = (Value) this.m_vision;
      dictionary["phase_visibility"] = (Value) this.m_phaseVisibility;
      dictionary["ambient"] = this.SaveGradient(this.m_ambient);
      dictionary["building_ambient"] = this.SaveGradient(this.m_buildingAmbient);
      dictionary["gf_height_scale"] = (Value) this.m_gfHeightScale;
      dictionary["gf_height"] = (Value) this.m_gfHeight;
      dictionary["gf_color"] = this.SaveGradient(this.m_gfColor);
      ValueList valueList = new ValueList();
      for (int index = 0; index < this.m_phaseSchemes.Count; ++index)
        valueList.Add(this.m_phaseSchemes[index].ToValue());
      dictionary["phase_schemes"] = (Value) valueList;
      JSON.Save(path, new Value(dictionary));
    }

    /// <summary>
    /// Captures runtime state only: clocks, phase, smoothed values and scheme position. Save, by
    /// contrast, writes configuration.
    /// </summary>
    public Value Serialize()
    {
      ValueDictionary dictionary = new ValueDictionary();
      dictionary["game_time"] = (Value) this.m_pGameTime;
      dictionary["time"] = (Value) this.m_time;
      dictionary["phase"] = (Value) this.m_phase;
      dictionary["ambient"] = (Value) this.m_pAmbient;
      dictionary["ambient_target"] = (Value) this.m_pAmbientTarget;
      dictionary["cloud_value"] = (Value) this.m_pCloudValue;
      dictionary["snow_value"] = (Value) this.m_pSnowValue;
      dictionary["temperature"] = (Value) this.m_pTemperature;
      dictionary["visibility"] = (Value) this.m_pVisibility;
      dictionary["speed"] = (Value) this.m_pSpeed;
      dictionary["sun_time"] = (Value) this.m_pSunTime;
      dictionary["current_phase_scheme"] = (Value) this.m_pCurrentPhaseScheme;
      dictionary["current_phase_level"] = (Value) this.m_pCurrentPhaseLevel;
      dictionary["current_phase_level_time"] = (Value) this.m_pCurrentPhaseLevelTime;
      dictionary["snow_value"] = (Value) this.m_pSnowValue;
      dictionary["temperature"] = (Value) this.m_pTemperature;
      dictionary["visibility"] = (Value) this.m_pVisibility;
      dictionary["speed"] = (Value) this.m_pSpeed;
      return (Value) dictionary;
    }

    /// <summary>
    /// Restores the keys written by Serialize, using defaults for missing ones. It then runs one
    /// counter and system step so lights and ambient match at once, which also advances the clocks
    /// by one logic delta. Effect cursors are not part of this state, and PhaseProcess keeps its
    /// own current target and retarget timer.
    /// </summary>
    public bool Deserialize(Value value)
    {
      if (!value.isValid)
        return false;
      ValueDictionary valueDictionary = (ValueDictionary) value;
      this.m_pGameTime = valueDictionary.GetValue<float>("game_time", 0.0f);
      this.m_time = valueDictionary.GetValue<float>("time", 0.0f);
      this.m_phase = valueDictionary.GetValue<float>("phase", 0.0f);
      this.m_pAmbient = valueDictionary.GetValue<Color>("ambient", Color.clear);
      this.m_pAmbientTarget = valueDictionary.GetValue<Color>("ambient_target", Color.clear);
      this.m_pCloudValue = valueDictionary.GetValue<float>("cloud_value", 0.0f);
      this.m_pSnowValue = valueDictionary.GetValue<float>("snow_value", 0.0f);
      this.m_pTemperature = valueDictionary.GetValue<float>("temperature", 0.0f);
      this.m_pVisibility = valueDictionary.GetValue<float>("visibility", 0.0f);
      this.m_pSpeed = valueDictionary.GetValue<float>("speed", 0.0f);
      this.m_pSunTime = valueDictionary.GetValue<float>("sun_time", 0.0f);
      this.m_pCurrentPhaseScheme = valueDictionary.GetValue<int>("current_phase_scheme", -1);
      this.m_pCurrentPhaseLevel = valueDictionary.GetValue<int>("current_phase_level", -1);
      this.m_pCurrentPhaseLevelTime = valueDictionary.GetValue<float>("current_phase_level_time", 0.0f);
      this.m_pSnowValue = valueDictionary.GetValue<float>("snow_value", 0.0f);
      this.m_pTemperature = valueDictionary.GetValue<float>("temperature", 0.0f);
      this.m_pVisibility = valueDictionary.GetValue<float>("visibility", 0.0f);
      this.m_pSpeed = valueDictionary.GetValue<float>("speed", 0.0f);
      this.UpdateCounters();
      this.UpdateSystem();
      return true;
    }

    /// <summary>
    /// Prepare resumes simulation and Reset pauses it. Both Update and PhaseProcess check this flag
    /// every frame.
    /// </summary>
    public override void Prepare()
    {
      this.m_pIsPaused = false;
    }

    public override void Reset()
    {
      this.m_pIsPaused = true;
    }

    /// <summary>
    /// Runs one step per frame. With no running scheme, it collects each scheme whose interval has
    /// passed since lastTime, or that has never run, and that also passes its probability roll,
    /// then picks one at random. If none qualify, it retries next frame. Inside a scheme, each
    /// level lasts duration in game time, while m_phase eases toward a random target within
    /// level.phase that is redrawn every 1 to 5 logic seconds.
    /// </summary>
    private IEnumerator PhaseProcess()
    {
      // These locals persist across frames and hold the current target and its retarget timer.
      float lastChangeTime = CoreManager.logicTime;
      float waitTimeToChange = 0.0f;
      float phaseTarget = this.m_phase;
      while (true)
      {
        if (this.m_pIsPaused)
        {
          yield return null;
        }
        else
        {
          WeatherManager.PhaseScheme scheme;
          if (!this.m_pPhaseSchemes.TryGetValue(this.m_pCurrentPhaseScheme, out scheme))
          {
            List<WeatherManager.PhaseScheme> schemes = new List<WeatherManager.PhaseScheme>();
            for (int i = 0; i < this.m_phaseSchemes.Count; ++i)
            {
              // For example, with interval 2 and lastTime 3.5, the scheme is eligible again once
              // game time reaches 5.5. A lastTime of 0 or less always passes this check.
              if ((double) this.m_phaseSchemes[i].lastTime <= 0.0 || (double) this.m_pGameTime - (double) this.m_phaseSchemes[i].lastTime >= (double) this.m_phaseSchemes[i].interval)
              {
                if (Probability.Occurrence(this.m_phaseSchemes[i].probability))
                  schemes.Add(this.m_phaseSchemes[i]);
              }
            }
            if (schemes.Count == 0)
            {
              yield return null;
              continue;
            }
            // The integer Random.Range excludes its upper bound, so every candidate index can be
            // chosen. Stamping lastTime starts this scheme's cooldown.
            scheme = schemes[UnityEngine.Random.Range(0, schemes.Count)];
            scheme.lastTime = this.m_pGameTime;
            this.m_pCurrentPhaseScheme = scheme.uid;
            this.m_pCurrentPhaseLevel = 0;
            this.m_pCurrentPhaseLevelTime = this.m_pGameTime;
            // The first level's target and a fresh 1 to 5 s timer are drawn as the scheme starts.
            WeatherManager.PhaseLevel level = scheme.levels[this.m_pCurrentPhaseLevel];
            phaseTarget = UnityEngine.Random.Range(level.phase.x, level.phase.y);
            waitTimeToChange = UnityEngine.Random.Range(1f, 5f);
            lastChangeTime = CoreManager.logicTime;
          }
          if (scheme != null)
          {
            // Past the last level, or with an out-of-range index restored from a save, the scheme
            // ends; -1 makes the next frame choose again.
            if (this.m_pCurrentPhaseLevel < 0 || this.m_pCurrentPhaseLevel >= scheme.levels.Count)
            {
              this.m_pCurrentPhaseScheme = -1;
              this.m_pCurrentPhaseLevel = 0;
              this.m_pCurrentPhaseLevelTime = 0.0f;
            }
            else
            {
              WeatherManager.PhaseLevel level = scheme.levels[this.m_pCurrentPhaseLevel];
              // On the frame a level's duration runs out, only the index advances and m_phase is
              // not moved. Afterwards m_phase keeps easing toward the previous target until the
              // timer draws one from the new level.
              if ((double) this.m_pGameTime - (double) this.m_pCurrentPhaseLevelTime >= (double) level.duration)
              {
                ++this.m_pCurrentPhaseLevel;
                this.m_pCurrentPhaseLevelTime = this.m_pGameTime;
              }
              else
              {
                if ((double) CoreManager.logicTime - (double) lastChangeTime >= (double) waitTimeToChange)
                {
                  phaseTarget = UnityEngine.Random.Range(level.phase.x, level.phase.y);
                  waitTimeToChange = UnityEngine.Random.Range(1f, 5f);
                  lastChangeTime = CoreManager.logicTime;
                }
                // The lerp factor is logicDeltaTime × speed. With speed 1 and 0.02 s frames,
                // m_phase closes 2% of its remaining gap each frame.
                this.m_phase = Mathf.Lerp(this.m_phase, phaseTarget, CoreManager.logicDeltaTime * level.speed);
              }
            }
          }
          yield return null;
        }
      }
    }

    /// <summary>
    /// The layout is a colors list of [time, color] pairs and an alpha list of [time, alpha] pairs,
    /// one pair per gradient key.
    /// </summary>
    public Value SaveGradient(Gradient gradient)
    {
      ValueDictionary dictionary = new ValueDictionary();
      ValueList colors = new ValueList();
      for (int index = 0; index < gradient.colorKeys.Length; ++index)
      {
        ValueList key = new ValueList();
        key.Add(new Value(gradient.colorKeys[index].time));
        key.Add(new Value(gradient.colorKeys[index].color));
        colors.Add(new Value(key));
      }
      ValueList alphas = new ValueList();
      for (int index = 0; index < gradient.alphaKeys.Length; ++index)
      {
        ValueList key = new ValueList();
        key.Add(new Value(gradient.alphaKeys[index].time));
        key.Add(new Value(gradient.alphaKeys[index].alpha));
        alphas.Add(new Value(key));
      }
      dictionary["colors"] = new Value(colors);
      dictionary["alpha"] = new Value(alphas);
      return new Value(dictionary);
    }

    /// <summary>
    /// Reverses SaveGradient. Each entry's first element is read as the key time, and its second as
    /// the colour or alpha.
    /// </summary>
    public Gradient LoadGradient(Value value)
    {
      ValueDictionary dictionary = value.ToDictionary();
      ValueList colors = dictionary["colors"].ToList();
      GradientColorKey[] colorKeys = new GradientColorKey[colors.Count];
      for (int index = 0; index < colors.Count; ++index)
      {
        ValueList key = colors[index].ToList();
        colorKeys[index].time = key[0].ToFloat();
        colorKeys[index].color = key[1].ToColor();
      }
      ValueList alphas = dictionary["alpha"].ToList();
      GradientAlphaKey[] alphaKeys = new GradientAlphaKey[alphas.Count];
      for (int index = 0; index < alphas.Count; ++index)
      {
        ValueList key = alphas[index].ToList();
        alphaKeys[index].time = key[0].ToFloat();
        alphaKeys[index].alpha = key[1].ToFloat();
      }
      Gradient gradient = new Gradient();
      gradient.SetKeys(colorKeys, alphaKeys);
      return gradient;
    }

    /// <summary>
    /// On video settings, re-applies light setup to the sun. It returns true for every settings
    /// type.
    /// </summary>
    public override bool OnApplySettings(SettingsType settingsType, Value settings)
    {
      if (settingsType == SettingsType.Video)
        VideoManager.SetupLight(this.m_sun.light, true);
      return true;
    }

    /// <summary>
    /// Moves the effect's cursor a fraction speed of the way toward m_phase and samples it there
    /// with Evaluate. Because that adds random jitter, the output changes each call even while the
    /// cursor is still.
    /// </summary>
    private void Blend(out float value, WeatherManager.WeatherEffect effect, float speed)
    {
      effect.cursor = Mathf.Lerp(effect.cursor, this.m_phase, speed);
      value = effect.Evaluate(effect.cursor);
    }

    /// <summary>
    /// OnPause pauses all three wind sources, and OnResume plays all three. Any that are silent are
    /// stopped again by the next UpdateSounds.
    /// </summary>
    private Value OnPause(CoreObject sender, int type, params Value[] data)
    {
      this.m_windLightSource.Pause();
      this.m_windMediumSource.Pause();
      this.m_windHighSource.Pause();
      return (Value) true;
    }

    private Value OnResume(CoreObject sender, int type, params Value[] data)
    {
      this.m_windLightSource.Play();
      this.m_windMediumSource.Play();
      this.m_windHighSource.Play();
      return (Value) true;
    }

    /// <summary>
    /// Turns the clocks and m_phase into scene state. It sets cloud and snow levels, temperature,
    /// visibility, sun pose and light, ambient, snow emission and position, and wind rotation.
    /// </summary>
    private void UpdateSystem()
    {
      // For example, with 0.02 s frames, a 1200 s day and m_pChangeSpeed 144, m_pSpeed is 0.02 /
      // 1200 × 144 = 0.0024. A longer day therefore makes cloud and snow follow m_phase more
      // slowly.
      this.m_pSpeed = CoreManager.logicDeltaTime / this.m_dayLength * this.m_pChangeSpeed;
      // The cloud value uses EvaluateValue, without the random extra. It dims sun intensity and
      // shadow below.
      this.m_cloud.cursor = Mathf.Lerp(this.m_cloud.cursor, this.m_phase, this.m_pSpeed);
      this.m_pCloudValue = this.m_cloud.EvaluateValue(this.m_cloud.cursor);
      this.Blend(out this.m_pSnowValue, this.m_snow, this.m_pSpeed);
      // The temperature eases toward the time curve plus the phase curve and is then held within
      // −20 to 20.
      this.m_pTemperature = Mathf.Clamp(Mathf.Lerp(this.m_pTemperature, this.m_temperature.Evaluate(this.m_time) + this.m_phaseTemperature.Evaluate(this.m_phase), CoreManager.logicDeltaTime * TEMPERATURE_SPEED), -20f, 20f);
      // For example, a time curve of 0.8 and a phase curve of 0.4 give a target of 0.6.
      this.m_pVisibility = Mathf.Lerp(this.m_pVisibility, (this.m_visibility.Evaluate(this.m_time) + this.m_phaseVisibility.Evaluate(this.m_phase)) * 0.5f, CoreManager.logicDeltaTime * VISIBILITY_SPEED);
      // The sun turns about an axis tilted around Z by m_sunAngle plus the time curve. m_pSunTime
      // from 0 to 1 maps to 0 to 180 degrees, so halfway through the day window the angle is 90.
      this.m_sun.transform.rotation = Quaternion.AngleAxis(this.m_pSunTime * 180f, Quaternion.Euler(0.0f, 0.0f, this.m_sunAngle + this.m_sunAngleTime.Evaluate(this.m_time)) * Vector3.right);
      // Full cloud, a value of 1, zeroes both the intensity here and the shadow strength on the
      // next line.
      this.m_sun.intensity = this.m_sunIntensity.Evaluate(this.m_pSunTime) * this.m_sunIntensityFactor * (1f - this.m_pCloudValue);
      this.m_sun.shadowStrength = this.m_sunShadowStrength.Evaluate(this.m_pSunTime) * this.m_sunShadowFactor * (1f - this.m_pCloudValue);
      // Outside the day window the sun light is disabled.
      this.m_sun.enabled = this.m_time >= this.m_sunDayStart && this.m_time <= this.m_sunDayEnd;
      this.m_pAmbientTarget = this.m_ambient.Evaluate(this.m_time);
      // Inside a building, the ambient target is multiplied by the average colour of the active
      // floors.
      if (Player.instance != null && Player.instance.isInBuilding)
      {
        Color colorAmbient = Tools.CalcAverageBuildingAmbient(Player.instance.activedFloors, this.m_time);
        // A white average is treated as no floor colour, and the building gradient is used
        // instead.
        if (colorAmbient != Color.white)
          this.m_pAmbientTarget *= colorAmbient;
        else
          this.m_pAmbientTarget *= this.m_buildingAmbient.Evaluate(this.m_time);
      }
      this.m_pAmbient = Color.Lerp(this.m_pAmbient, this.m_pAmbientTarget, CoreManager.logicDeltaTime * AMBIENT_SPEED);
      RenderSettings.ambientLight = this.m_pAmbient;
      this.m_sun.color = this.m_sunColor.Evaluate(this.m_time);
      if (this.m_snowSystem != null)
      {
        // Emission scales with effectsQuality / 6 and is capped at m_pSnowValue. For example, snow
        // 60 at quality 3 gives 30, while quality 6 or above gives the full 60.
        this.m_snowSystem.emissionRate = Mathf.Clamp(this.m_pSnowValue * ((float) alrato.Video.effectsQuality * 0.1666667f), 0.0f, this.m_pSnowValue);
        if (PlayerCamera.instance != null)
        {
          Vector3 position = PlayerCamera.instance.position;
          Player player = Player.instance;
          // When the player is in a building and the camera is below the building's lower limit,
          // the emitter is held 0.25 above that limit.
          if (player != null && player.isInBuilding && position.y < player.building.minLimitPosition.y)
            position.y = player.building.minLimitPosition.y + 0.25f;
          this.m_snowSystem.transform.position = Vector3.Lerp(this.m_snowSystem.transform.position, position, CoreManager.logicDeltaTime * SNOW_SPEED);
        }
      }
      if (!(this.m_windSystem != null))
        return;
      // Adding m_pGameTime turns the wind yaw by about one degree per elapsed day, on top of the
      // daily curve.
      float windAngle = this.m_windAngle.Evaluate(this.m_time) + this.m_pGameTime;
      this.m_windSystem.rotation = Quaternion.Lerp(this.m_windSystem.rotation, Quaternion.Euler(0.0f, windAngle, 0.0f), CoreManager.logicDeltaTime * WIND_SPEED);
    }

    /// <summary>
    /// The three wind layers each follow the same steps. The curve is sampled at m_phase's
    /// normalised position in its window, or 0 outside it, then scaled by background volume and the
    /// building factor. The source eases toward that volume with CoreManager.deltaTime and is
    /// started or stopped around the silence threshold.
    /// </summary>
    private void UpdateSounds()
    {
      float volume = 0.0f;
      // Inside a building, the active floors supply a factor applied to all three volumes.
      // Outside, the factor is 1.
      float volumeFactor = Player.instance != null && Player.instance.isInBuilding ? Tools.CalcAverageWindSoundVolumeFactor(Player.instance.activedFloors) : 1f;
      // For example, a window of (0.2, 0.6) with m_phase 0.4 samples the curve at 0.5.
      if (Tools.ValueIn(this.m_phase, this.m_windLightPhaseTime))
        volume = this.m_windLight.Evaluate((this.m_phase - this.m_windLightPhaseTime.x) / (this.m_windLightPhaseTime.y - this.m_windLightPhaseTime.x));
      else
        volume = 0.0f;
      float lightVolume = volume * alrato.Audio.backgroundVolume * volumeFactor;
      this.m_windLightSource.volume = Mathf.Lerp(this.m_windLightSource.volume, lightVolume, CoreManager.deltaTime * VOLUME_SPEED);
      // A playing source stops once its volume falls to 0.001 or less. A stopped one starts as
      // soon as its volume is above 0.
      if (this.m_windLightSource.isPlaying && this.m_windLightSource.volume <= 1.0 / 1000.0)
        this.m_windLightSource.Stop();
      else if (!this.m_windLightSource.isPlaying && this.m_windLightSource.volume > 0.0)
        this.m_windLightSource.Play();
      if (Tools.ValueIn(this.m_phase, this.m_windMediumPhaseTime))
        volume = this.m_windMedium.Evaluate((this.m_phase - this.m_windMediumPhaseTime.x) / (this.m_windMediumPhaseTime.y - this.m_windMediumPhaseTime.x));
      else
        volume = 0.0f;
      float mediumVolume = volume * alrato.Audio.backgroundVolume * volumeFactor;
      this.m_windMediumSource.volume = Mathf.Lerp(this.m_windMediumSource.volume, mediumVolume, CoreManager.deltaTime * VOLUME_SPEED);
      if (this.m_windMediumSource.isPlaying && this.m_windMediumSource.volume <= 1.0 / 1000.0)
        this.m_windMediumSource.Stop();
      else if (!this.m_windMediumSource.isPlaying && this.m_windMediumSource.volume > 0.0)
        this.m_windMediumSource.Play();
      if (Tools.ValueIn(this.m_phase, this.m_windHighPhaseTime))
        volume = this.m_windHigh.Evaluate((this.m_phase - this.m_windHighPhaseTime.x) / (this.m_windHighPhaseTime.y - this.m_windHighPhaseTime.x));
      else
        volume = 0.0f;
      float highVolume = volume * alrato.Audio.backgroundVolume * volumeFactor;
      this.m_windHighSource.volume = Mathf.Lerp(this.m_windHighSource.volume, highVolume, CoreManager.deltaTime * VOLUME_SPEED);
      if (this.m_windHighSource.isPlaying && this.m_windHighSource.volume <= 1.0 / 1000.0)
        this.m_windHighSource.Stop();
      else if (!this.m_windHighSource.isPlaying && this.m_windHighSource.volume > 0.0)
        this.m_windHighSource.Play();
    }

    /// <summary>
    /// Does nothing while time is stopped. For example, with a 1200 s day and 0.02 s frames, each
    /// call adds 0.02 / 1200 ≈ 0.0000167 to both m_time and game time.
    /// </summary>
    private void UpdateCounters()
    {
      if (this.m_timeStopped)
        return;
      float dayDelta = CoreManager.logicDeltaTime / this.m_dayLength;
      this.m_time += dayDelta;
      // For a positive C_HOUR_IN_DAY, this check wraps m_time once it reaches 1. The overshoot is
      // dropped rather than carried into the new day.
      float hours = this.m_time * Consts.C_HOUR_IN_DAY;
      if (hours >= Consts.C_HOUR_IN_DAY)
      {
        this.m_time = 0.0f;
      }
      this.m_pGameTime += dayDelta;
      // For example, with a day window of 0.25 to 0.75, m_time 0.5 gives m_pSunTime (0.5 − 0.25) /
      // 0.5 = 0.5.
      if (this.m_time < this.m_sunDayStart)
      {
        this.m_pSunTime = 0.0f;
      }
      else
      {
        if (this.m_time > this.m_sunDayEnd)
          this.m_pSunTime = 1f;
        else
          this.m_pSunTime = (this.m_time - this.m_sunDayStart) / (this.m_sunDayEnd - this.m_sunDayStart);
      }
    }

    /// <summary>
    /// Scales relativeTime by dayLength / C_SECONDS_IN_DAY, so a span of C_SECONDS_IN_DAY becomes
    /// one dayLength. With dayLength 1200, half of C_SECONDS_IN_DAY maps to 600. Expects a manager
    /// to exist.
    /// </summary>
    public static float RealToWorldTime(float relativeTime)
    {
      return relativeTime * WeatherManager.dayLength / Consts.C_SECONDS_IN_DAY;
    }

    /// <summary>
    /// One step of a phase scheme. phase is the x to y range that targets are drawn from, duration
    /// is the game time spent in this step, and speed is the lerp rate applied to m_phase.
    /// </summary>
    [Serializable]
    public class PhaseLevel
    {
      public float duration;
      public Vector2 phase = Vector2.zero;
      public float speed = 1f;
      public Vector2 timeFrequence = Vector2.one;

      public Value ToValue()
      {
        ValueDictionary dictionary = new ValueDictionary();
        dictionary["phase"] = (Value) this.phase;
        dictionary["duration"] = (Value) this.duration;
        dictionary["speed"] = (Value) this.speed;
        dictionary["time_frequence"] = (Value) this.timeFrequence;
        return new Value(dictionary);
      }

      /// <summary>
      /// Reads each key directly, in the layout ToValue writes.
      /// </summary>
      public bool FromValue(Value value)
      {
        ValueDictionary dictionary = value.ToDictionary();
        this.phase = (Vector2) dictionary["phase"];
        this.duration = (float) dictionary["duration"];
        this.speed = (float) dictionary["speed"];
        this.timeFrequence = (Vector2) dictionary["time_frequence"];
        return true;
      }
    }

    /// <summary>
    /// A weather sequence chosen by PhaseProcess. interval is the game-time cooldown after
    /// lastTime, probability is the chance per check of becoming a candidate, and levels run in
    /// list order.
    /// </summary>
    [Serializable]
    public class PhaseScheme
    {
      public int uid = -1;
      public string name = "unnamed";
      public float interval;
      public List<WeatherManager.PhaseLevel> levels = new List<WeatherManager.PhaseLevel>();
      public float lastTime;
      public float probability = 1f;

      /// <summary>
      /// The name is stored under the key unnamed, which FromValue reads back, so the two match.
      /// lastTime is left out here and carried by Save and Load.
      /// </summary>
      public Value ToValue()
      {
        ValueDictionary dictionary = new ValueDictionary();
        dictionary["interval"] = (Value) this.interval;
        dictionary["probability"] = (Value) this.probability;
        dictionary["uid"] = (Value) this.uid;
        dictionary["unnamed"] = (Value) this.name;
        ValueList valueList = new ValueList();
        for (int index = 0; index < this.levels.Count; ++index)
          valueList.Add(this.levels[index].ToValue());
        dictionary["levels"] = (Value) valueList;
        return new Value(dictionary);
      }

      /// <summary>
      /// Parsed levels are appended to the existing levels list.
      /// </summary>
      public bool FromValue(Value value)
      {
        ValueDictionary dictionary = value.ToDictionary();
        this.interval = (float) dictionary["interval"];
        this.probability = (float) dictionary["probability"];
        this.uid = (int) dictionary["uid"];
        this.name = (string) dictionary["unnamed"];
        ValueList valueList = dictionary["levels"].ToList();
        for (int index = 0; index < valueList.Count; ++index)
        {
          WeatherManager.PhaseLevel phaseLevel = new WeatherManager.PhaseLevel();
          phaseLevel.FromValue(valueList[index]);
          this.levels.Add(phaseLevel);
        }
        return true;
      }

      /// <summary>
      /// Save and Load carry only lastTime, which is the state that changes at runtime.
      /// </summary>
      public Value Save()
      {
        ValueDictionary dictionary = new ValueDictionary();
        dictionary["lastTime"] = (Value) this.lastTime;
        return new Value(dictionary);
      }

      public bool Load(Value value)
      {
        this.lastTime = (float) value.ToDictionary()["lastTime"];
        return true;
      }
    }

    /// <summary>
    /// A curve over m_phase with an optional random extra. m_curve gives the base, and m_random
    /// gives the upper bound of a uniform bonus drawn on each Evaluate. The manager eases cursor
    /// toward m_phase, and SetStart copies the cursor into start.
    /// </summary>
    [Serializable]
    public class WeatherEffect : ISerializable
    {
      [SerializeField]
      public AnimationCurve m_curve;
      [SerializeField]
      public AnimationCurve m_random;
      [SerializeField]
      private float m_pStartValue;
      [SerializeField]
      private float m_pCursor;

      public float start
      {
        get
        {
          return this.m_pStartValue;
        }
      }

      public float cursor
      {
        get
        {
          return this.m_pCursor;
        }
        set
        {
          this.m_pCursor = value;
        }
      }

      public WeatherEffect()
      {
        this.m_curve = new AnimationCurve();
      }

      public Value Serialize()
      {
        ValueDictionary dictionary = new ValueDictionary();
        dictionary["value"] = new Value(this.m_curve);
        dictionary["random"] = new Value(this.m_random);
        return new Value(dictionary);
      }

      /// <summary>
      /// Resets both cursor and start to 0, so after loading the effect eases up from phase 0.
      /// </summary>
      public bool Deserialize(Value value)
      {
        ValueDictionary dictionary = value.ToDictionary();
        this.m_curve = dictionary["value"].ToCurve();
        this.m_random = dictionary["random"].ToCurve();
        this.m_pCursor = this.m_pStartValue = 0.0f;
        return true;
      }

      /// <summary>
      /// For example, a curve value of 10 and a random curve value of 4 at time give a result drawn
      /// uniformly between 10 and 14.
      /// </summary>
      public float Evaluate(float time)
      {
        return this.m_curve.Evaluate(time) + UnityEngine.Random.Range(0.0f, this.m_random.Evaluate(time));
      }

      public float EvaluateValue(float time)
      {
        return this.m_curve.Evaluate(time);
      }

      public void SetStart()
      {
        this.m_pStartValue = this.m_pCursor;
      }
    }
  }
}
