// Stand-in for UnityEngine.Transform and UnityEngine.Space: the hierarchy, and local and world position/rotation/scale
// computed from the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		// Counts every change of any transform's local values or parent, so that caches of world poses (the physics
		// stand-in's collider shapes) know when they are stale.
		internal static int s_changeStamp;

		internal Transform() { }

		public bool hasChanged { get; set; }

		#region hierarchy

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent)) return;
			if ((object)parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("SetParent: " + parent.name + " is a child of " + name, this);
				return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			s_changeStamp++;
			if ((object)parent != null) parent.m_children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				m_localScale = (object)parent == null ? ws : DivideScale(ws, parent.lossyScale);
			}
			hasChanged = true;
			m_gameObject.RefreshTree();
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part) { next = child; break; }
				}
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public bool IsChildOf(Transform parent)
		{
			if ((object)parent == null) return false;
			for (Transform t = this; (object)t != null; t = t.m_parent)
			{
				if (ReferenceEquals(t, parent)) return true;
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		#endregion

		#region local values

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; hasChanged = true; s_changeStamp++; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; hasChanged = true; s_changeStamp++; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; hasChanged = true; s_changeStamp++; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		#endregion

		#region world values

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies the scales axis by axis and ignores the rotations between levels; Unity
		/// derives it from the full matrix chain, so under a rotated, non-uniformly scaled parent
		/// the two differ.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		/// <summary>
		/// Built from the world position, rotation and the axis-by-axis lossyScale, so it never
		/// holds skew; Unity multiplies the parents' full matrices, which can skew under rotated
		/// non-uniform scale.
		/// </summary>
		public Matrix4x4 localToWorldMatrix
		{
			get { return Matrix4x4.TRS(position, rotation, lossyScale); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		#endregion

		#region conversions

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return (object)m_parent == null ? v : m_parent.TransformPoint(v);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
			return DivideScale(v, m_localScale);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

		private static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		#endregion

		#region moving

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position = position + translation;
			else position = position + TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if ((object)relativeTo != null) position = position + relativeTo.TransformDirection(translation);
			else position = position + translation;
		}

		public void Translate(float x, float y, float z, Transform relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		#endregion
	}
}
