using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// 生成点。
	/// </summary>
	[AddComponentMenu ("CyroZo/Spawner/Spawn")]
	public class Spawn : Trigger
	{
		#region Defined embeded class members.
		/// <summary>
		/// Bounds class wrapper.
		/// </summary>
		[Serializable]
		public class BoundsValue
		{
			/// <summary>
			/// Bounds.
			/// </summary>
			public Bounds bounds = new Bounds ();
		}
		#endregion

		#region Defined only in Spawn class members.
		/// <summary>
		/// 实体出生后的随机朝向。
		/// </summary>
		public bool m_randomSpawnRotation = false;

		/// <summary>
		/// 更新空间范围。
		/// </summary>
		public List<BoundsValue> m_updateBounds = new List<BoundsValue> ();

		/// <summary>
		/// 生成点空间大小。
		/// </summary>
		public Vector3 m_size = new Vector3 (1.5f, 2.0f, 1.5f);

		/// <summary>
		/// 生成点的空间偏移量。
		/// </summary>
		public Vector3 m_offset = Vector3.zero;
		#endregion

		#region Extends virtual functions from MonoBehaviour class members.
		protected override void Awake ()
		{
			base.Awake ();

			/* Random rotation if m_randomSpawnRotation is true. */
			if (m_randomSpawnRotation)
			{
				// Only the yaw is randomized, anywhere from 0 to 360 degrees.
				this.rotation = Quaternion.Euler (0.0f, UnityEngine.Random.Range (0f, 360f), 0.0f);
			}
		}
		#endregion

		#region Defined only in Spawn class members.
		/// <summary>
		/// 获取用于物件生成时的更新区域。
		/// </summary>
		public List<Bounds> GetUpdateBounds ()
		{
			// A new list is built on each call, so callers may change it freely.
			List<Bounds> choices = new List<Bounds> ();
			for (int i = 0; i < m_updateBounds.Count; i++)
			{
				choices.Add (m_updateBounds [i].bounds);
			}

			// If the update bounds list is empty, we using the volumeBounds as the update bounds.
			if (choices.IsEmpty ())
			{
				// The fallback means the result always holds at least one box.
				choices.Add (volumeBounds);
			}

			return choices;
		}
		#endregion

		#region Extends from Spawn class members.
		/// <summary>
		/// 触发器类型。
		/// </summary>
		/// <value>返回值为Type.Spawn。</value>
		public override int type
		{
			get { return alrato.Type.Spawn; }
		}

		/// <summary>
		/// 实体出生后的朝向。
		/// </summary>
		public Quaternion randomRotation
		{
			get
			{
				// Each read draws a fresh yaw on top of the transform, so two reads can differ.
				return m_randomSpawnRotation ? m_pTransform.rotation * Quaternion.Euler (0.0f, UnityEngine.Random.Range (0f, 360f), 0.0f) : m_pTransform.rotation;
			}
		}

		/// <summary>
		/// 生成点大小
		/// </summary>
		public Vector3 size
		{
			get { return m_size; }
		}

		/// <summary>
		/// 生成点包围大小。
		/// </summary>
		public Bounds volumeBounds
		{
			// Local box centered at m_centerOffset plus m_offset; with defaults it is 1.5 by 2 by
			// 1.5 around m_centerOffset.
			get { return new Bounds (m_centerOffset + m_offset, m_size); }
		}
		#endregion
	}
}
