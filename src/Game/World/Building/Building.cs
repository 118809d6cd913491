using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A building: its floors (children) and the height under its roof (minLimitPosition) that the camera stays below
	/// and the snow stays above while the player is inside. While the player is inside, the floors above the
	/// player's are hidden so that the player is seen from above.
	/// </summary>
	[AddComponentMenu("CyroZo/World/Building")]
	public class Building : Manager
	{
		// the sub-type of a building among the structures (doors are Door.C_SUBTYPE)
		public const int C_SUBTYPE = 0;

		// a point under the roof; when not set, m_minLimitHeight above the building's origin
		public Transform m_minLimit = null;
		public float m_minLimitHeight = 3.0f;

		private List<BuildingFloor> m_pFloors = new List<BuildingFloor>();

		#region Instance
		protected override void Awake()
		{
			base.Awake();

			m_pFloors.AddRange(GetComponentsInChildren<BuildingFloor>(true));
			m_pFloors.Sort((a, b) => a.level.CompareTo(b.level));
		}

		protected virtual void LateUpdate()
		{
			int visibleLevel = int.MaxValue;

			Player player = Player.instance;
			if (player != null && player.isInBuilding && player.floor != null && player.building == this)
			{
				visibleLevel = player.floor.level;
			}

			for (int i = 0; i < m_pFloors.Count; ++i)
			{
				if (m_pFloors[i] != null)
				{
					m_pFloors[i].visible = m_pFloors[i].level <= visibleLevel;
				}
			}
		}
		#endregion

		#region Properties
		public IEnumerable<BuildingFloor> floors
		{
			get { return m_pFloors; }
		}

		public Vector3 minLimitPosition
		{
			get { return m_minLimit != null ? m_minLimit.position : transform.position + Vector3.up * m_minLimitHeight; }
		}

		public override int type
		{
			get { return alrato.Manager.Building; }
		}
		#endregion
	}
}
