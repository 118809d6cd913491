using UnityEngine;

namespace alrato
{
	/// <summary>
	/// What a character aims at or goes to: an object (followed while it lives), a point, or only a direction.
	/// A mutable value: a character keeps one and changes it in place.
	/// </summary>
	public struct TargetData
	{
		private enum TargetKind
		{
			None = 0,
			Position,
			Object,
			Direction
		}

		private TargetKind m_pKind;
		private BaseObject m_pTarget;
		private Vector3 m_pPosition;
		private Vector3 m_pDirection;

		public static TargetData none
		{
			get { return new TargetData(); }
		}

		public TargetData(Vector3 position)
		{
			m_pKind = TargetKind.Position;
			m_pTarget = null;
			m_pPosition = position;
			m_pDirection = Vector3.zero;
		}

		public TargetData(BaseObject target)
		{
			m_pKind = TargetKind.None;
			m_pTarget = null;
			m_pPosition = Vector3.zero;
			m_pDirection = Vector3.zero;

			SetTarget(target);
		}

		#region Methods
		// Aims at the object; a null object leaves no target.
		public void SetTarget(BaseObject target)
		{
			m_pDirection = Vector3.zero;

			if (target == null)
			{
				m_pKind = TargetKind.None;
				m_pTarget = null;
				m_pPosition = Vector3.zero;
				return;
			}

			m_pKind = TargetKind.Object;
			m_pTarget = target;
			m_pPosition = target.position;
		}

		// Aims along a direction only (a shot straight ahead): no object, no point to go to.
		public void SetDirectionTarget(Vector3 direction)
		{
			m_pKind = TargetKind.Direction;
			m_pTarget = null;
			m_pPosition = Vector3.zero;
			m_pDirection = direction.normalized;
		}

		public bool IsSameTarget(BaseObject obj)
		{
			return hasTarget && obj != null && (object)m_pTarget == (object)obj;
		}
		#endregion

		#region Properties
		// An object that still exists is aimed at.
		public bool hasTarget
		{
			get { return m_pKind == TargetKind.Object && m_pTarget != null; }
		}

		// There is something to go to: a living object or a point.
		public bool isValid
		{
			get { return m_pKind == TargetKind.Position || hasTarget; }
		}

		public BaseObject target
		{
			get { return hasTarget ? m_pTarget : null; }
		}

		public Chr chr
		{
			get { return target as Chr; }
		}

		// The object's position while it exists (where it was when aimed at, after), or the point.
		public Vector3 position
		{
			get { return hasTarget ? m_pTarget.position : m_pPosition; }
		}

		// The direction of a direction target, zero otherwise.
		public Vector3 direction
		{
			get { return m_pDirection; }
		}
		#endregion
	}
}
