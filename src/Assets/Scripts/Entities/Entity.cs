/*
 * Gives each world entity with a body its physical and display state, on top of BaseEntity. Awake
 * collects the body collider, the rigidbody and all child renderers. The collider choices feed
 * SetCollisions, SetColliders, bounds and center. The renderer list is what UpdateVisible and the
 * phantom material swap work on. A renderer is shown only when three flags agree: the base visible
 * flag, the visibility state and the floor flag. Floor areas report through ActivateFloor, which
 * keeps a set of active floors and makes the highest level the current floor. Inventory work goes
 * through entityData, and equip, remove and update events are re-emitted as signals.
 */
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A world entity with a body: colliders and rigidbody, bounds, building floors, visibility and phantom state,
	/// activation, hits, and the inventory and equipment slots of its EntityData.
	/// </summary>
	public abstract class Entity : BaseEntity
	{
		#region Nested constants
		// Entity types as the panels name them (= Kind)
		public static class Type
		{
			/// <summary>
			/// Each name holds the same number as its Kind constant, so panel code and Kind checks
			/// compare equal.
			/// </summary>
			public const int Chr		= Kind.CHR;
			public const int Enemy		= Kind.ENEMY;
			public const int Vehicle	= Kind.VEHICLE;
			public const int Item		= Kind.ITEM;
			public const int Unit		= Kind.INTERACTIVE;
			public const int Base		= Kind.BASE_ENTITY;
		}

		// Entity sub-types as the panels name them (= Kind)
		public static class SubType
		{
			public const int Container		= Kind.CONTAINER;
			public const int Campfire		= Kind.CAMPFIRE;
			public const int RestingPlace	= Kind.RESTING_PLACE;
			public const int HiddenPlace	= Kind.HIDDEN_PLACE;
			public const int Radio			= Kind.RADIO;
			public const int Door			= Kind.DOOR;
		}
		#endregion

		#region Signals
		/// <summary>
		/// Signal ids passed to EmitSignal; each trailing comment lists the payload arguments in
		/// order, and the two list signals send an array of items.
		/// </summary>
		public const int ON_REMOVE_INVENTORY_ITEMS	= 1;	// <InventoryItem>...
		public const int ON_UPDATE_INVENTORY_ITEMS	= 2;	// <InventoryItem>...
		public const int ON_EQUIP_INVENTORY_SLOT	= 3;	// <InventorySlot> <InventoryItem>
		#endregion

		#region Constants
		/// <summary>
		/// Drop geometry in world units: the spot is 0.6 in front of the center, and a ray starting
		/// 1.0 above it and reaching 3.0 down finds ground down to 2.0 below the spot.
		/// </summary>
		private const float C_DROP_DISTANCE = 0.6f;
		private const float C_DROP_RAY_HEIGHT = 1.0f;
		private const float C_DROP_RAY_LENGTH = 3.0f;
		#endregion

		#region Fields
		/// <summary>
		/// m_boundsCollider is a box used only for bounds and center; Awake never picks it as the
		/// body collider, SetCollisions never touches it and SetColliders never turns it off.
		/// </summary>
		public BoxCollider m_boundsCollider = null;
		public Trigger m_aimTrigger = null;
		public MaterialType m_materialType = MaterialType.Default;
		public Material m_phantomMaterial = null;

		/// <summary>
		/// Filled in Awake; m_pCollider is the body collider returned by collider and used as the
		/// fallback for boundsCollider.
		/// </summary>
		protected Collider m_pCollider = null;
		protected BoxCollider m_pBoundsCollider = null;
		protected CharacterController m_pCharacterController = null;
		protected Rigidbody m_pRigidbody = null;
		protected List<Renderer> m_pRenderers = new List<Renderer>();

		/// <summary>
		/// Floors of every area the entity currently stands in; it can hold several while crossing
		/// between floors, and ActivateFloor drops destroyed entries.
		/// </summary>
		protected List<BuildingFloor> m_pActivedFloors = new List<BuildingFloor>();
		protected VisibilityType m_pVisibility = VisibilityType.Visible;
		protected bool m_pVisibilityByFloor = true;

		protected bool m_pIsPhantom = false;
		protected Material m_pPhantomMaterial = null;
		/// <summary>
		/// The original shared material arrays per renderer, kept during phantom mode so
		/// SetPhantom(false) can put them back; m_pPhantomWasKinematic restores the rigidbody the
		/// same way.
		/// </summary>
		private Dictionary<Renderer, Material[]> m_pPhantomSavedMaterials = new Dictionary<Renderer, Material[]>();
		private bool m_pPhantomWasKinematic = false;
		#endregion

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			// A CharacterController counts as the body collider. Otherwise the first non-trigger
			// collider on this object that is not the bounds box is used, and failing that any
			// collider, which may be a trigger or the bounds box itself.
			m_pCharacterController = GetComponent<CharacterController>();
			m_pRigidbody = GetComponent<Rigidbody>();

			if (m_pCharacterController != null)
			{
				m_pCollider = m_pCharacterController;
			}
			else
			{
				foreach (Collider c in GetComponents<Collider>())
				{
					if (c != m_boundsCollider && !c.isTrigger)
					{
						m_pCollider = c;
						break;
					}
				}

				if (m_pCollider == null)
				{
					m_pCollider = GetComponent<Collider>();
				}
			}

			m_pBoundsCollider = m_boundsCollider;

			m_pRenderers.Clear();
			// Inactive children are included, so renderers under disabled objects also follow the
			// visibility flags.
			m_pRenderers.AddRange(GetComponentsInChildren<Renderer>(true));

			if (m_aimTrigger == null)
			{
				// When not set in the inspector, the aim trigger is searched for among the
				// children, inactive ones included.
				m_aimTrigger = GetComponentInChildren<AimTrigger>(true);
			}

			// Entities are outlined when aimed at (the player and the AI reinit it unconditionally)
			if (m_highlightObject == null)
			{
				m_highlightObject = gameObject.AddComponent<Highlightable>();
			}
		}
		#endregion

		#region Activation
		// Toggles the entity (door open/close, fire on/off); false when refused
		public bool Toggle()
		{
			// Activates with no activator; the result is whatever Activate returns.
			return Activate(new ActivationData(ActivationType.Toggle, null));
		}

		public bool Toggle(CoreObject activator)
		{
			return Activate(new ActivationData(ActivationType.Toggle, activator));
		}
		#endregion

		#region Hits
		// Default reaction: a loose rigidbody is pushed away from the hit
		public virtual void OnHit(HitData hit)
		{
			// Only a dynamic rigidbody reacts, and only to a positive push force. Without a hit
			// direction the push points from the hit point to the center: a hit at (0,0,0) on an
			// entity centered at (0,1,0) pushes straight up. The impulse acts at the hit point, so
			// hits off the center also spin the body.
			if (m_pRigidbody == null || m_pRigidbody.isKinematic || hit.pushBodyForce <= 0.0f)
			{
				return;
			}

			Vector3 direction = hit.direction;
			if (direction == Vector3.zero)
			{
				direction = (center - hit.point).normalized;
			}

			m_pRigidbody.AddForceAtPosition(direction * hit.pushBodyForce, hit.point, ForceMode.Impulse);
		}
		#endregion

		#region Physics
		// Collisions with the world: the physical (non-trigger) colliders
		public void SetCollisions(bool v)
		{
			// Goes through all child colliders, inactive ones included, but leaves triggers and
			// the bounds box alone, so aiming and bounds keep working while the body passes
			// through the world.
			foreach (Collider c in GetComponentsInChildren<Collider>(true))
			{
				if (!c.isTrigger && c != m_pBoundsCollider)
				{
					c.enabled = v;
				}
			}
		}

		// All colliders, triggers (aim) included
		public void SetColliders(bool v)
		{
			// Enabling turns on every child collider, the bounds box included; disabling skips the
			// bounds box, so bounds and center keep giving its box.
			foreach (Collider c in GetComponentsInChildren<Collider>(true))
			{
				if (c == m_pBoundsCollider && !v)
				{
					continue;
				}

				c.enabled = v;
			}
		}
		#endregion

		#region Visibility
		public override void UpdateVisible()
		{
			// Destroyed renderers are skipped; the visibility state counts as visible for both
			// Visible and Appears.
			bool v = m_pVisible && visibility && m_pVisibilityByFloor;

			for (int i = 0; i < m_pRenderers.Count; ++i)
			{
				if (m_pRenderers[i] != null)
				{
					m_pRenderers[i].enabled = v;
				}
			}
		}

		protected virtual void SetVisibilityImmediately(bool v)
		{
			// Jumps straight to Visible or Invisible without passing through Appears, then applies
			// the result to the renderers.
			m_pVisibility = v ? VisibilityType.Visible : VisibilityType.Invisible;
			UpdateVisible();
		}

		/// <summary>
		/// Empty hook for subclasses.
		/// </summary>
		protected virtual void UpdateVisibility()
		{
		}

		// A building floor shows or hides what stands on it
		public virtual void SetVisibilityByFloor(bool v)
		{
			// Returns early when nothing changes, so repeated floor reports do not walk the
			// renderers again.
			if (m_pVisibilityByFloor == v)
			{
				return;
			}

			m_pVisibilityByFloor = v;
			UpdateVisible();
		}

		protected virtual void SetEnable(bool v)
		{
			// The enable setter routes here so subclasses can extend it.
			base.enable = v;
		}
		#endregion

		#region Phantom
		// A phantom is a preview of a placement: it does not collide and is drawn with the phantom material
		public virtual bool SetPhantom(bool v)
		{
			// Returns the resulting phantom state; asking for the current state changes nothing.
			// Entering makes the rigidbody kinematic and remembers its old flag, turns off all
			// colliders but the bounds box, and fills every material slot of each renderer with
			// the one shared phantom material. Leaving undoes these steps in reverse order.
			if (m_pIsPhantom == v)
			{
				return m_pIsPhantom;
			}

			m_pIsPhantom = v;

			if (v)
			{
				if (m_pRigidbody != null)
				{
					m_pPhantomWasKinematic = m_pRigidbody.isKinematic;
					m_pRigidbody.isKinematic = true;
				}

				SetColliders(false);

				Material material = phantomMaterial;
				m_pPhantomSavedMaterials.Clear();
				for (int i = 0; i < m_pRenderers.Count; ++i)
				{
					Renderer r = m_pRenderers[i];
					if (r == null)
					{
						continue;
					}

					m_pPhantomSavedMaterials[r] = r.sharedMaterials;

					// A renderer with no materials still gets one phantom slot.
					Material[] materials = new Material[Mathf.Max(1, r.sharedMaterials.Length)];
					for (int j = 0; j < materials.Length; ++j)
					{
						materials[j] = material;
					}
					r.sharedMaterials = materials;
				}
			}
			else
			{
				// Renderers destroyed during phantom mode are skipped.
				foreach (KeyValuePair<Renderer, Material[]> pair in m_pPhantomSavedMaterials)
				{
					if (pair.Key != null)
					{
						pair.Key.sharedMaterials = pair.Value;
					}
				}
				m_pPhantomSavedMaterials.Clear();

				SetColliders(true);

				if (m_pRigidbody != null)
				{
					m_pRigidbody.isKinematic = m_pPhantomWasKinematic;
				}
			}

			UpdateVisible();

			return m_pIsPhantom;
		}
		#endregion

		#region Floors
		public override void SetFloor(BuildingFloor f)
		{
			// Also registers the floor as active, so FloorsIntersects and isInBuilding see it.
			// Null clears the current floor but leaves the active list alone.
			m_pFloor = f;

			if (f != null && !m_pActivedFloors.Contains(f))
			{
				m_pActivedFloors.Add(f);
			}

			UpdateVisible();
		}

		// A floor area the entity stands in was entered (v) or left; the entity's floor is the highest active one
		public virtual BuildingFloor ActivateFloor(BuildingFloorArea area, bool v)
		{
			// A null area changes nothing and just returns the current floor.
			if (area == null)
			{
				return m_pFloor;
			}

			BuildingFloor f = area.floor;
			if (f != null)
			{
				if (v)
				{
					if (!m_pActivedFloors.Contains(f))
					{
						m_pActivedFloors.Add(f);
					}
				}
				else
				{
					m_pActivedFloors.Remove(f);
				}
			}

			BuildingFloor best = null;
			// Walks backwards so that RemoveAt on destroyed floors skips no entry. Only a strictly
			// higher level replaces the best, so among equal levels the most recently added floor
			// wins. Example: with levels 0 and 1 active the floor is 1; leaving the level-1 area
			// gives 0; leaving every area gives null.
			for (int i = m_pActivedFloors.Count - 1; i >= 0; --i)
			{
				if (m_pActivedFloors[i] == null)
				{
					m_pActivedFloors.RemoveAt(i);
					continue;
				}

				if (best == null || m_pActivedFloors[i].level > best.level)
				{
					best = m_pActivedFloors[i];
				}
			}

			// SetFloor runs only on a change, so the renderers are refreshed only then.
			if (best != m_pFloor)
			{
				SetFloor(best);
			}

			return m_pFloor;
		}

		// Both entities stand on a common floor
		public bool FloorsIntersects(Entity other)
		{
			if (other == null)
			{
				return false;
			}

			// True for the same current floor or any shared active floor; two entities outside
			// buildings, with null floors and empty lists, do not intersect.
			if (m_pFloor != null && m_pFloor == other.m_pFloor)
			{
				return true;
			}

			for (int i = 0; i < m_pActivedFloors.Count; ++i)
			{
				if (other.m_pActivedFloors.Contains(m_pActivedFloors[i]))
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Inventory and equipment
		public bool EquipSlot(InventorySlot slot, InventoryItem item)
		{
			// Passing true lets the entity data hear of the change; ON_EQUIP_INVENTORY_SLOT is
			// emitted only when equipping succeeded.
			if (!EquipSlot(slot, item, true))
			{
				return false;
			}

			EmitSignal(ON_EQUIP_INVENTORY_SLOT, slot, item);
			return true;
		}

		public virtual bool EquipSlot(InventorySlot slot, InventoryItem item, bool signal)
		{
			return EquipItem(slot, item, signal);
		}

		// Puts the item (from any inventory: it is moved into this one) into the slot, or empties the slot
		protected virtual bool EquipItem(InventorySlot slot, InventoryItem inventoryItem, bool signal)
		{
			// A null item just empties the slot, and a slot that refuses the item through CanEquip
			// leaves everything unchanged. Otherwise the order is: the slot's current world object
			// is despawned, the item's old slot, if it is another slot, lets go of it and that
			// object is despawned, an item from another inventory is moved into this one, and only
			// then is it put into the slot.
			if (slot == null)
			{
				return false;
			}

			if (inventoryItem != null && !slot.CanEquip(inventoryItem))
			{
				return false;
			}

			Item item = slot.Unequip();
			if (item != null)
			{
				Item.Despawn(item);
			}

			if (inventoryItem != null)
			{
				if (inventoryItem.slot != null && inventoryItem.slot != slot)
				{
					item = inventoryItem.slot.Unequip();
					if (item != null)
					{
						Item.Despawn(item);
					}
				}

				if (inventory != null && inventoryItem.inventory != inventory)
				{
					inventory.AddImmediately(inventoryItem);
				}

				if (!slot.Equip(inventoryItem, null))
				{
					return false;
				}
			}

			if (signal && entityData != null)
			{
				entityData.OnEquipInventorySlot(slot, inventoryItem);
			}

			return true;
		}

		// Drops the item (from this entity's inventory or a part split off it) to the ground in front of the entity
		public virtual bool DropItem(InventoryItem item)
		{
			// The item leaves its inventory first, and a refused removal cancels the drop. Without
			// ground on the drop layers under the spot, the item is placed at the entity's own
			// feet height. The world item gets a random yaw and the entity's current floor.
			if (item == null || item.data == null)
			{
				return false;
			}

			if (item.inventory != null && !item.inventory.Remove(item))
			{
				return false;
			}

			Vector3 pos = center + m_pTransform.forward * C_DROP_DISTANCE;
			RaycastHit hit;
			if (Physics.Raycast(pos + Vector3.up * C_DROP_RAY_HEIGHT, Vector3.down, out hit, C_DROP_RAY_LENGTH, Consts.LM_DROP_ITEM))
			{
				pos = hit.point;
			}
			else
			{
				pos.y = position.y;
			}

			Quaternion rot = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f);

			return Item.Spawn(item.data, pos, rot, m_pFloor) != null;
		}

		public virtual bool UseItem(InventoryItem item)
		{
			if (item == null || entityData == null)
			{
				return false;
			}

			// The entity data decides how the item is used and what that returns.
			return entityData.UseItem(item);
		}

		// Takes a world item, or an entity that turns into an item (a placed campfire, a radio), into the inventory
		public virtual bool PickupEntity(Entity entity)
		{
			// An Item goes in as its own InventoryItem. Any other entity is turned into item data
			// by CreateOnUseData, and only an ItemData result is accepted. In both cases the world
			// object is despawned only after the inventory accepted the item, so a full inventory
			// leaves the world unchanged.
			if (entity == null || !entity.canPickup || inventory == null)
			{
				return false;
			}

			Item item = entity as Item;
			if (item != null)
			{
				if (inventory.Add(item.inventoryItem) == null)
				{
					return false;
				}

				Item.Despawn(item);
				return true;
			}

			ItemData itemData = entity.entityData == null ? null : entity.entityData.CreateOnUseData() as ItemData;
			if (itemData == null || inventory.Add(itemData) == null)
			{
				return false;
			}

			ObjectTools.DespawnBaseEntity(entity);
			return true;
		}

		// The inventory's items were removed (the equipment slots of the subclasses let go of them first)
		public virtual void OnRemoveInventoryItems(List<InventoryItem> items)
		{
			// The list is copied into an array for the signal payload.
			EmitSignal(ON_REMOVE_INVENTORY_ITEMS, items.ToArray());
		}

		// Items were added to the inventory or changed in it
		public virtual void OnUpdateInventoryItems(List<InventoryItem> items)
		{
			EmitSignal(ON_UPDATE_INVENTORY_ITEMS, items.ToArray());
		}

		// Fills the inventory from a random items selector (-1: the entity's own)
		public bool RandomInventory(int selectorId, bool clear)
		{
			// A negative id passes null, which the next overload replaces with the entity's own
			// base selector.
			return RandomInventory(selectorId < 0 ? null : InfoManager.GetItemRandomSchemeSelector(selectorId), clear);
		}

		public virtual bool RandomInventory(ItemRandomSchemeSelector selector, bool clear)
		{
			if (inventory == null)
			{
				return false;
			}

			// Clearing happens before the random roll, so clear set to true with no selector or a
			// failed roll leaves the inventory empty and returns false.
			if (selector == null && entityInfo != null)
			{
				selector = entityInfo.baseRandomSelector;
			}

			if (clear)
			{
				inventory.Clear();
			}

			List<ItemData> items;
			if (selector == null || !ItemTools.GetRandomItems(selector, out items))
			{
				return false;
			}

			inventory.AddImmediately(items);
			return true;
		}
		#endregion

		#region Properties
		public EntityData entityData
		{
			// Null when the data is missing or of another type, so the properties that use it fall
			// back to null, 0 or false.
			get { return m_pBaseEntityData as EntityData; }
		}

		public EntityInfo entityInfo
		{
			get { return baseEntityInfo as EntityInfo; }
		}

		public Inventory inventory
		{
			get { return entityData != null ? entityData.inventory : null; }
		}

		// What the entity carries now (grams)
		public virtual int carriedWeight
		{
			get { return entityData != null ? entityData.weight : 0; }
		}

		public virtual bool isLootable
		{
			// A character is lootable only when dead; any other entity is lootable as soon as it
			// has an inventory.
			get { return inventory != null && (isDead || !(this is Chr)); }
		}

		public virtual bool canHit
		{
			get { return false; }
		}

		public virtual bool canPickup
		{
			// Phantoms can never be picked up.
			get { return !m_pIsPhantom && m_pBaseEntityData != null && m_pBaseEntityData.canPickup; }
		}

		public virtual bool canHide
		{
			get { return entityData != null && entityData.canHide; }
		}

		public virtual MaterialType materialType
		{
			get { return m_materialType; }
		}

		/// <summary>
		/// Hides Component's collider and rigidbody shortcuts and returns what Awake found.
		/// </summary>
		public new Collider collider
		{
			get { return m_pCollider; }
		}

		public new Rigidbody rigidbody
		{
			get { return m_pRigidbody; }
		}

		public Collider boundsCollider
		{
			// Falls back to the body collider when no bounds box is set.
			get { return m_pBoundsCollider != null ? (Collider)m_pBoundsCollider : m_pCollider; }
		}

		public override Bounds bounds
		{
			// The collider box is used only when the collider is enabled and its size is not zero.
			// Otherwise the result is a zero-size box at the base center, so callers that add
			// extents get 0.
			get
			{
				Collider c = boundsCollider;
				if (c != null)
				{
					Bounds b = c.bounds;
					if (c.enabled && b.size != Vector3.zero)
					{
						return b;
					}
				}

				return new Bounds(base.center, Vector3.zero);
			}
		}

		public override Vector3 center
		{
			get
			{
				// A disabled collider, such as a phantom's body collider, is ignored and the base
				// center is used.
				Collider c = boundsCollider;
				if (c != null && c.enabled)
				{
					return c.bounds.center;
				}

				return base.center;
			}
		}

		public new bool enable
		{
			get { return base.enable; }
			set { SetEnable(value); }
		}

		// Not hidden by the fog of war / its visibility state
		public bool visibility
		{
			// Appears counts as visible, so an entity fading in is already drawn.
			get { return m_pVisibility == VisibilityType.Visible || m_pVisibility == VisibilityType.Appears; }
		}

		public bool visibilityByFloor
		{
			get { return m_pVisibilityByFloor; }
		}

		public bool isPhantom
		{
			get { return m_pIsPhantom; }
		}

		public Material phantomMaterial
		{
			get
			{
				// Made once and cached: a copy of the inspector material, or a new material on the
				// built-in Transparent/Diffuse shader, tinted green. Tinting the copy leaves the
				// asset unchanged, and every renderer shares this one instance.
				if (m_pPhantomMaterial == null)
				{
					m_pPhantomMaterial = m_phantomMaterial != null ? new Material(m_phantomMaterial) : new Material(Shader.Find("Transparent/Diffuse"));
					m_pPhantomMaterial.color = Consts.PC_GREEN;
				}

				return m_pPhantomMaterial;
			}
		}

		public List<BuildingFloor> activedFloors
		{
			get { return m_pActivedFloors; }
		}

		public bool isInBuilding
		{
			// True while the entity has a current floor or stands in any floor area.
			get { return m_pFloor != null || m_pActivedFloors.Count > 0; }
		}

		public Building building
		{
			// Found by walking up from the current floor's object; null outside buildings.
			get { return m_pFloor != null ? m_pFloor.GetComponentInParent<Building>() : null; }
		}
		#endregion
	}
}
