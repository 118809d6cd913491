/*
 * Lockable container prop whose lock state is stored in its ContainerData and read and written
 * through the lock properties. Picklock decides from the lock type, the key type and the attempt's
 * method whether the lock opens. It writes lockedType on success and returns true, and returns
 * false otherwise. lockableCause derives the blocking reason from the lock and locked state, and
 * isBlocked treats every cause other than NoLocked as blocked.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// 容器
	/// </summary>
	[AddComponentMenu("CyroZo/Props/Container")]
	public class Container : Props, ILockable
	{
		#region Defined only in Container class members.
		public override void Highlight ()
		{
			base.Highlight (Consts.HC_CONTAINER);
		}

		/// <summary>
		/// 开锁。
		/// </summary>
		/// <param name="data">开锁数据</param>
		public virtual bool Picklock (PicklockData data)
		{
			// Lock types other than the three handled here, such as Broken, fail.
			switch (lockType)
			{
				case LockType.NoLock: {
					// With no lock, any attempt succeeds and leaves the container unlocked.
					lockedType = LockedType.Unlocked;
					return true;
				}
				case LockType.Simple: {
					// A simple lock takes whatever locked state the attempt carries, so the same
					// call can lock or unlock it.
					lockedType = data.lockedType;
					return true;
				}
				case LockType.Key: {
					// A single-key lock opened with a key succeeds only when the attempt's uid
					// equals lockUid.
					if (keyType == KeyType.SingleKey && data.picklockMethod == PicklockMethod.Key)
					{
						if (lockUid == data.uid)
						{
							lockedType = LockedType.Unlocked;
							return true;
						}
					}
					else
					{
						// Id-keyed and electronic id-keyed locks open when the used item's id
						// matches lockId.
						if ((keyType == KeyType.KeyId || keyType == KeyType.ElectronicKeyId) && data.picklockMethod == PicklockMethod.Item)
						{
							InventoryItem item = data.item;
							if (item.id == lockId)
							{
								lockedType = LockedType.Unlocked;
								return true;
							}
						}
						else if (data.picklockMethod == PicklockMethod.Picklock)
						{
							// Lock picking needs an item; without one the attempt fails.
							if (data.item == null)
								break;

							// Level requirement!
							if (data.level < lockLevel)
							{
								// If the attempt's level is below lockLevel, an error naming the
								// required level is logged and the attempt fails.
								SceneManager.instance.LogError (this, Tr.T ("Level required: {0}", lockLevel));
								break;
							}

							// Single-key and electronic locks need one specific tool and use up
							// one unit of its resource. Other key types need a different item and
							// use up one of its quantity. If nothing can be used up, the lock
							// stays closed.
							if (keyType == KeyType.SingleKey || keyType == KeyType.ElectronicKeyId)
							{
								if (data.item.id == 610036)
								{
									if (data.item.DecreaseResource (1))
									{
										lockedType = LockedType.Unlocked;
										return true;
									}
								}
							}
							else
							{
								if (data.item.id == 610035)
								{
									if (data.item.DecreaseQuantity (1))
									{
										lockedType = LockedType.Unlocked;
										return true;
									}
								}
							}
						}
					}
					// Every key-lock path that did not return true ends here and fails.
					break;
				}
			}

			return false;
		}
		#endregion

		#region Extends virtual functions from Props class members.
		public override int subType
		{
			get { return global::alrato.SubType.Props.Container; }
		}
		#endregion

		#region Defined only in Container class members.
		public ContainerData containerData
		{
			// The as-cast gives null when the data is not ContainerData, and every lock property
			// below reads and writes through it.
			get { return baseEntityData as ContainerData; }
		}

		public ContainerInfo containerInfo
		{
			get { return containerData.containerInfo; }
		}

		public virtual LockType lockType
		{
			get { return containerData.lockType; }

			protected set { containerData.lockType = value; }
		}

		public virtual LockedType lockedType
		{
			get { return containerData.lockedType; }

			protected set { containerData.lockedType = value; }
		}

		public virtual KeyType keyType
		{
			get { return containerData.keyType; }
        }

		public virtual int lockId
		{
			get { return containerData.lockId; }

			protected set { containerData.lockId = value; }
        }

		public virtual string lockUid
		{
			get { return containerData.lockUid; }

			protected set { containerData.lockUid = value; }
		}

		public virtual int lockLevel
		{
			get { return containerData.lockLevel; }

			protected set { containerData.lockLevel = value; }
		}

		public virtual bool isBlocked
		{
			// Any cause other than NoLocked, including Unknown and BrokenLock, counts as blocked.
			get { return lockableCause != LockableCause.NoLocked; }
		}

		public virtual LockableCause lockableCause
		{
			get
			{
				// A broken lock is checked first, so it wins over any locked state.
				if (lockType == LockType.Broken)
					return LockableCause.BrokenLock;

				if (lockedType == LockedType.Locked)
					return LockableCause.Locked;

				if (lockedType == LockedType.Unlocked)
					return LockableCause.NoLocked;

				// A locked state other than Locked or Unlocked maps to Unknown.
				return LockableCause.Unknown;
			}
		}
        #endregion
    }
}
