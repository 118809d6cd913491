/*
 * Campfire prop data. A fuel resource drains while the fire is lit, and the fire switches itself
 * off when the fuel reaches 0. Cooking progress for the item in a cookable input slot advances to
 * 1 while lit. A distance- and visibility-based temperature bonus is also computed. Activation may
 * require the activator to give up resources, and equipping the input slot restarts the cooking
 * progress.
 */
namespace alrato {
    using System.Collections.Generic;
    using UnityEngine;

    public class CampfireData : PropsData {
        protected bool m_pActivated;
        protected InventorySlot m_pIn;
        protected float m_pInProgress;
        /// <summary>
        /// Starts at 1, so a new campfire is charged. Recharge and Update clamp it to [0,
        /// campfireInfo.energyResource], and isCharged only tests whether it is above 0.
        /// </summary>
        protected float m_pResource = 1;
        protected InventorySlot m_pOut = new InventorySlot();
        public CampfireData(CampfireInfo info) : base(info) {
            var ivalue = new ValueDictionary();
            ivalue["cookable"] = true;
            // The input slot is built with the "cookable" flag, while the output slot uses a
            // default InventorySlot.
            m_pIn = new InventorySlot(ivalue); // as cookable slot
            m_pInventory = new Inventory(this);
        }
		public override Value Serialize(){
			var dict = base.Serialize().ToDictionary();
            dict["inventory"] = m_pInventory.Serialize();
            var ivalue = new ValueDictionary();
            ivalue["resource"] = m_pResource;
            ivalue["activated"] = m_pActivated;
            // The slots are stored by uid, not by contents.
            ivalue["in_item"] = m_pIn.uid;
            ivalue["in_progress"] = m_pInProgress;
            ivalue["out_item"] = m_pOut.uid;
            dict["campfire"] = ivalue;
			return dict;
		}
		public override bool Deserialize(Value value){
			base.Deserialize(value);
            m_pInventory.Deserialize(value["inventory"]);
            var dict = value["campfire"].ToDictionary();
            m_pResource = (float)dict["resource"];
            m_pActivated = (bool)dict["activated"];
            m_pInProgress = (float)dict["in_progress"];
			return true;
		}
        public override void Update() {
            if (m_pActivated) {
                // The drain per tick comes from Tools.DeltaValue01 with energyConsumptionTime and
                // the logic delta, and the clamp keeps it from going below 0. Once the fuel hits 0
                // the fire turns itself off.
                m_pResource = Mathf.Clamp(m_pResource - Tools.DeltaValue01(campfireInfo.energyConsumptionTime, CoreManager.logicDeltaTime),0, campfireInfo.energyResource);
                if(!isCharged){m_pActivated = false;}
            }
            // This is checked after the drain, so a fire that ran out this tick stops cooking at
            // once. Progress is clamped to [0, 1], and isCooked holds from 1 on.
            if (m_pActivated && !isCooked && m_pIn.isEquiped){
                m_pInProgress = Mathf.Clamp01(m_pInProgress + Tools.DeltaValue01(m_pIn.itemData.cookingTime, CoreManager.logicDeltaTime));
            }
        }
        public void ResetProgress(){
            m_pInProgress = 0;
        }
        public void Recharge(float energy) {
            m_pResource = Mathf.Clamp(m_pResource + energy, 0, campfireInfo.energyResource);
        }
        public override void OnEquipInventorySlot(InventorySlot slot, InventoryItem item) {
            // The reset runs before the base handling, so an item placed in the input slot starts
            // from zero progress.
            if (slot == m_pIn){ResetProgress();}
            base.OnEquipInventorySlot(slot,item);
        }
        /// <summary>
        /// Blocked line of sight gives 0. Otherwise the bonus is full inside range.x and falls
        /// linearly to 0 at range.y. For example, with bonus 10 and range (2, 6): distance 1 gives
        /// 10, distance 4 gives 10 - 2*10/4 = 5, and distance 8 gives max(0, -5) = 0.
        /// </summary>
        public float CalcTemperatureBonus(Entity target) {
            if (!ObjectTools.SimpleVisibleCheck(entity, target, Consts.LM_TEMPERATURE_OBSTACLE))
                return 0;

            var d = Vector3.Distance(target.center, entity.center);
            if (d < temperatureBonusRange.x)
                return temperatureBonus;

            d -= temperatureBonusRange.x;
            return Mathf.Max(0, temperatureBonus - d * temperatureBonus / (temperatureBonusRange.y - temperatureBonusRange.x));
        }
        /// <summary>
        /// Without fuel, every call returns false and leaves the state unchanged, including turning
        /// off. Turning on with an activator needs a non-null inventory, plus a successful Remove
        /// when the info demands resources. Turning off, or turning on with a null activator, sets
        /// the state directly and returns true.
        /// </summary>
        public bool Activate(bool v, EntityData activator) {
            if (!isCharged)
                return false;

            if (v && activator != null) {
                if (activator.inventory == null)
                    return false;

                // check resources
                if (!campfireInfo.needResourcesToActivate || (campfireInfo.needResourcesToActivate && activator.inventory.Remove(new List<ItemResource>(campfireInfo.GetActivateResources())))) {
                    m_pActivated = true;
                    return true;
                }

                return false;
            }

            m_pActivated = v;
            return true;
        }

        // ======================================================================
        public CampfireInfo campfireInfo { get { return entityInfo as CampfireInfo; } }
        public Campfire campfire { get { return entity as Campfire; } }
        public bool isActivated { get { return m_pActivated; } }
        public bool destroyOnOutOfResource { get { return campfireInfo.destroyOnOutOfResource; } }
        public float energyResourceNormalized { get { return m_pResource; } }
        public bool isCharged { get { return m_pResource > 0; } }
        public float temperatureBonus { get { return campfireInfo.temperatureBonus; } }
        public Vector2 temperatureBonusRange { get { return campfireInfo.temperatureBonusRange; } }
        public float cookingProgress { get { return m_pInProgress; } }
        public bool isCooked { get { return m_pInProgress >= 1f; } }
        public InventorySlot inSlot { get { return m_pIn; } }
        public InventorySlot outSlot { get { return m_pOut; } }
    }
}
