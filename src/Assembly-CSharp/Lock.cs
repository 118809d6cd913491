namespace alrato
{
	/// <summary>
	/// The lock on a door or container. NoLock and None are one: no lock.
	/// </summary>
	public enum LockType
	{
		/// <summary>
		/// Aliases share one value, so a switch can name only one of them as a case. The same holds
		/// for the other enums here.
		/// </summary>
		NoLock = 0,
		None = NoLock,

		// a latch: opened or closed from the panel without a key
		Simple = 1,

		// opened with a key, a code or a lock pick (see KeyType)
		Key = 2,

		// opened remotely by something else
		Trigger = 3,

		Broken = 4
	}

	/// <summary>
	/// Whether a lock is locked. Unlocked and None are one.
	/// </summary>
	public enum LockedType
	{
		Unlocked = 0,
		None = Unlocked,

		Locked = 1
	}

	/// <summary>
	/// What opens a Key lock. None, Code and SingleKey are one: a typed code (a door's code is the world's random
	/// element named by its lockUid, a container's code is its lockUid); a lock pick needs item 610036.
	/// KeyId and ElectronicKeyId open with the item whose id is the lockId; lock picks need item 610035 and 610036.
	/// </summary>
	public enum KeyType
	{
		None = 0,
		Code = None,
		SingleKey = None,

		KeyId = 1,
		ElectronicKeyId = 2
	}

	/// <summary>
	/// How the player tries a lock. Random, Key and Uid are one: with a code (PicklockData.uid); Item: with a key
	/// item; Picklock: with a lock pick, or the latch of a Simple lock.
	/// </summary>
	public enum PicklockMethod
	{
		Random = 0,
		Key = Random,
		Uid = Random,

		Item = 1,
		Picklock = 2
	}

	/// <summary>
	/// Why a lockable thing cannot be opened.
	/// </summary>
	public enum LockableCause
	{
		/// <summary>
		/// This is 0, so a cause that was never set reads as not locked.
		/// </summary>
		NoLocked = 0,
		Locked,
		BrokenLock,
		Unknown
	}

	/// <summary>
	/// A door or container with a lock.
	/// </summary>
	public interface ILockable
	{
		LockType lockType { get; }
		LockedType lockedType { get; }
		KeyType keyType { get; }

		// id of the key item (KeyId, ElectronicKeyId)
		int lockId { get; }

		// the code, or the name of the world's random element that holds it
		string lockUid { get; }

		// lock-picking skill needed
		int lockLevel { get; }

		bool isBlocked { get; }
		LockableCause lockableCause { get; }

		/// <summary>
		/// Returns whether the try succeeded; what it changes is up to the implementer.
		/// </summary>
		bool Picklock(PicklockData data);
	}

	/// <summary>
	/// One try at a lock: the method, the code or the item used, the skill of who tries and the state asked for.
	/// </summary>
	public class PicklockData
	{
		/// <summary>
		/// By default a try asks for the unlocked state.
		/// </summary>
		public LockedType lockedType = LockedType.Unlocked;
		/// <summary>
		/// The default method is Picklock, not the zero value, which is the code method.
		/// </summary>
		public PicklockMethod picklockMethod = PicklockMethod.Picklock;

		// the typed code
		public string uid = string.Empty;

		// the key or lock pick
		public InventoryItem item = null;

		// lock-picking skill
		public int level = 0;

		public PicklockData()
		{
		}
	}

	/// <summary>
	/// Where a door is in its motion.
	/// </summary>
	public enum DoorStatus
	{
		Closed = 0,
		Closing,
		Opened,
		Opening
	}
}
