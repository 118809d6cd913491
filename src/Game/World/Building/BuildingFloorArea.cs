using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The space of a building floor, a trigger on the Area layer: an entity that comes in stands on the floor
	/// (Entity.ActivateFloor), until the last of its colliders leaves.
	/// </summary>
	[AddComponentMenu("CyroZo/Triggers/Building Floor Area")]
	public class BuildingFloorArea : Trigger
	{
		// the floor of the area (the floor it belongs to when not set)
		public BuildingFloor m_floor = null;

		private Dictionary<Entity, int> m_pEntities = new Dictionary<Entity, int>();

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			if (m_floor == null)
			{
				m_floor = GetComponentInParent<BuildingFloor>();
			}

			if (Consts.L_AREA >= 0)
			{
				gameObject.layer = Consts.L_AREA;
			}
		}

		protected virtual void OnTriggerEnter(Collider other)
		{
			Entity entity = other.GetComponentInParent<Entity>();
			if (entity == null)
			{
				return;
			}

			int count;
			m_pEntities.TryGetValue(entity, out count);
			m_pEntities[entity] = count + 1;

			if (count == 0)
			{
				entity.ActivateFloor(this, true);
			}
		}

		protected virtual void OnTriggerExit(Collider other)
		{
			Entity entity = other.GetComponentInParent<Entity>();
			int count;
			if (entity == null || !m_pEntities.TryGetValue(entity, out count))
			{
				return;
			}

			if (count > 1)
			{
				m_pEntities[entity] = count - 1;
				return;
			}

			m_pEntities.Remove(entity);
			entity.ActivateFloor(this, false);
		}
		#endregion

		#region Properties
		public BuildingFloor floor
		{
			get { return m_floor; }
		}

		public int level
		{
			get { return m_floor != null ? m_floor.level : 0; }
		}

		public override int type
		{
			get { return alrato.Trigger.BuildingFloorArea; }
		}
		#endregion
	}
}
