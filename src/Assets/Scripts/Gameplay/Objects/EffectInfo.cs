namespace alrato
{
	/// <summary>
	/// A short-lived effect (impact, muzzle flash) that despawns after "life_time" seconds.
	/// </summary>
	public class EffectInfo : BaseEntityInfo
	{
		protected float m_pLifeTime;

		public EffectInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pLifeTime = parameters.GetValue<float>("life_time", 1.0f);
		}

		public float lifeTime { get { return m_pLifeTime; } }
	}

	/// <summary>
	/// A projectile; its damage, accuracy, range and speed come from the weapon that fires it.
	/// </summary>
	public class BulletInfo : BaseEntityInfo
	{
		public BulletInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}
}
