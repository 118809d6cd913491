namespace alrato
{
	/// <summary>
	/// A door: hinged (door_type 0) or sliding, its health and whether it can be broken.
	/// </summary>
	public class DoorInfo : EntityInfo
	{
		protected int m_pDoorType;
		protected float m_pMaxHealth;
		protected bool m_pIsBreakable;

		public DoorInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pDoorType = parameters.GetValue<int>("door_type", 0);
			m_pMaxHealth = parameters.GetValue<float>("max_health", 100.0f);
			m_pIsBreakable = parameters.GetValue<bool>("breakable", false);
		}

		// 0 hinged, 1 sliding
		public int doorType { get { return m_pDoorType; } }
		public float maxHealth { get { return m_pMaxHealth; } }
		public bool isBreakable { get { return m_pIsBreakable; } }
	}
}
