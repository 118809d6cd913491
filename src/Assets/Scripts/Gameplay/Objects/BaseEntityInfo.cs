namespace alrato
{
	/// <summary>
	/// How an entity's inventory is filled at random: never, on its own, or by the spawner that places it.
	/// </summary>
	public enum RandomMode
	{
		None	= 0,
		Auto	= 1,
		Spawner	= 2,
	}

	/// <summary>
	/// An entity's info: its type and sub-type (as in its id), what it becomes when used or despawned, its noise.
	/// </summary>
	public class BaseEntityInfo : ObjectInfo
	{
		protected int m_pType;
		protected int m_pSubType;
		protected int m_pTransformOnUseId;
		protected int m_pTransformOnDespawnId;
		protected float m_pNoiseDistance;

		public BaseEntityInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pType = parameters.GetValue<int>("type", InfoManager.GetObjectType(id));
			m_pSubType = parameters.GetValue<int>("sub_type", InfoManager.GetObjectSubType(id));
			m_pTransformOnUseId = parameters.GetValue<int>("transform_on_use", -1);
			m_pTransformOnDespawnId = parameters.GetValue<int>("transform_on_despawn", -1);
			m_pNoiseDistance = parameters.GetValue<float>("noise_distance", 0.0f);
		}

		public int type
		{
			get { return m_pType; }
		}

		public int subType
		{
			get { return m_pSubType; }
		}

		// Id of the entity this one turns into when used (placed item <-> item), -1 for none
		public int transformOnUseId
		{
			get { return m_pTransformOnUseId; }
		}

		// What is left when the entity despawns (e.g. the ashes of a campfire), null for nothing
		public ObjectInfo transformOnDespawn
		{
			get { return m_pTransformOnDespawnId < 0 ? null : InfoManager.GetInfo(m_pTransformOnDespawnId); }
		}

		public float noiseDistance
		{
			get { return m_pNoiseDistance; }
		}
	}

	/// <summary>
	/// An info of an entity with an inventory that may be filled at random ("random_mode", "random_selector").
	/// </summary>
	public class EntityInfo : BaseEntityInfo
	{
		protected RandomMode m_pBaseRandomMode;
		protected int m_pBaseRandomSelectorId;

		public EntityInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pBaseRandomMode = (RandomMode)parameters.GetValue<int>("random_mode", (int)RandomMode.None);
			m_pBaseRandomSelectorId = parameters.GetValue<int>("random_selector", -1);
		}

		public RandomMode baseRandomMode
		{
			get { return m_pBaseRandomMode; }
		}

		public ItemRandomSchemeSelector baseRandomSelector
		{
			get { return m_pBaseRandomSelectorId < 0 ? null : InfoManager.GetItemRandomSchemeSelector(m_pBaseRandomSelectorId); }
		}
	}
}
