/*
 * An abstract door entity whose state lives in a DoorData reached through baseEntityData. Spawn
 * keeps one fractured variant, turns saved mid-motion states into settled ones, applies the
 * material and picks the sounds. After that, Activate opens or closes the door through subclass
 * overrides, Picklock changes the locked state, and OnHit lowers health until Break swaps the
 * intact door for loose chunks and emits ON_BREAK. The lock properties at the end combine these
 * fields into the ILockable answer of why the door is blocked.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using Random = UnityEngine.Random;

namespace alrato
{
	public abstract class Door : Entity, ILockable
	{
		[Serializable]
		public class FracturedElement
		{
			public FracturedObject fracturedObject;
			public Renderer mainRenderer;
			public List<FracturedChunk> fracturedChunks = new List<FracturedChunk>();
		}

		// Signals
		public const int ON_BREAK = 100;

		// Constants
		protected const float C_SWEEP_DISTANCE = 0.3f;
		protected const float C_WAIT_AFTER_COLLISION = 0.5f;

		// Fields
		public Material m_material;
		public List<FracturedElement> m_fracturedObjects = new List<FracturedElement>();
		
		/// <summary>
		/// Spawn sets these from the kept variant. They stay null when m_fracturedObjects is empty,
		/// and Break then skips the chunk step.
		/// </summary>
		protected FracturedObject m_pFracturedObject = null; 
		protected List<FracturedChunk> m_pFracturedChunks = null;
		protected Renderer m_pMainRenderer = null;

		protected AudioItemInfo m_pActivationSound = null;
		protected AudioItemInfo m_pLockedSound = null;
		protected AudioItemInfo m_pBrokenSound = null;
		protected AudioItemInfo m_pPicklockSuccessedSound = null;
		protected AudioItemInfo m_pPicklockFailedSound = null;
		protected AudioItemInfo m_pSmashSound = null;

		protected Coroutine m_pCoroutine = null;

		// Methods
		protected override void Awake()
		{
			base.Awake();
		}
		
		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			// Init fractured object (should be before door status code)
			if (!m_fracturedObjects.IsEmpty())
			{
				int index = -1;
				
				FracturedElement element;
				// Random.Range with an int upper bound excludes that bound, so every index can be
				// picked. Each discarded variant's renderer is removed from m_pRenderers before
				// its object is destroyed.
				if (m_fracturedObjects.Count > 1)
				{
					// Get random fractured object
					index = Random.Range(0, m_fracturedObjects.Count);
					element = m_fracturedObjects[index];
					
					// Delete unused objects
					for (int i = 0; i < m_fracturedObjects.Count; ++i)
					{
						if (i != index)
						{
							m_pRenderers.Remove(m_fracturedObjects[i].mainRenderer);
							Tools.Destroy(m_fracturedObjects[i].fracturedObject.gameObject);
						}
					}
				}
				else
				{
					element = m_fracturedObjects[0];
				}
				
				m_pFracturedObject = element.fracturedObject;
				m_pFracturedChunks = element.fracturedChunks;
				m_pMainRenderer = element.mainRenderer;
			}

			// Init door status
			// Doors can't save closing and openning statuses
			if (doorData.doorStatus == DoorStatus.Closing)
			{
				doorData.doorStatus = DoorStatus.Closed;
			}
			else if (doorData.doorStatus == DoorStatus.Opening)
			{
				doorData.doorStatus = DoorStatus.Opened;
			}
			
			// Init material
			if (doorData.doorMaterialId >= 0)
			{
				// Reached only for a non-negative doorMaterialId; otherwise the renderers keep
				// their current material.
				SetMaterial(InfoManager.GetDoorMaterial(doorData.doorMaterialId));
			}
			
			// Init audio
			if (doorInfo.doorType == 0)
			{
				if (materialType == MaterialType.Wood)
				{
					m_pActivationSound = InfoManager.GetDoorAudioInfo("wood_hinged");
				}
				else
				{
					m_pActivationSound = InfoManager.GetDoorAudioInfo("metal_hinged");
				}
			}
			else
			{
				m_pActivationSound = InfoManager.GetDoorAudioInfo("metal_sliding");
			}

			// Only wood doors get a smash sound; for any other material, PlaySmashSound plays
			// nothing.
			if (materialType == MaterialType.Wood)
			{
				m_pSmashSound = InfoManager.GetDoorAudioInfo("wood_smash");
			}
			
			m_pLockedSound = InfoManager.GetDoorAudioInfo("locked");
			m_pBrokenSound = InfoManager.GetDoorAudioInfo("lock_broken");
			m_pPicklockSuccessedSound = InfoManager.GetDoorAudioInfo("picklock_successed");
			m_pPicklockFailedSound = InfoManager.GetDoorAudioInfo("picklock_failed");
		}
		
		public override void Highlight()
		{
			base.Highlight(Consts.HC_DOOR);
		}

		/// <summary>
		/// Returns true when the attempt changed the lock state. A NoLock door always unlocks. A
		/// Simple lock copies data.lockedType, so it can lock as well as unlock. Every lock type
		/// other than these and Key, Broken included, fails.
		/// </summary>
		public virtual bool Picklock(PicklockData data)
		{
			switch (lockType)
			{
			case LockType.NoLock:
				lockedType = LockedType.Unlocked;
				return true;
				
			case LockType.Simple:
				lockedType = data.lockedType;
				return true;
				
			case LockType.Key:
				// A keyless Key lock opened by the Random method succeeds only when the world's
				// random element stored under lockUid equals data.uid. On a mismatch, control
				// falls to the Picklock check below, which the Random method does not pass.
				if (keyType == KeyType.None && data.picklockMethod == PicklockMethod.Random)
				{
					WorldData worldData = WorldData.instance;
					if (worldData != null && (string)worldData.GetWorldRandomElementValue(lockUid) == data.uid)
					{
						lockedType = LockedType.Unlocked;
						return true;
					}
				}
				else if (keyType == KeyType.KeyId || keyType == KeyType.ElectronicKeyId)
				{
					// For keyed locks, the Item method needs an item whose id equals lockId. Any
					// other outcome breaks out of the switch and returns false without trying the
					// picklock branch.
					if (data.picklockMethod == PicklockMethod.Item)
					{
						if (data.item != null)
						{
							if (data.item.id == lockId)
							{
								lockedType = LockedType.Unlocked;
								return true;
							}
						}
						
						break;
					}
				}
				
				if (data.picklockMethod == PicklockMethod.Picklock)
				{
					if (data.item != null)
					{
						// A skill level below lockLevel logs the required level and fails before
						// any item is used up.
						if (data.level < lockLevel)
						{
							SceneManager.instance.LogError(this, Tr.T("Level required: {0}", lockLevel));
							break;
						}
						
						// Keyless and electronic-key locks need item 610036 and use one unit of
						// its resource. KeyId locks need item 610035 and use one of its quantity.
						// If the decrease reports false, the door stays locked.
						if (keyType == KeyType.None || keyType == KeyType.ElectronicKeyId)
						{
							if (data.item.id == 610036)
							{
								if (data.item.DecreaseResource(1))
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
								if (data.item.DecreaseQuantity(1))
								{
									lockedType = LockedType.Unlocked;
									return true;
								}
							}
						}
					}
				}

				break;
				
			default:
				break;
			}
			
			return false;
		}

		// Privates
		protected virtual bool Open()
		{
			// The base versions change nothing and report false. Activate calls Open and Close, so
			// a subclass that does not override them never moves.
			return false;
		}
		
		protected virtual bool Close()
		{
			return false;
		}

		protected virtual bool OpenImmediately()
		{
			return false;
		}
		
		protected virtual bool CloseImmediately()
		{
			return false;
		}

		// Sounds
		protected virtual void PlayActivationSound()
		{
			if (m_pActivationSound != null)
			{
				AudioManager.PlayEffect(m_pActivationSound, center);
			}
		}

		protected virtual void PlaySmashSound()
		{
			if (m_pSmashSound != null)
			{
				AudioManager.PlayEffect(m_pSmashSound, center);
			}
		}
		
		protected virtual void PlayLockedSound()
		{
			if (m_pLockedSound != null)
			{
				AudioManager.PlayEffect(m_pLockedSound, center);
			}
		}
		
		protected virtual void PlayLockBrokenSound()
		{
			if (m_pBrokenSound != null)
			{
				AudioManager.PlayEffect(m_pBrokenSound, center);
			}
		}
		
		/// <summary>
		/// Starts from the base entity data and adds the current position, the spawn rotation as
		/// Euler angles (not the current rotation), and floor_uid only when one is set.
		/// </summary>
		public override Value Serialize()
		{
			ValueDictionary node = baseEntityData.Serialize().ToDictionary();
			node["position"] = position;
			node["rotation"] = spawnRotation.eulerAngles;

			if (!floorUid.IsEmpty())
			{
				node["floor_uid"] = floorUid;
			}
			
			return node;
		}
		
		/// <summary>
		/// A broken lock plays its sound and refuses. Otherwise an Opened or Opening door closes
		/// and any other status opens, so a door reverses when activated mid-motion. The result is
		/// whatever Open or Close returns.
		/// </summary>
		public override bool Activate(ActivationData data)
		{
			if (lockType == LockType.Broken)
			{
				PlayLockBrokenSound();
				return false;
			}
			
			if (status == DoorStatus.Opened || status == DoorStatus.Opening)
			{
				return Close();
			}
			
			return Open();
		}
		
		/// <summary>
		/// isBroken is set first, so OnHit and the can* properties stop treating the door as live.
		/// Each chunk is enabled, cut from its neighbours, detached if still attached and parented
		/// to the door. Then every non-kinematic rigidbody on the LM_PLAYER_MELEE layers within
		/// pushBodyRadius of the hit gets pushBodyForce from the hit point. Last, the intact door's
		/// collisions, colliders and visibility are switched off and ON_BREAK is emitted.
		/// </summary>
		protected virtual bool Break(HitData hit)
		{
			if (!isBreakable)
			{
				return false;
			}
			
			isBroken = true;
			PlaySmashSound();

			if (m_pFracturedObject)
			{
				foreach (FracturedChunk chunk in m_pFracturedChunks)
				{
					chunk.gameObject.SetActive(true);
					chunk.collider.enabled = true;
					
					chunk.ListAdjacentChunks.Clear();
					
					if (chunk.IsDestructibleChunk() && !chunk.IsDetachedChunk)
					{
						chunk.DetachFromObject(false);
					}
					
					chunk.transform.parent = transform;
				}
				
				Collider[] colliders = Physics.OverlapSphere(hit.point, hit.pushBodyRadius, Consts.LM_PLAYER_MELEE);
				foreach (Collider c in colliders)
				{
					Rigidbody rigidbody = c.attachedRigidbody;
					if (rigidbody == null || rigidbody.isKinematic)
					{
						continue;
					}
					
					rigidbody.AddExplosionForce(hit.pushBodyForce, hit.point, 0.0f, 0.0f);
				}
			}

			SetCollisions(false);
			SetColliders(false);
			
			SetVisible(false);

			EmitSignal(ON_BREAK);
			
			return true;
		}
		
		/// <summary>
		/// Each hit subtracts its damage from health, and zero or below breaks the door. For
		/// example, 30 health hit for 40 leaves -10 and breaks it. Unbreakable doors ignore hits,
		/// and so does a door that is already broken.
		/// </summary>
		public override void OnHit(HitData hit)
		{
			if (!isBreakable)
			{
				return;
			}
			
			if (isBroken)
			{
				return;
			}
			
			DoorData data = doorData;
			data.health -= hit.damage;
			
			if (data.health <= 0)
			{
				Break(hit);
			}
		}
		
		/// <summary>
		/// A null material is ignored. Otherwise the material goes to the intact mesh and to every
		/// fracture chunk, so the pieces match after breaking.
		/// </summary>
		public void SetMaterial(Material mat)
		{
			if (mat == null)
			{
				return;
			}
			
			if (m_pMainRenderer)
			{
				m_pMainRenderer.material = mat;
			}
			
			if (!m_pFracturedChunks.IsEmpty())
			{
				foreach (FracturedChunk chunk in m_pFracturedChunks)
				{
					chunk.renderer.material = mat;
				}
			}
		}

		// Properties
		public const int C_SUBTYPE = 1;

		public override int subType
		{
			get { return C_SUBTYPE; }
		}

		public override bool canHighlight
		{
			get { return !isBroken; }
		}

		public override bool canUse
		{
			get { return !isBroken; }
		}

		public override bool isDead
		{
			get { return isBroken; }
		}
		
		public override bool canHit
		{
			get { return !isBroken && isBreakable; }
		}
		
		public MaterialType materialType
		{
			get { return m_materialType; }
		}
		
		public DoorStatus status
		{
			get { return doorData.doorStatus; }
			protected set { doorData.doorStatus = value; }
		}

		public bool isOpened
		{
			get { return doorData.doorStatus == DoorStatus.Opened || doorData.doorStatus == DoorStatus.Opening; }
		}
		
		public float health
		{
			get { return doorData.health; }
			protected set { doorData.health = value; }
		}
		
		public float maxHealth
		{
			get { return doorData.maxHealth; }
			protected set { doorData.maxHealth = value; }
		}
		
		public float range
		{
			get { return doorData.range; }
		}
		
		public virtual LockType lockType
		{
			get { return doorData.lockType; }
			protected set { doorData.lockType = value; }
		}
		
		public virtual LockedType lockedType
		{
			get { return doorData.lockedType; }
			protected set { doorData.lockedType = value; }
		}
		
		public virtual KeyType keyType
		{
			get { return doorData.keyType; }
		}
		
		public virtual int lockId
		{
			get { return doorData.lockId; }
			protected set { doorData.lockId = value; }
		}
		
		public virtual string lockUid
		{
			get { return doorData.lockUid; }
			protected set { doorData.lockUid = value; }
		}
		
		public virtual int lockLevel
		{
			get { return doorData.lockLevel; }
			protected set { doorData.lockLevel = value; }
		}
		
		// ILockabe
		public virtual bool isBlocked
		{
			get { return lockableCause != LockableCause.NoLocked; }
		}
		
		/// <summary>
		/// Checked in order. A broken lock wins. Locked is reported only while the door is Closed
		/// or Closing. An unlocked door is NoLocked in any status. Anything else, such as a locked
		/// door standing open, is Unknown, which isBlocked also counts as blocked.
		/// </summary>
		public virtual LockableCause lockableCause
		{
			get
			{
				if (lockType == LockType.Broken)
				{
					return LockableCause.BrokenLock;
				}
				
				if (status == DoorStatus.Closed || status == DoorStatus.Closing)
				{
					if (lockedType == LockedType.Locked)
					{
						return LockableCause.Locked;
					}
				}
				
				if (lockedType == LockedType.Unlocked)
				{
					return LockableCause.NoLocked;
				}
				
				return LockableCause.Unknown;
			}
		}

		protected virtual bool canOpen
		{
			// A door with no lock opens whatever its lockedType; any other intact lock needs
			// Unlocked. Closing below ignores the locked state entirely.
			get { return !isBroken && lockType != LockType.Broken && (lockType == LockType.NoLock || lockedType == LockedType.Unlocked); }
		}

		protected virtual bool canClose
		{
			get { return !isBroken && lockType != LockType.Broken; }
		}
		
		protected virtual bool isLocked
		{
			get { return !isBroken && lockedType == LockedType.Locked; }
		}
		
		public virtual bool isBroken
		{
			get { return doorData.brokenStatus; }
			protected set { doorData.brokenStatus = value; }
		}
		
		public virtual bool isBreakable
		{
			get { return doorData.isBreakable; }
		}
		
		public DoorData doorData
		{
			// The as cast gives null when the entity data is not a DoorData, and the door
			// properties that read it then fail with a null reference.
			get { return baseEntityData as DoorData; }
		}
		
		public DoorInfo doorInfo
		{
			get { return doorData.doorInfo; }
		}

		public int doorType
		{
			get { return doorInfo.doorType; }
		}
	}
}
