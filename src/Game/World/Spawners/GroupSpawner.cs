/*
 * Activates and fires a random subset of group spawners. After the base Spawn, it takes the number
 * of groups to fire from the select type and draws that many distinct groups from a copy of
 * m_groups. It then enables each chosen group's GameObject and calls its Spawn with Value.invalid
 * rather than the incoming parameters. Unlike the door and object spawners, it has no new-scene or
 * EveryLoad check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// 组生成器。
	/// </summary>
	[AddComponentMenu("CyroZo/Spawner/Group")]
	public class GroupSpawner : Spawner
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
		/// 生成器要求生成物件。
		/// </summary>
		public override void Spawn (Value parameters)
		{
			// Base
			base.Spawn (parameters);

			/* 如果组为0则不生成物件。 */
			if (m_groups.IsEmpty ())
				return;

			// Defaults to one group for select types other than All and Count.
			int count = 1;
			List<GroupItemSpawner> spawnItems = new List<GroupItemSpawner> ();

			// Get the count of number to spawn.
			if (m_objectsSelectType == RandomSelectType.All)
			{
				// Get all of objects to spawn.
				count = m_groups.Count;
			}
			else if (m_objectsSelectType == RandomSelectType.Count)
			{
				// Get a number of objects to spawn.
				count = Mathf.Min (m_groups.Count, m_objectsSelectCount);
			}

			/* 随机选择组。 */
			{
				int index;
				GroupItemSpawner groupSpawner;
				List<GroupItemSpawner> groups = new List<GroupItemSpawner> (m_groups);

				// A count of 0 or less skips both loops, and picked groups are removed from the
				// copy so none fires twice.
				for (int i = 0; i < count; i++)
				{
					index = UnityEngine.Random.Range (0, groups.Count);
					groupSpawner = groups [index];
					spawnItems.Add (groupSpawner);
					groups.RemoveAt (index);
				}
			}

			// 生成物件
			GroupItemSpawner groupItemSpawner;
			for (int i = 0; i < count; i++)
			{
				groupItemSpawner = spawnItems [i];
				// Null entries can be drawn from the list, and each one uses up one of the count.
				if (groupItemSpawner == null)
					continue;

				// Fire spawner.
				groupItemSpawner.gameObject.SetActive (true);
				// The group is switched active before it is asked to spawn.
				groupItemSpawner.Spawn (Value.invalid);
			}
		}
		#endregion

		#region Extends from Spawner class members.
		/// <summary>
		/// 生成器类型。
		/// </summary>
		public override int type
		{
			get { return alrato.Type.GroupSpawner; }
		}
		#endregion

		#region Defined only in GroupSpawner class members.
		// list
		public List<GroupItemSpawner> m_groups = new List<GroupItemSpawner> ();
		#endregion
	}
}
