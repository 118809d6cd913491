using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Sound effects. An effect (AudioItemInfo) is one of its clips at random, at its volume, heard up to its audible
	/// distance (0: everywhere). The manager's own source plays the listener's effects (the UI); an effect at a place
	/// gets a short-lived source there; an entity's source plays the entity's sounds. Entity sources are set up with
	/// SetupAudioEffect, which gives them the effects volume of the settings; footsteps also follow the footsteps
	/// volume.
	/// </summary>
	public sealed partial class AudioManager
	{
		public const string C_EFFECT_OBJECT_NAME = "AudioEffect";

		private AudioSource m_pEffectsSource = null;

		#region Effects
		// An effect heard by the listener itself (not placed in the world).
		public static bool PlayEffect(AudioItemInfo info)
		{
			AudioManager manager = instance;
			if (info == null || manager == null)
			{
				return false;
			}

			AudioClip clip = info.GetRandomClip();
			if (clip == null)
			{
				return false;
			}

			// Clip volume times the effects setting: 0.8 with a setting of 50 plays at 0.4.
			manager.effectsSource.PlayOneShot(clip, info.volume * effectsVolume);
			return true;
		}

		// An effect at a place in the world, from a source made there for the length of the clip.
		public static bool PlayEffect(AudioItemInfo info, Vector3 position)
		{
			AudioManager manager = instance;
			if (info == null || manager == null)
			{
				return false;
			}

			// Beyond the audible distance from the manager, which follows the player, the effect
			// is not played and no object is made. A distance of 0 means the effect is heard
			// everywhere.
			if (info.audibleDistance > 0.0f && Vector3.Distance(manager.position, position) > info.audibleDistance)
			{
				return false;
			}

			AudioClip clip = info.GetRandomClip();
			if (clip == null)
			{
				return false;
			}

			GameObject obj = new GameObject(C_EFFECT_OBJECT_NAME);
			obj.transform.position = position;

			AudioSource source = obj.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = clip;
			source.volume = info.volume * effectsVolume;
			SetupDistance(source, info.audibleDistance);
			source.Play();

			Destroy(obj, clip.length + 0.1f);
			return true;
		}

		// An effect from an entity's source (set up with SetupAudioEffect).
		public static bool PlayEffect(AudioSource source, AudioItemInfo info)
		{
			if (source == null || info == null)
			{
				return false;
			}

			AudioClip clip = info.GetRandomClip();
			if (clip == null)
			{
				return false;
			}

			SetupDistance(source, info.audibleDistance);
			source.enabled = true;
			// Only the effect's own volume is applied here. PlayOneShot also scales by the
			// source's volume, which SetupAudioEffect set to the effects setting.
			source.PlayOneShot(clip, info.volume);
			return true;
		}

		// A footstep from a character's source: the clip of the ground material at its volume.
		public static bool PlayFootStep(AudioSource source, AudioClip clip, float volume, float audibleDistance)
		{
			if (source == null || clip == null)
			{
				return false;
			}

			SetupDistance(source, audibleDistance);
			source.enabled = true;
			// Scaled by the footsteps setting and, through the source volume, by the effects
			// setting as well.
			source.PlayOneShot(clip, volume * footStepsVolume);
			return true;
		}

		// A footstep sound of a character (an enemy's steps).
		public static bool PlayFootStep(AudioSource source, AudioItemInfo info)
		{
			if (info == null)
			{
				return false;
			}

			// A null source, or an effect with no clip, falls through to false.
			return PlayFootStep(source, info.GetRandomClip(), info.volume, info.audibleDistance);
		}

		// Gives an entity's source the effects volume of the settings (again when they change).
		public static void SetupAudioEffect(AudioSource source)
		{
			if (source == null)
			{
				return;
			}

			// Only the volume is set. A later change of the settings needs this call again.
			source.volume = effectsVolume;
		}

		// Heard up to the distance, fading linearly (0 leaves the source as it is).
		private static void SetupDistance(AudioSource source, float audibleDistance)
		{
			if (audibleDistance <= 0.0f)
			{
				return;
			}

			source.rolloffMode = AudioRolloffMode.Linear;
			// Full volume up to 1 unit, or up to the whole distance when that is shorter, then
			// silent at the distance. For example, 20 gives 1..20 and 0.5 gives 0.5..0.5.
			source.minDistance = Mathf.Min(1.0f, audibleDistance);
			source.maxDistance = audibleDistance;
		}
		#endregion

		#region Properties
		// the manager's source for the listener's own effects (made when it has none)
		private AudioSource effectsSource
		{
			get
			{
				if (m_pEffectsSource == null)
				{
					m_pEffectsSource = GetComponent<AudioSource>();
					if (m_pEffectsSource == null)
					{
						m_pEffectsSource = gameObject.AddComponent<AudioSource>();
					}
					m_pEffectsSource.playOnAwake = false;
				}

				return m_pEffectsSource;
			}
		}

		// 0..1 from the settings (0..100)
		private static float effectsVolume
		{
			// The effects setting is 0..100 while footsteps is 0..1: a setting of 50 gives 0.5
			// here.
			get { return Mathf.Clamp01(alrato.Audio.effectsVolume / 100.0f); }
		}

		// 0..1 from the settings
		private static float footStepsVolume
		{
			get { return Mathf.Clamp01(alrato.Audio.footStepsVolume); }
		}
		#endregion
	}
}
