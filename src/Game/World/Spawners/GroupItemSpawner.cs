/*
 * Spawner that fans a spawn request out to other spawners. It runs the base Spawn first, then
 * calls Spawn on each spawner in m_spawners in list order, passing along the caller's parameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// 组物件生成器。
	/// </summary>
	[AddComponentMenu("CyroZo/Spawner/Group Item")]
	public class GroupItemSpawner : Spawner
	{
		#region Extends virtual functions from Spawner class members.
		protected override void Awake ()
		{
			base.Awake ();
		}

		protected override void Start ()
		{
			base.Start ();
		}

		/// <summary>
		/// 生成随机的物件。
		/// </summary>
		public override void Spawn (Value parameters)
		{
			// Base
			base.Spawn (parameters);

			// Each sub-spawners to spawn.
			for (int i = 0; i < m_spawners.Count; i++)
			{
				// Each sub-spawner receives the incoming parameters unchanged.
				m_spawners [i].Spawn (parameters);
			}
		}
		#endregion

		#region Extends from Spawner class members.
		/// <summary>
		/// 生成器类型。
		/// </summary>
		public override int type
		{
			get { return alrato.Type.GroupItemSpawner; }
		}
		#endregion

		#region Defined only in GroupItemSpawner class members.
		// list
		public List<Spawner> m_spawners = new List<alrato.Spawner> ();
		#endregion
	}
}
