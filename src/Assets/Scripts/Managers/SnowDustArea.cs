/*
 * Turns one area of snow dust particles on and off by the camera's horizontal distance and sets
 * its emission from the weather phase and the effects quality. The bounds are built once in Awake,
 * and UpdateState is meant to be called repeatedly from outside.
 */
using UnityEngine;

namespace alrato
{
	[AddComponentMenu("Polar Forge/Weather/Snow Dust Area")]
	[RequireComponent(typeof(ParticleSystem))]
	public sealed class SnowDustArea : Trigger
	{
		public ParticleSystem m_particleSystem;

		public AnimationCurve m_emissionRate = new AnimationCurve();

		Bounds m_pBound;

		public override int type
		{
			get { return EntityType.SnowDust; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Bounds sit at the horizontal position with the local scale as their size, used only
			// for distance tests.
			m_pBound = new Bounds(Tools.HorizontalPosition(position), transform.localScale);

			if (m_particleSystem == null)
			{
				m_particleSystem = GetComponent<ParticleSystem>();
			}
		}

		public void Reset()
		{
			m_particleSystem.Clear();
			m_particleSystem.emissionRate = 0;
		}

		public void UpdateState()
		{
			bool far = true;

			if (PlayerCamera.instance != null)
			{
				// Distance is measured from the bounds' surface, not its center, and the limit
				// grows by the effects quality level. With no camera the area counts as far.
				far = Mathf.Sqrt(m_pBound.SqrDistance(Tools.HorizontalPosition(PlayerCamera.instance.position))) >= (Consts.C_MAX_SNOW_DUST_DISTANCE + (int)Video.effectsQuality);
			}

			if (gameObject.activeSelf && far)
			{
				Reset();
				gameObject.SetActive(false);
			}
			else if (!gameObject.activeSelf && !far)
			{
				gameObject.SetActive(true);
			}
			else if (!far)
			{
				// In the active, near case the particle system plays or stops to follow the
				// emission rate set by the previous call.
				if (m_particleSystem.emissionRate < 0.1f && m_particleSystem.isPlaying)
				{
					m_particleSystem.Stop();
				}
				else if (m_particleSystem.emissionRate >= 0.1f && m_particleSystem.isStopped)
				{
					m_particleSystem.Play();
				}
			}

			// Set on every call, even just after deactivation, so the next play or stop decision
			// uses a fresh rate. An effects quality of 0 gives no emission.
			m_particleSystem.emissionRate = m_emissionRate.Evaluate(WeatherManager.instance.phase) * ((int)Video.effectsQuality * Consts.C_SNOW_DUST_QUALITY);
		}
	}
}
