// Stand-in for UnityEngine.AudioSource, AudioListener and AudioRolloffMode: nothing is heard.
// A source plays its clip for the clip's length divided by the pitch, in the real time the host passes to each frame (so
// it goes on while the game's time scale is 0), then stops unless it loops; PlayOneShot clips count as playing too.
// playOnAwake plays when the source becomes enabled on an active object; disabling it stops it. AudioListener.pause
// holds every source that does not ignore the listener's pause.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Linear = 1
	}

	public class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> s_sources = new List<AudioSource>();

		private AudioClip m_clip;
		private float m_pitch = 1f;
		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private float m_time;
		[NonSerialized] private float m_delay;
		[NonSerialized] private List<float> m_oneShots = new List<float>();	// seconds of clip left, per one-shot

		static AudioSource()
		{
			EngineLoop.onEndOfFrame += Advance;
			EngineLoop.onReset += () =>
			{
				s_sources.RemoveAll(s => s.m_destroyed || ((object)s.m_gameObject != null && s.m_gameObject.m_live));
				AudioListener.pause = false;
				AudioListener.volume = 1f;
			};
		}

		public AudioSource()
		{
			s_sources.Add(this);
		}

		#region properties

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float volume { get; set; } = 1f;

		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool ignoreListenerPause { get; set; }

		// Playing: the clip (or a one-shot) is sounding or waiting for its delay; paused sources are not playing.
		public bool isPlaying
		{
			get { return !m_paused && (m_playing || m_oneShots.Count > 0); }
		}

		// Position in the clip, in seconds.
		public float time
		{
			get { return m_time; }
			set { m_time = Mathf.Max(0f, value); }
		}

		#endregion

		#region playing

		public void Play()
		{
			if (m_clip == null || !CanPlay()) return;
			if (!m_paused || !m_playing) m_time = 0f;
			m_playing = true;
			m_paused = false;
			m_delay = 0f;
		}

		// Unity 4: the delay in samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			PlayDelayed(delay / 44100f);
		}

		public void PlayDelayed(float delay)
		{
			if (m_clip == null || !CanPlay()) return;
			m_time = 0f;
			m_playing = true;
			m_paused = false;
			m_delay = Mathf.Max(0f, delay);
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !CanPlay()) return;
			m_oneShots.Add(clip.length);
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_time = 0f;
			m_delay = 0f;
			m_oneShots.Clear();
		}

		public void Pause()
		{
			if (m_playing || m_oneShots.Count > 0) m_paused = true;
		}

		private bool CanPlay()
		{
			if (m_destroyed || (object)m_gameObject == null) return false;
			if (m_gameObject.m_live && m_gameObject.activeInHierarchy && m_enabled) return true;
			Debug.LogWarning("Can not play a disabled audio source", this);
			return false;
		}

		private void OnEnable()
		{
			if (playOnAwake && m_clip != null) Play();
		}

		private void OnDisable()
		{
			Stop();
		}

		#endregion

		// Once a frame: playing sources move on by the frame's real time times their pitch.
		private static void Advance()
		{
			float dt = Time.unscaledDeltaTime;
			bool dead = false;
			foreach (AudioSource s in s_sources.ToArray())
			{
				if (s.m_destroyed) { dead = true; continue; }
				if (s.m_paused || (!s.m_playing && s.m_oneShots.Count == 0)) continue;
				if (AudioListener.pause && !s.ignoreListenerPause) continue;
				s.Step(dt);
			}
			if (dead) s_sources.RemoveAll(x => x.m_destroyed);
		}

		private void Step(float dt)
		{
			float rate = Math.Abs(m_pitch);
			for (int i = m_oneShots.Count - 1; i >= 0; i--)
			{
				m_oneShots[i] -= dt * rate;
				if (m_oneShots[i] <= 0f) m_oneShots.RemoveAt(i);
			}
			if (!m_playing) return;
			if (m_delay > 0f)
			{
				m_delay -= dt;
				if (m_delay > 0f) return;
				dt = -m_delay;
				m_delay = 0f;
			}
			float len = m_clip == null ? 0f : m_clip.length;
			m_time += dt * rate;
			if (m_time < len) return;
			if (loop && len > 0f) m_time %= len;
			else
			{
				m_playing = false;
				m_time = 0f;
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		public static bool pause { get; set; }
	}
}
