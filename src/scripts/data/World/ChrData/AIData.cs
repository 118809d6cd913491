/*
 * Character data for AI-controlled entities. It builds bullet data from a held weapon or falls
 * back to the weapon in the AI's info. On death it may add randomly selected items to the
 * inventory.
 */
namespace alrato {
    using UnityEngine;
    using System.Collections.Generic;

    public class AIData : ChrData {

        public AIData(AIInfo info) : base(info) {
        }
		public override Value Serialize(){
			return base.Serialize();
		}
		public override bool Deserialize(Value  value){
			return base.Deserialize(value);
		}

        /// <summary>
        /// The weapon info comes from the weapon when one is given and has weaponInfo, otherwise
        /// from aiInfo.weaponItemInfo. Push force is chosen only by whether weapon is null, so a
        /// non-null weapon with no weaponInfo still supplies its own pushBodyForce.
        /// </summary>
        public override BulletData CreateBulletData(WeaponItemData weapon) {
            WeaponItemInfo info = null;
            if (weapon != null) {
                info = weapon.weaponInfo;
            }

            if (info == null)
                info = weaponItemInfo;

            var data = ObjectTools.CreateBaseEntityData(info.bulletInfo) as BulletData;
            data.damage = info.damage;
            data.accuracy = info.accuracy;
            data.range = info.range;
            data.speed = info.bulletSpeed;
            data.pushBodyForce = (weapon == null) ? meleePushBodyForce : weapon.pushBodyForce;
            data.pushBodyRadius = chrInfo.meleePivotHitRadius;
            return data;
        }

        public override bool Die() {
            // base.Die runs first, so the character is already marked dead and chr.OnDie has fired
            // before any loot is added; the base result is what is returned.
            var r = base.Die();
            List<ItemData> items = null;
            // Because of short-circuiting, GetRandomItems is called only when a selector exists,
            // and items are added only when it reports success.
            if (entityInfo.baseRandomSelector != null && ItemTools.GetRandomItems(entityInfo.baseRandomSelector, out items)){
                inventory.AddImmediately(items);
            }
            return r;
        }
        public AIInfo aiInfo { get { return entityInfo as AIInfo; } }
        public WeaponItemInfo weaponItemInfo { get { return aiInfo.weaponItemInfo; } }
        public AI ai { get { return entity as AI; } }
    }
}
