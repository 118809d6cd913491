using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Sound service: applies the audio settings (master volume to the listener) and passes every applied setting on to the
	/// linked objects; an object that links to it gets the audio settings at once.
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Audio Manager")]
	public sealed partial class AudioManager : Manager
	{
		private static AudioManager s_instance = null;

		// Fields
		public static AudioManager instance
		{
			get { return s_instance; }
		}

		public override int type
		{
			get { return alrato.Manager.Audio; }
		}

		// Private methods
		protected override void Awake()
		{
			// A second manager removes only this component, not its object. It returns before
			// base.Awake, so it never registers.
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;
		}

		// the manager stands where the game hears: with the player
		private void LateUpdate()
		{
			if (Player.instance != null)
			{
				position = Player.instance.position;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Only the registered manager clears the instance, so a duplicate removed in Awake
			// leaves the first one in place.
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		// Public methods
		public override bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			if (settingsType == SettingsType.Audio)
			{
				AudioListener.volume = alrato.Audio.volume;

				Log.Info("Audio settings applied. Volume: " + alrato.Audio.volume +
					", effects: " + alrato.Audio.effectsVolume +
					", footsteps: " + alrato.Audio.footStepsVolume +
					", background: " + alrato.Audio.backgroundVolume +
					", music: " + alrato.Audio.musicVolume);
			}

			// Every settings type is passed on, not only Audio.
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

		public override void OnCreateLink(ILinkable another)
		{
			CoreObject core = another as CoreObject;
			if (core != null)
			{
				// This is the same call Audio.Apply passes to each link, so a late link ends up as
				// if the settings had just been applied.
				core.OnApplySettings(SettingsType.Audio, Value.invalid);
			}
		}
	}
}
