/*
 * A placeable fire prop whose light, sound and particle output follow the fire particle system's
 * playback position and fill level each frame, while its gameplay state (charge, on/off, cooking
 * progress, input and output slots) lives in the CampfireData held as the entity's data. Spawn
 * links the prop to the audio and video managers so OnApplySettings receives settings changes, and
 * Despawn removes those links before the base teardown. On frames allowed by
 * CoreManager.FrameIsUpdatable(2), Update starts or stops the fire to match activation and turns a
 * finished cook into an output item through CookImmediately. On those frames it also replaces a
 * burnt-out fire marked for destruction with its despawn object, after dropping both slot items.
 * Recharge and Activate are the entry points that change the data's charge and on state.
 */
using UnityEngine;
using System.Collections.Generic;


namespace alrato
{
    [AddComponentMenu("LansaRix Studio/Props/Campfire")]     
    public class Campfire : Props, ITemperatureBonus
    {
        /// <summary>
        /// Signal id passed to EmitSignal, together with the cooked inventory item, after each
        /// successful cook.
        /// </summary>
        public const int ON_COOKED = 200;

        /// <summary>
        /// Added to the particle fill ratio before clamping, so a fire with few particles still
        /// gives noticeable light and volume; e.g. 10 of 100 particles with 0.1 gives 0.2. It has
        /// no effect when no particles are alive.
        /// </summary>
        public float m_additionalMultiplier = 0.1f;
        public ParticleSystem m_fireSystem;
        public ParticleSystem m_smokeSystem;
        public Light m_light;
        /// <summary>
        /// These curves and the gradient are all sampled with the same 0..1 time factor, the fire
        /// system's playback time over its duration, to set the light's height, range, intensity,
        /// shadow strength and colour each frame.
        /// </summary>
        public AnimationCurve m_lightYPosition;
        public AnimationCurve m_lightRange;
        public AnimationCurve m_lightIntensity;
        public AnimationCurve m_lightShadowStrength;
        public Gradient m_lightColor;

        /// <summary>
        /// Activation sound looked up in Spawn and played by Activate only when the fire is
        /// switched on.
        /// </summary>
        private AudioItemInfo m_pActivationSound;

        protected void Awake()
        {
            base.Awake();
            // The light starts off; Update turns it on only when the prop is visible and its
            // computed intensity exceeds 0.001.
            m_light.enabled = false;
        }

        public override void Spawn(BaseEntityData data)
        {
            base.Spawn(data);

            // Registers with both managers so OnApplySettings is called on video and audio
            // changes; Despawn removes the links in reverse order.
            Tools.CreateLink(AudioManager.instance, this);
            Tools.CreateLink(VideoManager.instance, this);

            m_pActivationSound = InfoManager.GetActivationAudioInfo("campfire");
        }

        public override void Despawn()
        {
            Tools.DestroyLink(VideoManager.instance, this);
            Tools.DestroyLink(AudioManager.instance, this);
            base.Despawn();
        }

        /// <summary>
        /// Reapplies video settings to the fire light or audio settings to this prop's audio
        /// source, depending on which settings group changed; any other group is accepted without
        /// changes.
        /// </summary>
        public override bool OnApplySettings(SettingsType settingsType, Value settings)
        {
            if (settingsType == SettingsType.Video)
            {
                VideoManager.SetupLight(m_light, false);
            }
            else if (settingsType == SettingsType.Audio)
            {
                AudioManager.SetupAudioEffect(audio);
            }

            return true;
        }

        protected void Update()
        {
            if (isPhantom) return; // фантом - вне расчётов

            // **************************** GAMEPLAY ***********************************
            campfireData.Update();

            // Fraction of the fire system's current cycle, 0 at its start and approaching 1 at the
            // end of its duration; used as the sample point for every light curve and the colour
            // gradient.
            float timeFactor = m_fireSystem.time / m_fireSystem.duration;

            // отношения кол-ва частиц к максимальному количеству частиц, которые могут быть
            // эмитированы системой. Если дополнительный множитель m_additionalMultiplier не 
            // равен 0, этот множитель может стать равным 1 при отличном от 0 кол-ве частиц
            float particlesMul = 0.0f;
            // E.g. 30 of 200 maximum particles with multiplier 0.1 gives 0.15 + 0.1 = 0.25, while
            // 195 particles give 1.075, which is clamped to 1.
            if (m_fireSystem.particleCount > 0)
                particlesMul = Mathf.Clamp01((float)m_fireSystem.particleCount / (float)m_fireSystem.maxParticles + m_additionalMultiplier);

            // **************************** VIDEO **************************************
            m_light.color = m_lightColor.Evaluate(timeFactor);
            m_light.transform.localPosition = new Vector3(0.0f, m_lightYPosition.Evaluate(timeFactor), 0.0f);

            m_light.range = m_lightRange.Evaluate(timeFactor);
            // Shadow strength and intensity scale with particle fill, so once the fire is stopped
            // the light fades as the remaining particles die instead of cutting off at once.
            m_light.shadowStrength = m_lightShadowStrength.Evaluate(timeFactor) * particlesMul;
            m_light.intensity = m_lightIntensity.Evaluate(timeFactor) * particlesMul;
            // The same threshold keeps the light off after the last particle is gone, since
            // intensity is then 0.
            m_light.enabled = visible && m_light.intensity > 0.001f;

            // **************************** AUDIO **************************************
            audio.volume = Audio.effectsVolume * particlesMul;

            // The state checks below run only on frames CoreManager marks as updatable for the
            // argument 2, while the light and volume above are updated every frame.
            if (CoreManager.FrameIsUpdatable(2))
            {
                if (isActivated)
                {
                    if (!m_fireSystem.isPlaying)
                    {
                        m_fireSystem.Play();
                        m_smokeSystem.Play();
                    }

                    if (!audio.isPlaying)
                        audio.Play();
                }
                else
                {
                    if (m_fireSystem.isPlaying)
                    {
                        m_fireSystem.Stop();
                        m_smokeSystem.Stop();
                    }

                    // After the fire is stopped, the sound keeps playing until no particles
                    // remain, so it fades with the volume scaling above rather than ending
                    // abruptly.
                    if (m_fireSystem.particleCount <= 0 && audio.isPlaying)
                        audio.Stop();
                }

                // When the data reports the current cook as done, the item in the input slot is
                // converted into its cooked result.
                if (campfireData.isCooked) CookImmediately(inSlot);

                // A fire flagged to be destroyed when out of resource is removed only once it is
                // uncharged and has no living particles, so the flames finish fading first.
                if (campfireData.destroyOnOutOfResource && !campfireData.isCharged && particlesMul <= 0.0f)
                {
                    // Both slot items are dropped before despawning so they are not lost with the
                    // prop.
                    if (inSlot.isEquiped)
                        DropItem(inSlot.inventoryItem);

                    if (outSlot.isEquiped)
                        DropItem(outSlot.inventoryItem);

                    // Spawns the replacement object configured for this entity's despawn at the
                    // same position, rotation and floor, with data created by the entity data.
                    GameObject go = ObjectTools.SpawnObject(baseEntityData.baseEntityInfo.transformOnDespawn,
                                           baseEntityData.CreateOnDespawnData(), position, rotation, null, floor);

                    ObjectTools.DespawnBaseEntity(this);
                    // Returning here stops any further work on the despawned prop in this frame.
                    return;
                }
            }
        }

        /// <summary>
        /// Casts the generic entity data; every campfire member that uses campfireData expects it
        /// to really be a CampfireData.
        /// </summary>
        public CampfireData campfireData { get { return baseEntityData as CampfireData; } }
        public CampfireInfo campfireInfo { get { return campfireData.campfireInfo; } }

        /// <summary>
        /// Takes one unit from the slot, adds the cooked item created from its data to the
        /// inventory, resets cooking progress and puts the result in the output slot. Returns false
        /// only for an empty slot; when the item has no cooked form nothing changes and true is
        /// returned.
        /// </summary>
        public bool CookImmediately(InventorySlot slot)
        {
            if (!slot.isEquiped) return false;

            ItemData d = slot.itemData.CreateCookedItem();
            if (d != null)
            {
                slot.inventoryItem.DecreaseQuantity(1);

                campfireData.ResetProgress();

                InventoryItem item = inventory.AddImmediately(d);
                // If AddImmediately merged the result into the item already in the output slot,
                // that slot is left alone; otherwise the previous output is dropped and the new
                // item equipped.
                if (!outSlot.isEquiped || (outSlot.isEquiped && item != outSlot.inventoryItem))
                {
                    if (outSlot.isEquiped)
                        DropItem(outSlot.inventoryItem);

                    bool s = EquipSlot(outSlot, item);
                    Debug.Log("Equiped: " + s);
                }

                // Listeners receive the inventory item that now holds the cooked result.
                EmitSignal(ON_COOKED, item);
            }

            return true;
        }

        //! надеть предмет в слот
        public override bool EquipSlot(InventorySlot slot, InventoryItem item, bool signal)
        {
            // Equips through EquipItem and passes the signal flag through unchanged.
            return EquipItem(slot, item, signal);
        }

        //! уведомить о том, что из инвентаря удаляются записи inventoryItem
        public override void OnRemoveInventoryItems(List<InventoryItem> items)
        {
            // Clears whichever slot references a removed item before the base class drops the
            // records, so neither slot keeps pointing at an item that has left the inventory.
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] == inSlot.inventoryItem)
                    EquipSlot(inSlot, null);

                else if (items[i] == outSlot.inventoryItem)
                    EquipSlot(outSlot, null);
            }

            base.OnRemoveInventoryItems(items);
        }

        //! уведомить о том, что из инвентаря обновляются записи inventoryItem
        public override void OnUpdateInventoryItems(List<InventoryItem> items)
        {
            base.OnUpdateInventoryItems(items);
        }

        //! десериализация
        public override bool Deserialize(Value value)
        {
            // Base deserialization runs first so that the inventory is restored before the slot
            // items are looked up in it by id.
            base.Deserialize(value);

            InventoryItem i;

            // The campfire section stores only item ids for the input and output slots; an id not
            // found in the inventory leaves that slot unchanged.
            ValueDictionary campfireData = value["campfire"].ToDictionary();

            string id = (string)campfireData["in_item"];
            i = inventory.Find(id);

            // Passing false restores the slot without emitting change signals during loading.
            if (i != null)
                EquipSlot(inSlot, i, false);

            id = (string)campfireData["out_item"];
            i = inventory.Find(id);

            if (i != null)
                EquipSlot(outSlot, i, false);

            return true;
        }

        //! обновить видимость объекта
        public override void UpdateVisible()
        {
            base.UpdateVisible();

            // Phantoms always hide the fire, smoke and light, whatever the two visibility flags
            // say.
            bool visible = visibility && visibilityByFloor;

            m_fireSystem.renderer.enabled = visible && !isPhantom;
            m_smokeSystem.renderer.enabled = visible && !isPhantom;
            m_light.enabled = visible && !isPhantom;
        }

        //! задать указанную фантомность у объекта
        public override bool SetPhantom(bool v)
        {
            base.SetPhantom(v);

            m_fireSystem.renderer.enabled = !isPhantom;
            m_smokeSystem.renderer.enabled = !isPhantom;
            m_light.enabled = !isPhantom;

            // Returns the phantom state after the base call, not whether the state changed.
            return isPhantom;
        }

        //! recharge
        public bool Recharge(InventoryItem energy, int quantity)
        {
            // Only items listed as this campfire's energy items are accepted; anything else is
            // rejected before any quantity is consumed.
            List<ItemInfo> items = campfireInfo.energyItems;
            if (!items.Exists((ItemInfo i) => { return i.id == energy.id; }))
                return false;

            // A separately stored item loses a single unit whatever quantity is passed; other
            // items must be able to give up the whole quantity, or nothing is charged.
            if (energy.storedSeparately)
                energy.DecreaseQuantity(1);
            else if (!energy.DecreaseQuantity(quantity))
                return false;

            // Adds the item's energy per unit times quantity; e.g. 2 units with an energy resource
            // of 30 add 60.
            campfireData.Recharge(energy.data.energyResource * quantity);

            return true;
        }

        //! Событие, срабатывающее при активации объекта
        public override bool Activate(ActivationData data)
        {
            // Activation and Active switch the fire on, Toggle flips the current state, and any
            // other type switches it off.
            bool activation = (data.type == ActivationType.Activation ||
                               data.type == ActivationType.Active);

            if (data.type == ActivationType.Toggle)
                activation = !isActivated;

            Entity entity = null;
            // An activator declared as an entity must really be an Entity; otherwise activation
            // fails without touching the data.
            if (data.activatorType == ActivationObjectType.Entity)
            {
                entity = data.activatorObject as Entity;
                if (entity == null)
                    return false;
            }

            // The data decides whether the change is allowed; the sound plays only after it
            // succeeds and only when switching on.
            if (!campfireData.Activate(activation, entity != null ? entity.entityData : null))
                return false;

            if (activation)
                AudioManager.PlayEffect(m_pActivationSound);

            return true;
        }

        /// <summary>
        /// Highlighting and use both require a charged fire that is not a phantom.
        /// </summary>
        public override bool canHighlight { get { return !isPhantom && campfireData.isCharged; } }
        public override bool canUse { get { return !isPhantom && campfireData.isCharged; } }
        public override bool isActivated { get { return campfireData.isActivated; } }

        public InventorySlot inSlot { get { return campfireData.inSlot; } }
        public InventorySlot outSlot { get { return campfireData.outSlot; } }

        public float energyResource { get { return campfireData.energyResourceNormalized; } }
        public List<ItemInfo> energyItems { get { return campfireInfo.energyItems; } }
        public float cookingProgress { get { return campfireData.cookingProgress; } }

        /// <summary>
        /// Warmth is given only while the fire is on and is computed for each target by the data;
        /// temperatureBonus below follows the same on/off rule without a target.
        /// </summary>
        public float CalcTemperatureBonus(Entity target)
        {
            if (isActivated) return campfireData.CalcTemperatureBonus(target);
            return 0f;
        }

        /// <summary>
        /// Subtype code reported through subType.
        /// </summary>
        public const int C_SUBTYPE = 2;

        public override int subType { get { return C_SUBTYPE; } }

        public float temperatureBonus { get { return isActivated ? campfireData.temperatureBonus : 0.0f; } }
    } // ~ Campfire
} // ~ fs
