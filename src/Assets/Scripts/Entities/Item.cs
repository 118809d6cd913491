/*
 * Represents an inventory item as a world object in one of three states: lying free, flying along
 * a thrown path, or attached to its owner for an equipment slot. The static Spawn, Throw and
 * Create methods pick the component type from the item data and spawn it. The instance Spawn binds
 * the object to the data's InventoryItem, creating one when missing. SetAttached and the throw
 * coroutine switch physics and colliders between the states, and canUse, canPickup and isSaveable
 * follow from them.
 */
using System.Collections;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// An item as an object in the world: lying on the ground (picked up into an inventory), flying when thrown,
	/// or held in an equipment slot of its owner. Its state is the InventoryItem it stands for.
	/// </summary>
	[AddComponentMenu("CyroZo/Items/Item")]
	public class Item : Entity
	{
		#region Fields
		protected InventoryItem m_pInventoryItem = null;
		protected bool m_pIsAttached = false;
		protected bool m_pIsThrown = false;
		#endregion

		#region Spawn
		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			ItemData itemData = data as ItemData;
			if (itemData != null)
			{
				// Reuses the InventoryItem the data already belongs to, so the world object and
				// the inventory share one state; loose data gets a fresh one.
				m_pInventoryItem = itemData.inventoryItem != null ? itemData.inventoryItem : new InventoryItem(itemData);
			}
		}

		// An item lying in the world
		public static Item Spawn(ItemData data, Spawn spawn, BuildingFloor floor)
		{
			if (spawn == null)
			{
				return null;
			}

			return Spawn(data, spawn.center, spawn.randomRotation, floor);
		}

		public static Item Spawn(ItemData data, Vector3 pos, Quaternion rot, BuildingFloor floor)
		{
			return Create(data, pos, rot, floor);
		}

		// The object of an inventory item held in an equipment slot: no physics, hidden until its owner shows it,
		// carried along with the owner of the inventory
		public static Item Spawn(InventoryItem inventoryItem, BuildingFloor floor)
		{
			if (inventoryItem == null || inventoryItem.data == null)
			{
				return null;
			}

			// The owner is the entity of the inventory's owner; without one, the object appears at
			// the origin and stays unparented.
			Entity owner = null;
			if (inventoryItem.inventory != null && inventoryItem.inventory.owner != null)
			{
				owner = inventoryItem.inventory.owner.entity;
			}

			Vector3 pos = owner != null ? owner.position : Vector3.zero;
			Quaternion rot = owner != null ? owner.rotation : Quaternion.identity;

			Item item = Create(inventoryItem.data, pos, rot, floor);
			if (item == null)
			{
				return null;
			}

			// Replaces the InventoryItem set by the instance Spawn with the given one, then makes
			// the object kinematic, without gravity, without colliders and hidden.
			item.m_pInventoryItem = inventoryItem;
			item.SetAttached(true);
			item.visible = false;

			if (owner != null)
			{
				item.parent = owner.transform;
			}

			return item;
		}

		public static bool Despawn(Item item)
		{
			if (item == null)
			{
				return false;
			}

			ObjectTools.DespawnBaseEntity(item);
			return true;
		}

		// Throws the item along the trajectory (first point: where it leaves the hand); it falls freely at the end
		public static Item Throw(ItemData data, ThrowData throwData)
		{
			// At least one trajectory point is needed. The item starts at the first point with no
			// floor, and the coroutine adds it to floor management when the flight ends.
			if (data == null || throwData.trajectory == null || throwData.trajectory.Length == 0)
			{
				return null;
			}

			Item item = Create(data, throwData.trajectory[0], throwData.rotation, null);
			if (item == null)
			{
				return null;
			}

			item.StartThrow(throwData.trajectory, throwData.speed);
			return item;
		}

		protected static Item Create(ItemData data, Vector3 pos, Quaternion rot, BuildingFloor floor)
		{
			if (data == null)
			{
				return null;
			}

			// Weapon and flashlight data get their own component types; all other data gets a
			// plain Item.
			System.Type type = typeof(Item);
			if (data is WeaponItemData)
			{
				type = typeof(WeaponItem);
			}
			else if (data is FlashlightItemData)
			{
				type = typeof(FlashlightItem);
			}

			return SpawnEntity(data, type, pos, rot, floor) as Item;
		}
		#endregion

		#region Methods
		// Held by an owner (no physics, no colliders) or free in the world
		public void SetAttached(bool v)
		{
			m_pIsAttached = v;

			if (m_pRigidbody != null)
			{
				m_pRigidbody.isKinematic = v;
				m_pRigidbody.useGravity = !v;
				// Velocity is cleared when attaching.
				if (v)
				{
					m_pRigidbody.velocity = Vector3.zero;
				}
			}

			// The bounds box stays on in both states.
			SetColliders(!v);
		}

		public bool DecreaseQuantity(int count)
		{
			if (m_pInventoryItem == null || !m_pInventoryItem.DecreaseQuantity(count))
			{
				return false;
			}

			DespawnIfUsedUp();
			return true;
		}

		public bool DecreaseResource(int count)
		{
			if (m_pInventoryItem == null || !m_pInventoryItem.DecreaseResource(count))
			{
				return false;
			}

			DespawnIfUsedUp();
			return true;
		}

		// A world item (in no inventory) that is used up disappears
		private void DespawnIfUsedUp()
		{
			// Only a free world item disappears; items in an inventory or held for a slot stay
			// even when used up.
			if (m_pInventoryItem.inventory == null && m_pInventoryItem.isUsedUp && !m_pIsAttached)
			{
				Despawn(this);
			}
		}

		private void StartThrow(Vector3[] trajectory, float speed)
		{
			m_pIsThrown = true;

			if (m_pRigidbody != null)
			{
				m_pRigidbody.isKinematic = true;
			}

			SetColliders(false);
			// A speed of zero or less becomes 10 units per second.
			StartCoroutine(ThrowProcess(trajectory, speed > 0.0f ? speed : 10.0f));
		}

		private IEnumerator ThrowProcess(Vector3[] trajectory, float speed)
		{
			// Moves along one segment after another at speed units per second of CoreManager time,
			// waiting a frame before each step; a 5-unit segment at speed 10 takes about 0.5 s.
			// Zero-length segments are skipped and keep the previous direction. At the end physics
			// resumes with a velocity along the last segment at the throw speed.
			Vector3 direction = Vector3.zero;

			for (int i = 1; i < trajectory.Length; ++i)
			{
				Vector3 from = trajectory[i - 1];
				Vector3 to = trajectory[i];
				float length = Vector3.Distance(from, to);
				float passed = 0.0f;

				direction = length > 0.0f ? (to - from) / length : direction;

				while (passed < length)
				{
					yield return null;

					passed += CoreManager.deltaTime * speed;
					position = Vector3.Lerp(from, to, length > 0.0f ? Mathf.Clamp01(passed / length) : 1.0f);
				}
			}

			m_pIsThrown = false;
			SetColliders(true);

			if (m_pRigidbody != null)
			{
				m_pRigidbody.isKinematic = false;
				m_pRigidbody.useGravity = true;
				m_pRigidbody.velocity = direction * speed;
			}

			ObjectTools.TryAddEntityToFloorManagement(this, null);

			// The fall is heard
			float noise = baseEntityInfo != null ? baseEntityInfo.noiseDistance : 0.0f;
			if (noise > 0.0f)
			{
				if (isInBuilding)
				{
					// Inside a building the noise is scaled by the average factor of the active
					// floors.
					noise *= Tools.CalcAverageBuildingNoise(activedFloors);
				}

				NoiseManager.NoiseEvent(new NoiseData(position, noise));
			}
		}
		#endregion

		#region Entity
		public override void Highlight()
		{
			base.Highlight(Consts.HC_ITEM);
		}
		#endregion

		#region Properties
		public InventoryItem inventoryItem
		{
			get { return m_pInventoryItem; }
		}

		public ItemData itemData
		{
			get { return baseEntityData as ItemData; }
		}

		public ItemInfo itemInfo
		{
			get { return baseEntityInfo as ItemInfo; }
		}

		public int id
		{
			// -1 when there is neither an inventory item nor an info.
			get { return m_pInventoryItem != null ? m_pInventoryItem.id : (baseEntityInfo != null ? baseEntityInfo.id : -1); }
		}

		public bool isEquiped
		{
			// Counts as equipped while attached or while its inventory item is marked equipped.
			get { return m_pIsAttached || (m_pInventoryItem != null && m_pInventoryItem.isEquiped); }
		}

		public bool isAttached
		{
			get { return m_pIsAttached; }
		}

		public bool isThrown
		{
			get { return m_pIsThrown; }
		}

		public override bool canUse
		{
			// Equipped, flying and phantom items cannot be used, highlighted or picked up.
			get { return !isEquiped && !m_pIsThrown && !m_pIsPhantom; }
		}

		public override bool canHighlight
		{
			get { return canUse; }
		}

		public override bool canPickup
		{
			get { return canUse && m_pInventoryItem != null; }
		}

		public override bool isSaveable
		{
			// Equipped items are not saved.
			get { return base.isSaveable && !isEquiped; }
		}
		#endregion
	}
}
