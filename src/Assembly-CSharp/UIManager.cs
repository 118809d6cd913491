using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// Represents UI manager, only single instance may be used by entire game.
	/// </summary>
	[AddComponentMenu("CyroZo/UI/Manager")]
	public class UIManager : Manager
	{
		public event EventDelegate.Callback ResolutionChanged;
		public static UIManager instance
		{
			get
			{
				return s_instance;
			}
		}
		
		// Manager overrides
		public override int type
		{
			get
			{
				return alrato.Manager.Ui;
			}
		}

		/// <summary>
		/// Width of current screen.
		/// </summary>
		public static float width
		{
			get
			{
				return Screen.width;
			}
		}

		/// <summary>
		/// Height of current screen.
		/// </summary>
		public static float height
		{
			get
			{
				return Screen.height;
			}
		}

		public static Resolution resolution
		{
			get
			{
				return Screen.currentResolution;
			}
		}

		/// <summary>
		/// Horizonatal scale compared to 1920x1200.
		/// </summary>
		public static float xScale
		{
			get
			{
				// 1280x800 gives 0.667.
				return Screen.width / 1920f;
			}
		}

		/// <summary>
		/// Vertical scale compared to 1920x1200.
		/// </summary>
		public static float yScale
		{
			get
			{
				return Screen.height / 1200f;
			}
		}

		/// <summary>
		/// Width of current screen in nguis pixels (1920/1200).
		/// </summary>
		public static int nguiWidth
		{
			get
			{
				// Height is fixed at 1200, and width keeps the aspect. 1280x720 gives yScale 0.6
				// and 2133.33, rounded half up to 2133.
				return Mathf.FloorToInt(Screen.width / yScale + 0.5f);
			}
		}

		/// <summary>
		/// Height of current screen in nguis pixels (1920/1200).
		/// </summary>
		public static int nguiHeight
		{
			get
			{
				return 1200;
			}
		}
		
		public bool ManageUILocalManager(UILocalManager m)
		{
			return m_pLocalManagers.Add(m);
		}
		
		public bool UnmanageUILocalManager(UILocalManager m)
		{
			return m_pLocalManagers.Remove(m);
		}
		
		/// <summary>
		/// Transforms units to pixels. It uses current aspect ratio.
		/// </summary>
		/// <param name="unit">Size represented in NGUI units.</param>
		/// <returns>Size represented in pixels.</returns>
		public static float UnitsToPixels(float unit)
		{
			// unit is a fraction of screen height. 0.5 at height 1080 gives 540, a whole number
			// returned as float.
			return Mathf.RoundToInt(unit * UIManager.height);
		}
		
		/// <summary>
		/// Transforms size in virtual pixels(1920x1200) to pixels of current resolution.
		/// </summary>
		/// <param name="virtPxs"></param>
		/// <returns></returns>
		public static float VirtualToRealPixels(float virtPxs)
		{
			// 100 virtual pixels at height 720 give 60.
			return Mathf.FloorToInt(virtPxs * UIManager.yScale + 0.5f);
		}

		/// <summary>
		/// Returns full path to resource.
		/// </summary>
		/// <param name="path">Relative resource path.</param>
		/// <returns>Absolute path.</returns>
		public static string GetAbsoluteName(string path)
		{
			return "_Game/Resources/" + path;
		}
		
		/// <summary>
		/// Activates fade. Fade needs to be set in inspector.
		/// </summary>
		/// <param name="targetState">Activate fade if true, deactivate fade if false.</param>
		/// <param name="time">If time is larger than zero then fade over time is used, otherwise time is not used.</param>
		/// <returns>False if fade is not set in inspector, otherwise true.</returns>
		public bool ActivateFade(bool targetState, float time)
		{
			if (m_pFadeEffect == null) return false;
			
			// Zero or negative time skips the fade coroutine.
			if (time <= 0f)
				return m_pFadeEffect.ActivateFadeImmediately(targetState);
			else
				return m_pFadeEffect.ActivateFade(targetState, time);
		}

		public bool ActivateLoadingScreen(bool targetState)
		{
			if (m_pLoadingScreen != null)
				return m_pLoadingScreen.ActivateLoading(targetState);
			
			return false;
		}
		
		void OnChangeResolution()
		{
			if (ResolutionChanged != null) ResolutionChanged();
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			// Unlike other managers, this one runs base.Awake before the duplicate check. A
			// duplicate destroys its whole GameObject.
			if (s_instance != null)
			{
				Destroy(gameObject);
				return;
			}
			
			s_instance = this;

			// The music source starts muted and not playing. Prepare unmutes it and Reset mutes it
			// again.
			AudioSource aSource = gameObject.AddComponent<AudioSource>();
			
			aSource.clip = Resources.Load("audio/music/frozen_state_theme_final", typeof(AudioClip)) as AudioClip;
			aSource.playOnAwake = false;
			aSource.loop = true;
			aSource.mute = true;
			
			if (m_pFadeEffect == null)
			{
				Log.Error("Fade effect is not set in inspector!\n" + Tools.GetFullName(transform));
			}
			else if (!m_pFadeEffect.gameObject.activeSelf)
			{
				// Awake of an inactive object runs only once it is activated. FadeEffect's Awake
				// is where it links itself here. OnCreateLink hides it again.
				NGUITools.SetActive(m_pFadeEffect.gameObject, true);
			}
			
			if (m_pLoadingScreen == null)
			{
				Log.Error("Loading screen is not set in inspector!\n" + Tools.GetFullName(transform));
			}
			else if (!m_pLoadingScreen.gameObject.activeSelf)
			{
				NGUITools.SetActive(m_pLoadingScreen.gameObject, true);
			}
			
			// Seeded with the current size so the first Update raises no event.
			m_pLastResolution = new Resolution();
			m_pLastResolution.width = Screen.width;
			m_pLastResolution.height = Screen.height;

			Tools.CreateLink(this, VideoManager.instance);
			Tools.CreateLink(this, AudioManager.instance);
		}

		void Update()
		{
			// Screen size is polled every frame. The event fires once per change.
			if (m_pLastResolution.height != Screen.height || m_pLastResolution.width != Screen.width)
			{
				m_pLastResolution.width = Screen.width;
				m_pLastResolution.height = Screen.height;
				
				OnChangeResolution();
			}
		}
		
		public override void OnCreateLink(ILinkable another)
		{
			if (another is UILocalManager)
			{
				ManageUILocalManager(another as UILocalManager);
			}
			else if (another is UILoadingScreen)
			{
				m_pLoadingScreen = another as UILoadingScreen;
				// A linked loading screen or fade stays hidden until asked for.
				NGUITools.SetActive(m_pLoadingScreen.gameObject, false);
			}
			else if (another is FadeEffect)
			{
				m_pFadeEffect = another as FadeEffect;
				NGUITools.SetActive(m_pFadeEffect.gameObject, false);
			}
		}
		
		public override void OnDestroyLinks(List<ILinkable> links)
		{
			// Only local managers are dropped. The fade and loading screen references stay.
			for (int i = 0; i < links.Count; ++i)
			{
				UILocalManager uim = links[i] as UILocalManager;
				
				if (uim != null) UnmanageUILocalManager(uim);
			}
		}
		
		public override bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Audio)
			{
				// Only music volume is applied here. Every settings type still goes to the local
				// managers.
				audio.volume = alrato.Audio.musicVolume;
			}
			
			// This is a HashSet, so a manager added twice gets settings once. Add returns false
			// for the duplicate.
			foreach(UILocalManager uim in m_pLocalManagers)
			{
				uim.OnApplySettings(settingsType, settings);
			}
			
			return true;
		}

		/// <summary>
		/// Play sound when UIManager is prepared.
		/// </summary>
		public override void Prepare()
		{
			base.Prepare();
			
			audio.mute = false;
			// Music starts 1 second after preparation.
			audio.PlayDelayed(1f);
		}
		
		/// <summary>
		/// Do not play sound when UIManager is reset.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			// Mute does not stop playback. Prepare plays it again from the start.
			audio.mute = true;
		}

		[SerializeField] private FadeEffect m_pFadeEffect;
		[SerializeField] private UILoadingScreen m_pLoadingScreen;
		
		private static UIManager s_instance;

		private Resolution m_pLastResolution;
		
		private HashSet<UILocalManager> m_pLocalManagers = new HashSet<UILocalManager>();
		
		private Coroutine m_pCoroutine = new Coroutine();
	}
}
