/*
 * Keeps the values a shooter gives a projectile on top of the base entity data, and writes them to
 * and reads them from the same dictionary as object_id and uid.
 */
namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A fired projectile: what it does, set by who fires it (damage, accuracy 0..1, range m, speed m/s, push).
	/// </summary>
	public class BulletData : BaseEntityData {
		public float damage = 0.0f;
		public float accuracy = 1.0f;
		public float range = 0.0f;
		public float speed = 0.0f;
		public float pushBodyForce = 0.0f;
		public float pushBodyRadius = 0.0f;

		public BulletData(BulletInfo info) : base(info) {
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["damage"] = damage;
			dict["accuracy"] = accuracy;
			dict["range"] = range;
			dict["speed"] = speed;
			dict["push_body_force"] = pushBodyForce;
			dict["push_body_radius"] = pushBodyRadius;
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			// This is not null here, because the base call already returned false for a value that
			// is not a dictionary.
			ValueDictionary dict = value.ToDictionary();
			// A missing key keeps the field's current value, so a save without push_body_force
			// leaves that field at 0.
			damage = dict.GetValue<float>("damage", damage);
			accuracy = dict.GetValue<float>("accuracy", accuracy);
			range = dict.GetValue<float>("range", range);
			speed = dict.GetValue<float>("speed", speed);
			pushBodyForce = dict.GetValue<float>("push_body_force", pushBodyForce);
			pushBodyRadius = dict.GetValue<float>("push_body_radius", pushBodyRadius);
			return true;
		}

		public BulletInfo bulletInfo { get { return baseEntityInfo as BulletInfo; } }
	}
}
