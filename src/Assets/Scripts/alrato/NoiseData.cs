using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Where a noise comes from: nowhere, a point (a blow, a shot) or a managed source that keeps sounding (a radio, the player).
	/// </summary>
	public enum NoiseType
	{
		None = 0,
		Position,
		Source
	}

	/// <summary>
	/// Something that makes noise for as long as it is managed by the NoiseManager.
	/// </summary>
	public interface INoiseSource
	{
		// how far the noise is heard now (0: silent)
		float noiseDistance { get; }

		bool isInBuilding { get; }

		Vector3 center { get; }
	}

	/// <summary>
	/// Something that hears: the NoiseManager tells it every noise that reaches it and lets it look for sources.
	/// </summary>
	public interface INoiseListener
	{
		void OnNoise(NoiseData noise);

		// looks for the nearest source it can hear (NoiseManager.TryGetNearNoiseSource)
		void UpdateNoiseSearch();

		Vector3 center { get; }
	}

	/// <summary>
	/// A noise heard: a point with the distance it carries, or a source followed while it sounds.
	/// </summary>
	public struct NoiseData
	{
		private NoiseType m_pType;
		private INoiseSource m_pSource;
		private Vector3 m_pPosition;
		private float m_pDistance;

		public static NoiseData none
		{
			get { return new NoiseData(); }
		}

		public NoiseData(Vector3 position, float distance)
		{
			m_pType = NoiseType.Position;
			m_pSource = null;
			m_pPosition = position;
			m_pDistance = distance;
		}

		public NoiseData(INoiseSource source)
		{
			m_pType = source == null ? NoiseType.None : NoiseType.Source;
			m_pSource = source;
			m_pPosition = source == null ? Vector3.zero : source.center;
			m_pDistance = source == null ? 0.0f : source.noiseDistance;
		}

		#region Methods
		public float Distance(Vector3 point)
		{
			return Vector3.Distance(position, point);
		}

		// What to go to: the source itself when it is an object, else the place of the noise.
		public TargetData CreateTarget()
		{
			BaseObject obj = sourceAlive ? m_pSource as BaseObject : null;
			if (obj != null)
			{
				return new TargetData(obj);
			}

			return isValid ? new TargetData(position) : TargetData.none;
		}
		#endregion

		#region Properties
		private bool sourceAlive
		{
			get
			{
				if (m_pSource == null)
				{
					return false;
				}

				// a destroyed engine object compares equal to null
				Object obj = m_pSource as Object;
				return (object)obj == null || obj != null;
			}
		}

		public NoiseType type
		{
			get { return m_pType; }
		}

		public INoiseSource source
		{
			get { return m_pSource; }
		}

		public bool isValid
		{
			get { return m_pType == NoiseType.Position || (m_pType == NoiseType.Source && sourceAlive); }
		}

		// The source's place now (where it was last, once gone), or the point.
		public Vector3 position
		{
			get { return m_pType == NoiseType.Source && sourceAlive ? m_pSource.center : m_pPosition; }
		}

		// How far the noise carries: the source's present noise distance, or the point's.
		public float distance
		{
			get { return m_pType == NoiseType.Source && sourceAlive ? m_pSource.noiseDistance : m_pDistance; }
		}
		#endregion
	}
}
