/*
 * Container data keeps an inventory created with the container and six lock fields, and saves both
 * under "inventory" and "lock" beside the entity fields. LockData turns the lock fields into a
 * dictionary and back; loading writes through ref parameters, so a missing key leaves the caller's
 * current value.
 */
namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A container: its inventory and its lock.
	/// </summary>
	public class ContainerData : PropsData {
		/// <summary>
		/// These defaults describe an unlocked container with no key; they stay when the save has
		/// no "lock" entry.
		/// </summary>
		public LockType lockType = LockType.NoLock;
		public LockedType lockedType = LockedType.Unlocked;
		public KeyType keyType = KeyType.None;
		public int lockId = -1;
		public string lockUid = string.Empty;
		public int lockLevel = 0;

		public ContainerData(ContainerInfo info) : base(info) {
			// The inventory is built once here; loading fills this same instance instead of
			// replacing it.
			m_pInventory = new Inventory(this);
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["inventory"] = m_pInventory.Serialize();
			dict["lock"] = LockData.Serialize(lockType, lockedType, keyType, lockId, lockUid, lockLevel);
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			ValueDictionary dict = value.ToDictionary();
			Value v;
			if (dict.TryGetValue("inventory", out v))
				m_pInventory.Deserialize(v);

			if (dict.TryGetValue("lock", out v))
				LockData.Deserialize(v, ref lockType, ref lockedType, ref keyType, ref lockId, ref lockUid, ref lockLevel);

			return true;
		}

		public ContainerInfo containerInfo { get { return entityInfo as ContainerInfo; } }
		public Container container { get { return entity as Container; } }
	}

	/// <summary>
	/// The saved form of a lock (doors and containers): {lock_type, locked_type, key_type, lock_id, lock_uid, lock_level}.
	/// </summary>
	public static class LockData {
		public static ValueDictionary Serialize(LockType lockType, LockedType lockedType, KeyType keyType, int lockId, string lockUid, int lockLevel) {
			ValueDictionary dict = new ValueDictionary();
			dict["lock_type"] = (int)lockType;
			dict["locked_type"] = (int)lockedType;
			dict["key_type"] = (int)keyType;
			dict["lock_id"] = lockId;
			dict["lock_uid"] = lockUid == null ? string.Empty : lockUid;
			dict["lock_level"] = lockLevel;
			return dict;
		}

		public static void Deserialize(Value value, ref LockType lockType, ref LockedType lockedType, ref KeyType keyType, ref int lockId, ref string lockUid, ref int lockLevel) {
			ValueDictionary dict = value.ToDictionary();
			// When no dictionary comes back, every field is left as it was.
			if (dict == null)
				return;

			// Enums are stored as their int values; e.g. a stored 0 under "lock_type" casts back
			// to the LockType member whose value is 0.
			lockType = (LockType)dict.GetValue<int>("lock_type", (int)lockType);
			lockedType = (LockedType)dict.GetValue<int>("locked_type", (int)lockedType);
			keyType = (KeyType)dict.GetValue<int>("key_type", (int)keyType);
			lockId = dict.GetValue<int>("lock_id", lockId);
			lockUid = dict.GetValue<string>("lock_uid", lockUid);
			lockLevel = dict.GetValue<int>("lock_level", lockLevel);
		}
	}
}
