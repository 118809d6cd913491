/*
 * Abstract base for character data. It holds health, a dead flag and an inventory, and stores them
 * in "inventory" and "chr" sections on top of the base serialization. Update turns depleted health
 * into a single Die call. The many virtual stat properties read from ChrInfo by default so
 * subclasses can override them.
 */
namespace alrato {
    using UnityEngine;

    public abstract class ChrData : EntityData {
        /// <summary>
        /// Set to true only by Die or by Deserialize; it keeps Die from running again on later
        /// ticks.
        /// </summary>
        protected bool m_pDead;
        /// <summary>
        /// Starts at info.maxHealth and is changed through the clamping health setter, except in
        /// Die and Deserialize, which write it directly.
        /// </summary>
        protected float m_pHealth;

        public ChrData(ChrInfo info) : base(info) {
            m_pHealth = info.maxHealth;
            m_pInventory = new Inventory(this);
        }
		public override Value Serialize(){
			// The key names written here ("inventory", "chr", "dead", "health") must match the
			// ones Deserialize reads.
			var dict = base.Serialize().ToDictionary();
            dict["inventory"] = m_pInventory.Serialize();

            var ivalue = new ValueDictionary();
            ivalue["dead"] = m_pDead;
            ivalue["health"] = m_pHealth;

            dict["chr"] = ivalue;
			return dict;
		}
		/// <summary>
		/// Expects the layout written by Serialize and returns true whatever the base call
		/// returned.
		/// </summary>
		public override bool Deserialize(Value  value){
			base.Deserialize(value);
            m_pInventory.Deserialize(value["inventory"]);
            var dict = value["chr"].ToDictionary();

            m_pDead = (bool)dict["dead"];
            m_pHealth = (float)dict["health"];
			return true;
		}

        /// <summary>
        /// The subtraction goes through the health setter, so the result is clamped to [0,
        /// maxHealth]. For example, health 10 and damage 25 gives 0, and negative damage heals only
        /// up to the maximum. Death is not triggered here; the next Update sees isDying.
        /// </summary>
        public virtual void ReceiveDamage(float damage) {
            health -= damage;
        }

        public virtual BulletData CreateBulletData(WeaponItemData weapon) {
            return null;
        }

        /// <summary>
        /// Sets the flag and zero health before chr.OnDie, so the entity sees a dead state. It
        /// returns isDead, which is true at that point.
        /// </summary>
        public virtual bool Die() {
            m_pDead = true;
            m_pHealth = 0f;
            chr.OnDie();
            return isDead;
        }

        public override bool UseItem(InventoryItem item) {
            return false;
        }

        /// <summary>
        /// isDying is false once m_pDead is set, so Die runs only on the first tick after health
        /// reaches 0.
        /// </summary>
        public override void Update() {
            if (isDying)
                Die();
        }
        public ChrInfo chrInfo { get { return entityInfo as ChrInfo; } }
        public virtual float maxHealth { get { return chrInfo.maxHealth; } }
        public virtual float defence { get { return chrInfo.defence; } }
        public virtual float unarmedDamage { get { return chrInfo.unarmedDamage; } }
        public virtual float damage { get { return unarmedDamage; } }
        public virtual float defenceFactor { get { return 1; } }
        public virtual float damageFactor { get { return 1; } }

        public virtual float health {
            get { return m_pHealth; }
            // The clamp uses the current maxHealth, which subclasses may override.
            protected set { m_pHealth = Mathf.Clamp(value, 0f, maxHealth); }
        }
        public virtual int money { get { return inventory.money; } }
        public virtual float visionDistance { get { return chrInfo.visionDistance; } }
        public virtual float visionAngle { get { return chrInfo.visionAngle; } }
        public virtual float visionNearRadius { get { return chrInfo.visionNearRadius; } }
        public virtual float phaseVisionDistanceLimit { get { return chrInfo.phaseVisionDistanceLimit; } }
        public virtual float phaseVisionAngleLimit { get { return chrInfo.phaseVisionAngleLimit; } }
        public virtual float phaseVisionNearRadiusLimit { get { return chrInfo.phaseVisionNearRadiusLimit; } }
        public virtual Vector3 moveNoise { get { return chrInfo.moveNoise; } }
        public virtual Vector3 phaseMoveNoiseLimit { get { return chrInfo.phaseMoveNoiseLimit; } }
        public virtual float throwRange { get { return chrInfo.throwRange; } }
        public virtual float rangedAttackRange { get { return chrInfo.rangedAttackRange; } }
        public virtual float rangedAttackRangeMin { get { return chrInfo.rangedAttackRangeMin; } }
        public virtual float meleeAttackAngle { get { return chrInfo.meleeAttackAngle; } }
        public virtual float meleeAttackRange { get { return chrInfo.meleeAttackRange; } }
        public virtual float meleeHitRange { get { return chrInfo.meleeHitRange; } }
        public virtual float meleePushBodyForce { get { return chrInfo.meleePushBodyForce; } }
        public virtual ArmedType armedType { get { return ArmedType.Unarmed; } }
        public virtual float attackNoiseDistance { get { return chrInfo.meleeAttackNoiseDistance; } }
        /// <summary>
        /// True only in the gap between health dropping to 0 or below and Die running. For example,
        /// health 0 with dead false gives true, and after Die it gives false.
        /// </summary>
        public bool isDying { get { return m_pHealth <= 0f && !m_pDead; } }

        public bool isDead { get { return m_pDead; } }
        public Chr chr { get { return entity as Chr; } }
    }
}
