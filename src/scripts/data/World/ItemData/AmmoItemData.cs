/*
 * Ammunition data: reaches the bullet info through its ammo info, null when either is missing.
 */
namespace alrato {
	using UnityEngine;

	public class AmmoItemData : ItemData {
		public AmmoItemData(AmmoItemInfo info) : base(info) {
		}

		public AmmoItemInfo ammoInfo { get { return entityInfo as AmmoItemInfo; } }
		public BulletInfo bulletInfo { get { return ammoInfo == null ? null : ammoInfo.bulletInfo; } }
	}
}
