namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A weapon: its stats from the info and the rounds in its magazine.
	/// </summary>
	public class WeaponItemData : ItemData {
		protected int m_pAmmoCounter = 0;
		protected int m_pAvailableAmmo = 0;

		public WeaponItemData(WeaponItemInfo info) : base(info) {
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["ammo_counter"] = m_pAmmoCounter;
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			m_pAmmoCounter = value.ToDictionary().GetValue<int>("ammo_counter", m_pAmmoCounter);
			return true;
		}

		// Rounds of the weapon's ammunition in the inventory the weapon is in
		public int AvailableAmmo() {
			AmmoItemInfo ammo = ammoInfo;
			Inventory inv = m_pInventoryItem == null ? null : m_pInventoryItem.inventory;
			if (ammo == null || inv == null)
				return 0;

			List<InventoryItem> items;
			return inv.FindAll(ammo, out items);
		}

		// Keeps the magazine within its capacity and counts the rounds at hand
		public void UpdateCounter() {
			m_pAmmoCounter = Mathf.Clamp(m_pAmmoCounter, 0, Mathf.Max(0, ammoCapacity));
			m_pAvailableAmmo = AvailableAmmo();
		}

		public WeaponItemInfo weaponInfo { get { return entityInfo as WeaponItemInfo; } }
		public AmmoItemInfo ammoInfo { get { return weaponInfo == null ? null : weaponInfo.ammoInfo; } }

		public int ammoCounter {
			get { return m_pAmmoCounter; }
			set { m_pAmmoCounter = Mathf.Clamp(value, 0, Mathf.Max(0, ammoCapacity)); }
		}

		// Rounds at hand when last counted
		public int availableAmmo { get { return m_pAvailableAmmo; } }

		// 1 melee, 2 pistol, 3 short rifle, 5 shotgun, 6 throwable
		public int weaponType { get { return weaponInfo == null ? 1 : weaponInfo.weaponType; } }
		// 0 firearm, 1 explosives, 2 tech, 3 melee, 4 bio
		public int weaponClass { get { return weaponInfo == null ? 3 : weaponInfo.weaponClass; } }
		public bool isMelee { get { return weaponType == 1; } }
		public override bool isThrowable { get { return weaponType == 6 || base.isThrowable; } }

		public float damage { get { return weaponInfo == null ? 0.0f : weaponInfo.damage; } }
		public float accuracy { get { return weaponInfo == null ? 1.0f : weaponInfo.accuracy; } }
		public float range { get { return weaponInfo == null ? 0.0f : weaponInfo.range; } }
		public float attackRate { get { return weaponInfo == null ? 1.0f : weaponInfo.attackRate; } }
		public float reloadTime { get { return weaponInfo == null ? 0.0f : weaponInfo.reloadTime; } }
		public float bulletSpeed { get { return weaponInfo == null ? 0.0f : weaponInfo.bulletSpeed; } }
		public float pushBodyForce { get { return weaponInfo == null ? 0.0f : weaponInfo.pushBodyForce; } }
		public bool multiBullets { get { return weaponInfo != null && weaponInfo.multiBullets; } }
		public int multiBulletsCount { get { return weaponInfo == null ? 1 : weaponInfo.multiBulletsCount; } }
		public int ammoCapacity { get { return weaponInfo == null ? 0 : weaponInfo.ammoCapacity; } }

		// Fires while the trigger is held
		public bool autoAttackEnabled { get { return weaponInfo != null && weaponInfo.GetValue<bool>("auto_attack", false); } }
	}
}
