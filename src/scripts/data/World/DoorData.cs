/*
 * Holds a door's state, material, health, swing range and lock. The door fields are saved in a
 * nested "door" dictionary and the lock fields through LockData. The constructor takes health and
 * range from the info, and the maxHealth setter or Deserialize may overwrite them later.
 */
namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A door: open or closed, its material, health, swing range and lock.
	/// </summary>
	public class DoorData : EntityData {
		public DoorStatus doorStatus = DoorStatus.Closed;
		public int doorMaterialId = -1;
		public float health;
		protected float m_pMaxHealth;
		// degrees for a hinged door, metres for a sliding one
		public float range = 90.0f;
		public bool brokenStatus = false;

		public LockType lockType = LockType.NoLock;
		public LockedType lockedType = LockedType.Unlocked;
		public KeyType keyType = KeyType.None;
		public int lockId = -1;
		public string lockUid = string.Empty;
		public int lockLevel = 0;

		public DoorData(DoorInfo info) : base(info) {
			// With no info the maximum is 100, and health starts equal to it, so a new door is
			// whole.
			m_pMaxHealth = info == null ? 100.0f : info.maxHealth;
			health = m_pMaxHealth;
			// the spawners' defaults: a hinged door turns 90 degrees, a sliding one slides 1.75 m
			range = info != null && info.doorType != 0 ? -1.75f : 90.0f;
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();

			ValueDictionary door = new ValueDictionary();
			door["status"] = (int)doorStatus;
			door["material_id"] = doorMaterialId;
			door["health"] = health;
			door["max_health"] = m_pMaxHealth;
			door["range"] = range;
			door["broken"] = brokenStatus;
			dict["door"] = door;

			// The six lock fields are stored as one value built by LockData, beside the "door"
			// entry.
			dict["lock"] = LockData.Serialize(lockType, lockedType, keyType, lockId, lockUid, lockLevel);
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			ValueDictionary dict = value.ToDictionary();
			Value v;
			// A missing or non-dictionary "door" entry leaves every door field at its constructor
			// value.
			if (dict.TryGetValue("door", out v) && v.ToDictionary() != null) {
				ValueDictionary door = v.ToDictionary();
				doorStatus = (DoorStatus)door.GetValue<int>("status", (int)doorStatus);
				doorMaterialId = door.GetValue<int>("material_id", doorMaterialId);
				m_pMaxHealth = door.GetValue<float>("max_health", m_pMaxHealth);
				health = door.GetValue<float>("health", health);
				range = door.GetValue<float>("range", range);
				brokenStatus = door.GetValue<bool>("broken", brokenStatus);
			}

			// The lock fields change only when a "lock" entry exists; they are passed by ref to
			// LockData.Deserialize.
			if (dict.TryGetValue("lock", out v))
				LockData.Deserialize(v, ref lockType, ref lockedType, ref keyType, ref lockId, ref lockUid, ref lockLevel);

			return true;
		}

		// Setting the maximum (a spawner's random health) makes the door whole
		public float maxHealth {
			get { return m_pMaxHealth; }
			// Setting 250, for example, makes both the maximum and health 250, whatever damage the
			// door had taken.
			set {
				m_pMaxHealth = value;
				health = value;
			}
		}

		/// <summary>
		/// This is false without a DoorInfo, as when the entity info is of another type or null.
		/// </summary>
		public bool isBreakable { get { return doorInfo != null && doorInfo.isBreakable; } }
		public DoorInfo doorInfo { get { return entityInfo as DoorInfo; } }
		public Door door { get { return entity as Door; } }
	}
}
