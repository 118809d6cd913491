using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Stands on a simple object (an id below Kind.BEGIN: ashes, debris, furniture) so that the scene can save it:
	/// its id, whether it is saved, the path areas it blocks and the building floor it stands on.
	/// </summary>
	[AddComponentMenu("CyroZo/Object Emulator")]
	public class ObjectEmulator : CoreObject
	{
		#region Fields
		public int m_id = -1;
		public bool m_isSaveable = true;
		public bool m_updatePath = false;

		private List<Bounds> m_pUpdateBounds = new List<Bounds>();
		private BuildingFloor m_pFloor = null;
		#endregion

		#region Properties
		public int id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public bool isSaveable
		{
			get { return m_isSaveable; }
			set { m_isSaveable = value; }
		}

		public bool updatePath
		{
			get { return m_updatePath; }
			set { m_updatePath = value; }
		}

		// Local bounds (around the object's position) made unwalkable when updatePath is set
		public List<Bounds> updateBounds
		{
			get { return m_pUpdateBounds; }
			set { m_pUpdateBounds = value != null ? value : new List<Bounds>(); }
		}

		public BuildingFloor floor
		{
			get { return m_pFloor; }
			set { m_pFloor = value; }
		}
		#endregion
	}
}
