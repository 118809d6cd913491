/*
 * Moves a door's leaf between its closed and opened poses. Spawn snaps the leaf to the saved
 * status, and Open and Close start a coroutine that steps m_pOpening toward 1 or 0 and passes each
 * value to the subclass's SetOpening. The status stays Opening or Closing until the target is
 * reached.
 */
using System.Collections;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The door kinds' common motion: the leaf (m_leaf, else the door itself) goes from closed to opened over m_moveTime
	/// seconds; locked doors refuse to open.
	/// </summary>
	public abstract class MovingDoor : Door
	{
		#region Fields
		public Transform m_leaf = null;
		public float m_moveTime = 1.0f;

		protected Vector3 m_pClosedPosition = Vector3.zero;
		protected Quaternion m_pClosedRotation = Quaternion.identity;

		// 0 closed .. 1 opened
		protected float m_pOpening = 0.0f;
		private UnityEngine.Coroutine m_pMotion = null;
		#endregion

		#region Extends from Door class members.
		protected override void Awake()
		{
			base.Awake();

			// The closed pose is taken from the leaf as it stands at Awake, and subclasses build
			// each pose on it (HingedDoor multiplies this rotation).
			m_pClosedPosition = leaf.localPosition;
			m_pClosedRotation = leaf.localRotation;
		}

		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			if (status == DoorStatus.Opened)
			{
				OpenImmediately();
			}
			else
			{
				CloseImmediately();
			}
		}

		protected override bool Open()
		{
			if (!canOpen)
			{
				PlayLockedSound();
				return false;
			}

			return Move(DoorStatus.Opening);
		}

		protected override bool Close()
		{
			if (!canClose)
			{
				return false;
			}

			return Move(DoorStatus.Closing);
		}

		protected override bool OpenImmediately()
		{
			StopMotion();
			m_pOpening = 1.0f;
			SetOpening(m_pOpening);
			status = DoorStatus.Opened;
			return true;
		}

		protected override bool CloseImmediately()
		{
			StopMotion();
			m_pOpening = 0.0f;
			SetOpening(m_pOpening);
			status = DoorStatus.Closed;
			return true;
		}
		#endregion

		#region Defined only in MovingDoor class members.
		// Puts the leaf at t (0 closed .. 1 opened)
		protected abstract void SetOpening(float t);

		private bool Move(DoorStatus to)
		{
			// A new motion replaces a running one and goes on from the current m_pOpening, so a
			// door closed at 0.5 open takes half of m_moveTime.
			StopMotion();
			status = to;
			PlayActivationSound();
			m_pMotion = StartCoroutine(Motion(to == DoorStatus.Opening ? 1.0f : 0.0f));
			return true;
		}

		private void StopMotion()
		{
			if (m_pMotion != null)
			{
				StopCoroutine(m_pMotion);
				m_pMotion = null;
			}
		}

		private IEnumerator Motion(float target)
		{
			// For example, m_moveTime 2 with frames of 0.02 s gives 0.01 a frame, so 100 frames. A
			// time of 0 or less reaches the target in one frame.
			float speed = m_moveTime > 0.0f ? 1.0f / m_moveTime : float.MaxValue;
			// Exact equality ends the loop because MoveTowards returns the target itself once it
			// is within the step.
			while (m_pOpening != target)
			{
				m_pOpening = Mathf.MoveTowards(m_pOpening, target, speed * Time.deltaTime);
				SetOpening(m_pOpening);
				yield return null;
			}

			status = target > 0.0f ? DoorStatus.Opened : DoorStatus.Closed;
			m_pMotion = null;
		}

		protected Transform leaf
		{
			get { return m_leaf != null ? m_leaf : transform; }
		}
		#endregion
	}
}
