/*
 * Gives a short-lived effect a lifetime in seconds, taken from its info or 1 without one, and
 * saves it under life_time next to the base fields.
 */
namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A short-lived effect (impact, muzzle flash).
	/// </summary>
	public class EffectData : BaseEntityData {
		protected float m_pLifeTime;

		public EffectData(EffectInfo info) : base(info) {
			m_pLifeTime = info == null ? 1.0f : info.lifeTime;
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["life_time"] = m_pLifeTime;
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			// The base call has already returned false for a non-dictionary value.
			m_pLifeTime = value.ToDictionary().GetValue<float>("life_time", m_pLifeTime);
			return true;
		}

		// seconds
		public float lifeTime {
			get { return m_pLifeTime; }
			set { m_pLifeTime = value; }
		}

		public EffectInfo effectInfo { get { return baseEntityInfo as EffectInfo; } }
	}
}
