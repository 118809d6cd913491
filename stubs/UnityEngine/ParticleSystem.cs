// Stand-in for UnityEngine.ParticleSystem, ParticleSystemRenderer and
// ParticleSystemRenderMode: nothing is drawn, but the particle count is simulated plainly once a frame — a playing system
// emits emissionRate particles a second (up to maxParticles) while its time runs through its duration (again and again
// when it loops), and each particle lives startLifetime seconds. Stop ends the emission; the living particles die out.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemRenderMode
	{
		Mesh = 4
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public Mesh mesh { get; set; }
	}

	public class ParticleSystem : Component
	{
		private static readonly List<ParticleSystem> s_systems = new List<ParticleSystem>();

		[NonSerialized] private List<float> m_particles = new List<float>();	// age of each living particle
		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private float m_time;
		[NonSerialized] private float m_emitAccumulator;

		static ParticleSystem()
		{
			EngineLoop.onEndOfFrame += Advance;
			EngineLoop.onReset += () => s_systems.RemoveAll(s => s.m_destroyed || ((object)s.m_gameObject != null && s.m_gameObject.m_live));
		}

		public ParticleSystem()
		{
			s_systems.Add(this);
		}

		#region properties

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public int maxParticles { get; set; } = 1000;

		public bool isPlaying { get { return m_playing && !m_paused; } }
		public bool isPaused { get { return m_paused; } }
		public bool isStopped { get { return !m_playing && !m_paused; } }
		public int particleCount { get { return m_particles.Count; } }

		public float time
		{
			get { return m_time; }
			set { m_time = Mathf.Clamp(value, 0f, duration); }
		}

		#endregion

		#region control

		private IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			yield return this;
			if (!withChildren || (object)m_gameObject == null) yield break;
			foreach (ParticleSystem p in m_gameObject.GetComponentsInChildren<ParticleSystem>(true))
			{
				if (!ReferenceEquals(p, this)) yield return p;
			}
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (!p.m_playing || p.m_paused)
				{
					if (!p.m_paused) { p.m_time = 0f; p.m_emitAccumulator = 0f; }
					p.m_playing = true;
					p.m_paused = false;
				}
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.m_playing = false;
				p.m_paused = false;
				p.m_time = 0f;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.m_playing) p.m_paused = true;
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren)) p.m_particles.Clear();
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count && m_particles.Count < Math.Max(0, maxParticles); i++) m_particles.Add(0f);
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			// Every argument is ignored here: the particle is counted like any other and dies
			// after startLifetime. Unity's version uses the given position, velocity, size,
			// lifetime and color.
			Emit(1);
		}

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.m_playing || p.m_particles.Count > 0) return true;
			}
			return false;
		}

		#endregion

		#region life cycle

		private void Awake()
		{
			if ((object)m_gameObject != null && m_gameObject.GetComponent<ParticleSystemRenderer>() == null) m_gameObject.AddComponent<ParticleSystemRenderer>();
		}

		private void OnEnable()
		{
			if (playOnAwake && !m_playing) Play(false);
		}

		private void OnDisable()
		{
			m_playing = false;
			m_paused = false;
			m_time = 0f;
			m_particles.Clear();
		}

		private static void Advance()
		{
			float dt = Time.deltaTime;
			bool dead = false;
			foreach (ParticleSystem p in s_systems.ToArray())
			{
				if (p.m_destroyed) { dead = true; continue; }
				GameObject go = p.m_gameObject;
				if ((object)go == null || !go.m_live || !go.activeInHierarchy || p.m_paused) continue;
				if (!p.m_playing && p.m_particles.Count == 0) continue;
				p.Step(dt * p.playbackSpeed);
			}
			if (dead) s_systems.RemoveAll(x => x.m_destroyed);
		}

		private void Step(float dt)
		{
			if (dt <= 0f) return;
			// The current startLifetime applies to every living particle, so changing it also
			// shortens or lengthens particles already emitted. In Unity each particle keeps the
			// lifetime it was given when it was emitted.
			float life = startLifetime;
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				m_particles[i] += dt;
				if (m_particles[i] >= life) m_particles.RemoveAt(i);
			}
			if (!m_playing) return;
			float emitTime = dt;
			m_time += dt;
			if (m_time >= duration)
			{
				if (loop && duration > 0f) m_time %= duration;
				else
				{
					emitTime -= m_time - duration;
					m_time = duration;
					m_playing = false;	// a one-shot system stops emitting at its end
				}
			}
			if (!enableEmission || emissionRate <= 0f || emitTime <= 0f) return;
			m_emitAccumulator += emissionRate * emitTime;
			int n = (int)m_emitAccumulator;
			m_emitAccumulator -= n;
			int max = Math.Max(0, maxParticles);
			for (int i = 0; i < n && m_particles.Count < max; i++) m_particles.Add(0f);
		}

		#endregion
	}
}
