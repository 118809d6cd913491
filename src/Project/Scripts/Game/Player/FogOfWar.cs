using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What the player sees. Around the player a near circle is fully revealed (the player senses it, walls or not);
	/// ahead, a sector of the view distance and angle is revealed enough to be seen where nothing stands in the way;
	/// the rest is fog. The player sets the view each frame from the character's sight and the weather.
	/// GetRevealed tells how much a point is revealed: 1 inside the near circle, m_sectorRevealed inside the sector
	/// (each fading out over a soft rim just outside it), 0 in the fog. The AI compares it with the two factors: below
	/// revealedInvisibleFactor it is hidden, above revealedCheckVisibilityFactor it shows without a line of sight.
	/// </summary>
	[AddComponentMenu("CyroZo/Player/Fog Of War")]
	public class FogOfWar : MonoBehaviour
	{
		private static FogOfWar s_instance = null;

		public float m_revealedInvisibleFactor = 0.1f;
		public float m_revealedCheckVisibilityFactor = 0.95f;

		// how revealed the inside of the view sector is
		public float m_sectorRevealed = 0.9f;

		// width of the soft rim of the near circle and the sector (metres; degrees for the sides of the sector)
		public float m_edgeSoftness = 1.0f;
		public float m_angleSoftness = 5.0f;

		public float m_viewDistance = 10.0f;
		public float m_viewAngle = 90.0f;
		public float m_nearViewRadius = 2.0f;

		private Chr m_pOwner = null;
		private Transform m_pTransform = null;

		#region MonoBehaviour
		protected virtual void Awake()
		{
			s_instance = this;

			m_pTransform = transform;
			m_pOwner = GetComponent<Chr>();
		}

		protected virtual void OnDestroy()
		{
			if ((object)s_instance == this)
			{
				s_instance = null;
			}
		}
		#endregion

		#region Methods
		// 0 (fog) .. 1 (fully revealed) at the point.
		public float GetRevealed(Vector3 point)
		{
			Vector3 origin = m_pOwner != null ? m_pOwner.center : m_pTransform.position;
			Vector3 offset = Tools.HorizontalPosition(point - origin);
			float distance = offset.magnitude;

			float near = m_nearViewRadius > 0.0f ? Fade(m_nearViewRadius + m_edgeSoftness - distance, m_edgeSoftness) : 0.0f;

			float sector = 0.0f;
			if (m_viewDistance > 0.0f && m_viewAngle > 0.0f)
			{
				float angle = distance > Consts.C_EPSILON ? Vector3.Angle(viewDirection, offset) : 0.0f;
				sector = m_sectorRevealed *
					Fade(m_viewDistance + m_edgeSoftness - distance, m_edgeSoftness) *
					Fade(m_viewAngle * 0.5f + m_angleSoftness - angle, m_angleSoftness);
			}

			return Mathf.Max(near, sector);
		}

		// 1 when the margin reaches the softness, 0 when it is gone, linear between.
		private static float Fade(float margin, float softness)
		{
			if (margin <= 0.0f)
			{
				return 0.0f;
			}

			return softness <= 0.0f ? 1.0f : Mathf.Clamp01(margin / softness);
		}
		#endregion

		#region Properties
		public static FogOfWar instance
		{
			get { return s_instance; }
		}

		// where the player looks, on the ground plane
		public Vector3 viewDirection
		{
			get
			{
				Vector3 direction = m_pOwner != null ? m_pOwner.faceDirectionForward : Vector3.zero;
				direction = Tools.HorizontalNormalize(direction);
				if (direction == Vector3.zero)
				{
					direction = Tools.HorizontalNormalize(m_pTransform.forward);
				}
				return direction;
			}
		}

		public float revealedInvisibleFactor
		{
			get { return m_revealedInvisibleFactor; }
			set { m_revealedInvisibleFactor = value; }
		}

		public float revealedCheckVisibilityFactor
		{
			get { return m_revealedCheckVisibilityFactor; }
			set { m_revealedCheckVisibilityFactor = value; }
		}

		public float viewDistance
		{
			get { return m_viewDistance; }
			set { m_viewDistance = Mathf.Max(0.0f, value); }
		}

		// the whole width of the view sector, in degrees
		public float viewAngle
		{
			get { return m_viewAngle; }
			set { m_viewAngle = Mathf.Clamp(value, 0.0f, 360.0f); }
		}

		public float nearViewRadius
		{
			get { return m_nearViewRadius; }
			set { m_nearViewRadius = Mathf.Max(0.0f, value); }
		}
		#endregion
	}
}
