/*
 * Holds the player character's state on top of ChrData: seventeen byte skills, seven survival
 * conditions kept in 0..1, equipment slots and learned crafting recipes. Conditions start at 1,
 * and lower values fall into worse bands. Update runs each logic tick. It drains hunger,
 * dehydration and fatigue, moves temperature toward a target built from the environment and
 * equipment, then takes health for bad bands and emits a signal when any band changes. Damage,
 * defence and bullet data come from the active weapon, the armor slots and the skills. Serialize
 * nests a "player" dictionary inside the base output, and Deserialize reads skills, conditions and
 * recipes back from it.
 */
namespace alrato {
	using System.Collections.Generic;
	using UnityEngine;

	public class PlayerData : ChrData {

		protected byte m_pStealth;
		protected byte m_pStrength;
		protected byte m_pEndurance;
		protected byte m_pResistance;
		protected byte m_pLuck;
		protected byte m_pUnarmed;
		protected byte m_pMeleeWeapon;
		protected byte m_pFirearmWeapon;
		protected byte m_pTechWeapon;
		protected byte m_pBioWeapon;
		protected byte m_pExplosives;
		protected byte m_pArmor;
		protected byte m_pCrafting;
		protected byte m_pLockpick;
		protected byte m_pVision;
		protected byte m_pHearing;
		protected byte m_pIntelligence;

		/// <summary>
		/// Conditions start at 1, which GetConditionTypeByValue maps to band 0; lower values give
		/// higher bands.
		/// </summary>
		protected float m_pBleeding = 1;
		protected float m_pTemperature = 1;
		protected float m_pBurns = 1;
		protected float m_pFractures = 1;
		protected float m_pHunger = 1;
		protected float m_pDehydration = 1;
		protected float m_pFatigue = 1;
	
		/// <summary>
		/// Smoothed temperature drive: positive values warm the player and negative values cool
		/// them. Update lerps it toward a new target each tick.
		/// </summary>
		protected float m_pTemperatureMultiplier=0;
		/// <summary>
		/// Largest temperature bonus from nearby objects, recomputed every Update; it is kept as a
		/// field so Serialize can write it.
		/// </summary>
		protected float m_pOTB=0;

		/// <summary>
		/// Holds the same reference as weapon1Slot or weapon2Slot when one is active; Serialize
		/// finds which by reference comparison.
		/// </summary>
		protected InventorySlot m_pActiveWeapon;
		/// <summary>
		/// Index of the chosen usable item slot: 0 for none, 1 for item1Slot, 2 for item2Slot.
		/// </summary>
		protected int m_pActiveItem=0;

		protected List<CraftingRecipe> m_pLearnedCraftRecipes = new List<CraftingRecipe>();

		/// <summary>
		/// The second argument picks the armor part this slot accepts, so body and head armor go to
		/// separate slots.
		/// </summary>
		protected InventorySlot m_pArmorBodySlot = new InventorySlot(InventorySlot.Armor, ArmorItemData.BODY);
		protected InventorySlot m_pArmorHeadSlot = new InventorySlot(InventorySlot.Armor, ArmorItemData.HEAD);

		protected InventorySlot m_pWeapon1Slot = new InventorySlot(InventorySlot.Weapon);
		protected InventorySlot m_pWeapon2Slot = new InventorySlot(InventorySlot.Weapon);

		protected InventorySlot[] m_pGadgets = new InventorySlot[] { new InventorySlot(InventorySlot.Gadget),
			                                                         new InventorySlot(InventorySlot.Gadget),
			                                                         new InventorySlot(InventorySlot.Gadget) };

		protected InventorySlot[] m_pBags = new InventorySlot[] { new InventorySlot(InventorySlot.Bag),
																  new InventorySlot(InventorySlot.Bag),
																  new InventorySlot(InventorySlot.Bag) };

		/// <summary>
		/// These two slots accept only Usable items; UseItem and activeItem work on them.
		/// </summary>
		protected InventorySlot[] m_pItems = new InventorySlot[] { new InventorySlot(new int[] { InventorySlot.Usable } ),
																  new InventorySlot(new int[] { InventorySlot.Usable } ) };

		/// <summary>
		/// Health starts at the info's maxHealth, and each skill is read by the same key that
		/// Serialize and Deserialize use.
		/// </summary>
		public PlayerData(PlayerInfo info) : base (info) {
			ValueDictionary wSlotFlags = new ValueDictionary();
			// Both weapon slots get the "throwable" flag; the item slots do not.
			wSlotFlags["throwable"] = true;

			m_pWeapon1Slot.SetFlags(wSlotFlags);
			m_pWeapon2Slot.SetFlags(wSlotFlags);

			m_pHealth = info.maxHealth;
			m_pStealth = info.GetSkill("stealth");
			m_pStrength = info.GetSkill("strength");	
			m_pEndurance = info.GetSkill("endurance");	
			m_pResistance = info.GetSkill("resistance");	
			m_pLuck = info.GetSkill("luck");	
			m_pUnarmed = info.GetSkill("unarmed");	
			m_pMeleeWeapon = info.GetSkill("melee_weapon");	
			m_pFirearmWeapon = info.GetSkill("firearm_weapon");	
			m_pTechWeapon = info.GetSkill("tech_weapon");	
			m_pBioWeapon = info.GetSkill("bio_weapon");	
			m_pExplosives = info.GetSkill("explosives");	
			m_pArmor = info.GetSkill("armor");	
			m_pCrafting = info.GetSkill("crafting");	
			m_pLockpick = info.GetSkill("lockpick");	
			m_pVision = info.GetSkill("vision");	
			m_pHearing = info.GetSkill("hearing");	
			m_pIntelligence = info.GetSkill("intelligence");

			m_pStealth = info.GetSkill("stealth");
		}

		// ----------------------------------------------------------
		// Serializable Functions
		// ----------------------------------------------------------

		public override Value Serialize() {

			// The base output must be a ValueDictionary, since the player data is added to it
			// under the "player" key.
			ValueDictionary value = (ValueDictionary)base.Serialize();
		
			ValueDictionary playerValueDict = new ValueDictionary();
			ValueDictionary valueDict;

			valueDict = new ValueDictionary();
			valueDict["stealth"] = m_pStealth;
			valueDict["strength"] = m_pStrength;
			valueDict["endurance"] = m_pEndurance;
			valueDict["resistance"] = m_pResistance;
			valueDict["luck"] = m_pLuck;
			valueDict["unarmed"] = m_pUnarmed;
			valueDict["melee_weapon"] = m_pMeleeWeapon;
			valueDict["firearm_weapon"] = m_pFirearmWeapon;
			valueDict["tech_weapon"] = m_pTechWeapon;
			valueDict["bio_weapon"] = m_pBioWeapon;
			valueDict["explosives"] = m_pExplosives;
			valueDict["armor"] = m_pArmor;
			valueDict["crafting"] = m_pCrafting;
			valueDict["lockpick"] = m_pLockpick;
			valueDict["vision"] = m_pVision;
			valueDict["hearing"] = m_pHearing;
			valueDict["intelligence"] = m_pIntelligence;
			playerValueDict["skills"] = valueDict;

			valueDict = new ValueDictionary();
			valueDict["bleeding"] = m_pBleeding;
			valueDict["temperature"] = m_pTemperature;
			valueDict["burns"] = m_pBurns;
			valueDict["fractures"] = m_pFractures;
			valueDict["hunger"] = m_pHunger;
			valueDict["dehydration"] = m_pDehydration;
			valueDict["fatigue"] = m_pFatigue;
			valueDict["temperature_multiplier"] = m_pTemperatureMultiplier;
			valueDict["otb"] = m_pOTB;
			playerValueDict["condition"] = valueDict;

			valueDict = new ValueDictionary();
			// Encodes the active weapon as 0 for none, 1 for weapon1Slot and 2 for weapon2Slot, so
			// a reload can map it back to a slot.
			int active=0; 
			if(m_pActiveWeapon != null && m_pActiveWeapon == m_pWeapon1Slot) {
				active = 1;
			} else 	if(m_pActiveWeapon != null && m_pActiveWeapon == m_pWeapon2Slot) {
				active = 2;
			}

			valueDict["active_weapon"] = active;

			// Only item uids and gadget activation flags are written for slots, not the items
			// themselves.
			valueDict["weapon_1_uid"] = weapon1Slot.uid;
			valueDict["weapon_2_uid"] = weapon2Slot.uid;
			valueDict["active_item"] = m_pActiveItem;

			valueDict["item_1_uid"] = item1Slot.uid;
			valueDict["item_2_uid"] = item2Slot.uid;
			valueDict["armor_body_uid"] = armorBodySlot.uid;
			valueDict["armor_head_uid"] = armorHeadSlot.uid;
			valueDict["gadget_1_uid"] = gadget1Slot.uid;
			valueDict["gadget_1_activated"] = gadget1Slot.isActivated;
			valueDict["gadget_2_uid"] = gadget2Slot.uid;
			valueDict["gadget_2_activated"] = gadget2Slot.isActivated;
			valueDict["gadget_3_uid"] = gadget3Slot.uid;
			valueDict["gadget_3_activated"] = gadget3Slot.isActivated;

			valueDict["bag_1_uid"] = bag1Slot.uid;
			valueDict["bag_2_uid"] = bag2Slot.uid;
			valueDict["bag_3_uid"] = bag3Slot.uid;
			playerValueDict["slots"] = valueDict;
			
			ValueList valueList = new ValueList();

			// Recipes are stored by id; Deserialize looks each one up again through InfoManager.
			for (int i = 0; i < m_pLearnedCraftRecipes.Count; i++)
				valueList.Add(m_pLearnedCraftRecipes[i].id);

			playerValueDict["learned_craft_recipes"] = valueList;

			value["player"] = playerValueDict;
		
			return value;
		}

		public override bool Deserialize(Value value) {
			// The base class reads its own part first; this method then expects "player" with
			// "skills", "condition" and "learned_craft_recipes" entries, and the casts throw if
			// these are missing or of another type.
			base.Deserialize(value);

			ValueDictionary playerValueDict = (ValueDictionary)value["player"];
			ValueDictionary valueDict = (ValueDictionary)playerValueDict["skills"];

			// Each stored int is cast to byte to match the skill fields.
			m_pStealth = (byte)valueDict["stealth"].ToInt();
			m_pStrength = (byte)valueDict["strength"].ToInt();
			m_pEndurance = (byte)valueDict["endurance"].ToInt();
			m_pResistance = (byte)valueDict["resistance"].ToInt();
			m_pLuck = (byte)valueDict["luck"].ToInt();
			m_pUnarmed = (byte)valueDict["unarmed"].ToInt();
			m_pMeleeWeapon = (byte)valueDict["melee_weapon"].ToInt();
			m_pFirearmWeapon = (byte)valueDict["firearm_weapon"].ToInt();
			m_pTechWeapon = (byte)valueDict["tech_weapon"].ToInt();
			m_pExplosives = (byte)valueDict["explosives"].ToInt();
			m_pBioWeapon = (byte)valueDict["bio_weapon"].ToInt();
			m_pArmor = (byte)valueDict["armor"].ToInt();
			m_pCrafting = (byte)valueDict["crafting"].ToInt();
			m_pLockpick = (byte)valueDict["lockpick"].ToInt();
			m_pVision = (byte)valueDict["vision"].ToInt();
			m_pHearing = (byte)valueDict["hearing"].ToInt();
			m_pIntelligence = (byte)valueDict["intelligence"].ToInt();

			valueDict = (ValueDictionary)playerValueDict["condition"];
			// Each condition Value is assigned straight to a float field.
			m_pBleeding = valueDict["bleeding"];
			m_pTemperature = valueDict["temperature"];
			m_pBurns = valueDict["burns"];
			m_pFractures = valueDict["fractures"];
			m_pHunger = valueDict["hunger"];
			m_pDehydration = valueDict["dehydration"];
			m_pFatigue = valueDict["fatigue"];
			m_pTemperatureMultiplier = valueDict["temperature_multiplier"];
			m_pOTB = valueDict["otb"];

			// Loaded recipes are appended to the current list, and ids that InfoManager cannot
			// resolve are skipped without error.
			foreach(int id in playerValueDict["learned_craft_recipes"].ToList().ToList<int>()) {
				CraftingRecipe recipe = InfoManager.GetCraftingRecipe(id);
				if(recipe != null) {
					m_pLearnedCraftRecipes.Add(recipe);
				}
			}

			return true;
		}

		// ----------------------------------------------------------

		public List<CraftingRecipe> GetCraftingRecipes() {
			// Returns a new list: the global recipes from InfoManager followed by the learned
			// ones, so changing it does not touch either source. Duplicates are kept.
			List<CraftingRecipe> ret = new List<CraftingRecipe>(InfoManager.GetCraftingRecipes());
			ret.AddRange(m_pLearnedCraftRecipes);
			return ret;
		}

		/// <summary>
		/// Builds one ingredient entry per recipe resource and works out how many crafts the
		/// inventory can cover. It always returns true, so callers must check data.maxQuantity.
		/// </summary>
		public bool GetCraftingData(CraftingRecipe recipe, out CraftingData data) {
			data = new CraftingData();
			data.ingredients = new List<CraftingIngredient>();
			data.maxQuantity = int.MaxValue;
			data.recipe = recipe;

			List<ItemResource> resources = recipe.resources;

			for(int i = 0; i < resources.Count; i ++) {
				List<InventoryItem> items;
				// FindAll returns the total quantity owned of this item and outputs the matching
				// inventory items.
				int quantity = inventory.FindAll(resources[i].item, out items);
				if(!items.IsEmpty()) {
					data.ingredients.Add(new CraftingIngredient(items, quantity, resources[i].quantity));
					// Integer division gives the crafts this resource allows. For example, 7 wood
					// at 2 per craft gives 3, and 3 nails at 1 per craft also gives 3, so the
					// minimum is 3. A recipe with no resources keeps int.MaxValue.
					data.maxQuantity = Mathf.Min(data.maxQuantity, quantity / resources[i].quantity);
				} else {
					// Records the missing ingredient with its required amount. Setting 0 here also
					// keeps the result at 0, since later Min calls cannot raise it.
					data.ingredients.Add(new CraftingIngredient(resources[i].item, resources[i].quantity));
					data.maxQuantity = 0;
				}
			}

			return true;
		}

		// ----------------------------------------------------------

		public override void OnRemoveInventoryItems(List<InventoryItem> items) {
			base.OnRemoveInventoryItems(items);
			// Inventory changes can take away or alter the equipped weapon's ammo, so the weapon
			// counter and UI signal are refreshed after each change.
			UpdateActiveWeapon();
		}

		public override void OnUpdateInventoryItems(List<InventoryItem> items) {
			base.OnUpdateInventoryItems(items);
			UpdateActiveWeapon();
		}

		/// <summary>
		/// Refreshes the active weapon's counter and tells the Player entity that the active weapon
		/// changed.
		/// </summary>
		public void UpdateActiveWeapon() {
			if(m_pActiveWeapon != null && m_pActiveWeapon.weaponData != null) {
				m_pActiveWeapon.weaponData.UpdateCounter();
			}

			// Any exception from emitting the signal is caught and dropped, so the inventory
			// callbacks and the activeWeapon setter go on without it.
			try {
				if(player != null) {
					player.EmitSignal(Player.ON_CHANGE_ACTIVE_WEAPON);
				}
			} catch(System.Exception) { }
		}

		public override BulletData CreateBulletData(WeaponItemData weapon) {
			if(weapon == null)
				return null;

			// Creates the projectile entity data from the weapon's ammo bullet info; the damage
			// used is this class's damage property, not a value from the weapon.
			BulletData data = ObjectTools.CreateBaseEntityData(weapon.ammoInfo.bulletInfo) as BulletData;
			// Splits damage across all bullets of a multi-bullet weapon. For example, 12 damage
			// with 6 bullets gives 2 per bullet.
			data.damage = weapon.multiBullets ? damage / weapon.multiBulletsCount : damage;
			data.accuracy = weapon.weaponInfo.accuracy;
			data.range = weapon.weaponInfo.range;
			data.speed = weapon.weaponInfo.bulletSpeed;
			data.pushBodyForce = weapon == null ? meleePushBodyForce : weapon.pushBodyForce;
			// The push radius comes from the character info, not from the weapon.
			data.pushBodyRadius = chrInfo.meleePivotHitRadius;

			return data;
		}

		// ----------------------------------------------------------

		public override bool UseItem(InventoryItem item) {
			// Returns false, and changes nothing, unless the item is usable and its data is
			// UsableItemData.
			if(item.isUsable) {
				UsableItemData data = item.data as UsableItemData;

				if(data != null) {

					// The item's deltas are added to each condition and clamped to 0..1. For
					// example, hunger 0.3 plus 0.5 gives 0.8, and 0.9 plus 0.5 gives 1.
					m_pBleeding = Mathf.Clamp01(m_pBleeding + data.bleeding);
					m_pTemperature = Mathf.Clamp01(m_pTemperature + data.temperature);
					m_pBurns = Mathf.Clamp01(m_pBurns + data.burns);
					m_pFractures = Mathf.Clamp01(m_pFractures + data.fractures);
					m_pHunger = Mathf.Clamp01(m_pHunger + data.hunger);
					m_pDehydration = Mathf.Clamp01(m_pDehydration + data.dehydration);
					m_pFatigue = Mathf.Clamp01(m_pFatigue + data.fatigue);

					// Health goes through the property setter, clamped to the range 0 to
					// maxHealth.
					health = Mathf.Clamp(m_pHealth + data.health, 0, maxHealth);

					// One unit of the item is used up, and item.Update refreshes it.
					data.DecreaseQuantity(1);
					item.Update();

					if(player != null) {
						player.EmitSignal(Player.ON_CHANGE_USE_ITEM);

						// A condition signal goes out only for conditions whose delta is nonzero,
						// whether or not its band changed.
						if(data.bleeding != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "bleeding");
					
						if(data.burns != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "burns");

						if(data.dehydration != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "dehydration");
					
						if(data.fatigue != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "fatigue");

						if(data.fractures != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "fractures");

						if(data.hunger != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "hunger");

						if(data.temperature != 0)
							player.EmitSignal(Player.ON_CHANGE_CONDITION, "temperature");
					}

					return true;
				}
			}
			
			return false;
		}



		/// <summary>
		/// Runs only while the character is alive. It snapshots every condition band first, so
		/// signals go out only when a band changes during this tick.
		/// </summary>
		public override void Update() {
			base.Update();

			if(!isDead) {

				// These bands are read before the recalculation below; they are compared with the
				// new bands at the end.
				byte oldBleedingType = bleedingType;
				byte oldTemperatureType = temperatureType;
				byte oldBurnsType = burnsType;
				byte oldFracturesType = fracturesType;
				byte oldHungerType = hungerType;
				byte oldDehydrationType = dehydrationType;
				byte oldFatigueType = fatigueType;

				// ------------------------------------------------------
				// Recalc Conditions
				// ------------------------------------------------------

				m_pHunger = Mathf.Clamp01(
					m_pHunger - (SceneManager.instance.isResting ?
						hungerRestingFactor : 1) * Tools.DeltaValue01(hungerTime, CoreManager.logicDeltaTime)
				);

				// Dehydration drains like hunger, and the rate is scaled by
				// dehydrationRestingFactor while resting.
				m_pDehydration = Mathf.Clamp01(
					m_pDehydration - (SceneManager.instance.isResting ?
						dehydrationRestingFactor : 1) * Tools.DeltaValue01(dehydrationTime, CoreManager.logicDeltaTime)
				);

				// Fatigue is the only condition that recovers on its own: it rises while resting
				// and falls otherwise.
				if(SceneManager.instance.isResting)
					m_pFatigue = Mathf.Clamp01(m_pFatigue + Tools.DeltaValue01(fatigueRestingTime, CoreManager.logicDeltaTime));
				else
					m_pFatigue = Mathf.Clamp01(m_pFatigue - Tools.DeltaValue01(fatigueTime, CoreManager.logicDeltaTime));

				// The temperature target is the weather value plus the floors under the player,
				// running, a vehicle and any equipped head or body armor.
				float temperatureMultiplier = WeatherManager.temperature;

				if(player.floor != null) {
					temperatureMultiplier += Tools.CalcAverageTemperature(player.activedFloors);
				}

				if(player.isMoving && player.movementType == MovementType.Run) {
					temperatureMultiplier += playerInfo.runTemperatureBonus;
				}

				if(player.isInVehicle) {
					temperatureMultiplier += player.parentVehicle.temperatureBonus;
				}
	
				if(m_pArmorHeadSlot.isEquiped) {
					temperatureMultiplier += m_pArmorHeadSlot.armorData.temperatureBonus;
				}
				if(m_pArmorBodySlot.isEquiped) {
					temperatureMultiplier += m_pArmorBodySlot.armorData.temperatureBonus;
				}

				// This gives the sum minus the player's threshold. For example, a sum of 15 with a
				// threshold of 20 gives -5, so the player cools; a sum above 20 warms.
				temperatureMultiplier = -(temperatureThreshold - temperatureMultiplier);

				m_pOTB = 0;
				// Nearby temperature sources are searched within a radius of 5 on the
				// temperature-bonus layer. Only the largest bonus counts; bonuses are not summed.
				Collider[] bonusColliders = Physics.OverlapSphere(player.center, 5, Consts.LM_TEMPERATURE_BONUS);
				for(int i = 0; i < bonusColliders.Length; i ++) {

					BaseObject bo = bonusColliders[i].GetComponent<BaseObject>();
					if(bo == null)
						continue;

					ITemperatureBonus bonus = bo as ITemperatureBonus;
					if(bonus == null)
						continue;

					m_pOTB = Mathf.Max(m_pOTB, bonus.CalcTemperatureBonus(player));
				}

				temperatureMultiplier += m_pOTB;

				// Smooths the drive instead of jumping to the target. For example, with a logic
				// delta of 0.1 the drive moves 3% of the gap each tick.
				this.temperatureMultiplier = Mathf.Lerp(m_pTemperatureMultiplier, temperatureMultiplier, 
					CoreManager.logicDeltaTime * 0.3f);

				float temperature = m_pTemperatureMultiplier;

				// Warming is eight times faster than cooling for a drive of the same size.
				if(Mathf.Sign(temperature) > 0)
					temperature *= 8;

				m_pTemperature = Mathf.Clamp01(
					m_pTemperature + Tools.DeltaValue01(temperatureTime, CoreManager.logicDeltaTime) * temperature
				);
				// ------------------------------------------------------

				// Influence Problems
				// ------------------------------------------------------
				float nh = 0;

				// Hunger and dehydration cost health only in band 3, which means a value below
				// 0.25.
				if(hungerType >= 3)
					nh += Tools.DeltaValue(100, influenceHungerHealthTime, CoreManager.logicDeltaTime);

				if(dehydrationType >= 3)
					nh += Tools.DeltaValue(100, influenceDehydrationHealthTime, CoreManager.logicDeltaTime);

				// The bleeding cost is multiplied by the band, so band 0 adds nothing and band 3
				// costs three times band 1.
				if(bleedingType >= 0)
					nh += Tools.DeltaValue(100, influenceBleedingHealthTime, CoreManager.logicDeltaTime) * bleedingType;

				// Temperature costs health from band 2, which means a value below 0.5.
				if(temperatureType >= 2)
					nh += Tools.DeltaValue(100, influenceTemperatureHealthTime, CoreManager.logicDeltaTime);

				if(SceneManager.instance.isResting)
					nh -= Tools.DeltaValue(100, healthRestingInHour, CoreManager.logicDeltaTime);

				// Turns the loss into the new health, floored at 0.
				nh = m_pHealth - nh;

				if(nh < 0)
					nh = 0;

				health = nh;

				if(player != null) {
					// Burns and fractures are not recalculated in Update, but they are still
					// compared, so a change made elsewhere during the tick is reported.
					if(oldBleedingType != bleedingType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "bleeding");
					
					if(oldBurnsType != burnsType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "burns");

					if(oldDehydrationType != dehydrationType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "dehydration");
					
					if(oldFatigueType != fatigueType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "fatigue");
					
					if(oldFracturesType != fracturesType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "fractures");
					
					if(oldHungerType != hungerType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "hunger");

					if(oldTemperatureType != temperatureType)
						player.EmitSignal(Player.ON_CHANGE_CONDITION, "temperature");
				}
			}
		}

		/// <summary>
		/// Maps a 0..1 condition value to a band from 0 (best) to 3 (worst). For example, 0.6 gives
		/// 1 and 0.2 gives 3; values of 0.75 and above give 0.
		/// </summary>
		public static byte GetConditionTypeByValue(float v) {
			if(v < 0.25f)
				return 3;

			if(v < 0.5f)
				return 2;

			if(v < 0.75f)
				return 1;
		
			return 0;
		}

		public override void ReceiveDamage(float damage) {
			// The absorption share is taken first, then flat defence, with a floor of 0. For
			// example, 20 damage with 0.25 absorption and defence 3 gives 20 - 5 - 3 = 12.
			float rda = Mathf.Clamp(damage - chrInfo.damageAbsorption * damage - defence, 0, float.MaxValue);
			base.ReceiveDamage(rda);
		}

		// ----------------------------------------------------------
		// Props
		// ----------------------------------------------------------

		public override int carriedWeight {
			get {
				// Each equipped bag adds its own carriedWeight to the base value.
				int ret = base.carriedWeight;

				for(int i = 0; i < m_pBags.Length; i ++)
					if(m_pBags[i].isEquiped)
						ret += m_pBags[i].itemData.carriedWeight;

				return ret;
			}
		}

		public float temperatureThreshold {
			get { return playerInfo.temperatureThreshold; }
		}

		/// <summary>
		/// The setter is protected, so only this class and its subclasses change the temperature
		/// drive, which Update does each tick.
		/// </summary>
		public float temperatureMultiplier {
			get { return m_pTemperatureMultiplier; }
			protected set { m_pTemperatureMultiplier = value; }
		}

		public override float defenceFactor {
			get { return 1; }
		}
		public override float damageFactor {
			get { return 1; }
		}

		// CHR Implement
		public override float defence {
			get {
				// Base defence plus the defence of each equipped armor piece, then scaled by the
				// armor skill. For example, 5 + 3 = 8 with factor 0.1 and skill 2 gives 8 + 1.6 =
				// 9.6.
				float val = chrInfo.defence;

				if(m_pArmorBodySlot.isEquiped)
					val += m_pArmorBodySlot.armorData.defence;

				if(m_pArmorHeadSlot.isEquiped)
					val += m_pArmorHeadSlot.armorData.defence;

				return val + (val * chrInfo.defenceSkillFactor) * armor;
			}
		}
		public override float unarmedDamage { get { return chrInfo.unarmedDamage; } }

		public override float damage { get {
			// value and factor start at 1 and 0, so when unarmed, or when the weapon class has no
			// case here, the result is the raw damage with no skill bonus.
			float val = 0, value=1, factor = 0;

			if(m_pActiveWeapon != null) {
				val = m_pActiveWeapon.weaponData.damage;
				
				// Each weapon class picks a per-class multiplier from PlayerInfo and the matching
				// skill. For example, class 0 with 10 damage, wkfa 0.05 and firearm skill 4 gives
				// 10 + 10 * 0.05 * 4 = 12.
				switch(m_pActiveWeapon.weaponData.weaponClass) {
					case 4:
						value = playerInfo.wkb;
						factor = bioWeapon;
						break;
					case 0:
						value = playerInfo.wkfa;
						factor = firearmWeapon;
						break;
					case 3:
						value = playerInfo.wkm;
						factor = meleeWeapon;
						break;
					case 2:
						value = playerInfo.wkt;
						factor = techWeapon;
						break;
					case 1:
						value = playerInfo.wke;
						factor = explosives;
						break;
				}
			} else {

				val = unarmedDamage;
			}
			
			return (val + val * value * factor) * damageFactor;
		} }
		
		public override float attackNoiseDistance { get {
			if(m_pActiveWeapon != null) {
				return m_pActiveWeapon.weaponData.noiseDistance;
			}
			
			return chrInfo.noiseDistance;
		} }

		public override ArmedType armedType { get {
			if(m_pActiveWeapon != null) {
				// Weapon type 1 counts as melee, and every other weapon type counts as a bullet
				// weapon.
				if(m_pActiveWeapon.weaponData.weaponType == 1) {
					return ArmedType.Melee;
				} else {
					return ArmedType.BulletWeapon;
				}
			}
			
			return ArmedType.Unarmed;
		} }

		public override float meleeAttackAngle { get {
			return chrInfo.meleeAttackAngle;
		} }
		
		public override float meleeAttackRange { get {
			return chrInfo.meleeAttackRange;
		} }
		
		public override float meleeHitRange { get {
			float val = chrInfo.meleeHitRange;
			// A melee weapon can extend the hit range past the character's own range but never
			// shorten it.
			if(m_pActiveWeapon != null && m_pActiveWeapon.weaponData.weaponType == 1) {
				val = Mathf.Max(val, m_pActiveWeapon.weaponData.range);
			}
			return val;
		} }


		// PlayerData
		public PlayerInfo playerInfo {
			get { return entityInfo as PlayerInfo; }
		}

		public Player player {
			get { return entity as Player; }
		}

		public override float health {
			get { return base.health; }
			// The player override passes the value straight to the base setter; any clamping is
			// done by the callers.
			protected set {
				float oldHealth = health;
				base.health = value;
			}
		}

		public override float maxHealth {
			get { return chrInfo.maxHealth; }
		}

		/// <summary>
		/// Returns the live list, so changes made by callers go straight into what Serialize
		/// writes.
		/// </summary>
		public List<CraftingRecipe> learnedCraftRecipes {
			get { return m_pLearnedCraftRecipes; }
		}

		public float hearingRange {
			get { return playerInfo.hearingRange; }
		}

		public float bleeding {
			get { return m_pBleeding; }
		}

		public float temperature {
			get { return m_pTemperature; }
		}

		public float burns {
			get { return m_pBurns; }
		}

		public float fractures {
			get { return m_pFractures; }
		}

		public float hunger {
			get { return m_pHunger; }
		}

		public float dehydration {
			get { return m_pDehydration; }
		}

		public float fatigue {
			get { return m_pFatigue; }
		}

		public float hungerTime {
			get { return playerInfo.hungerTime; }
		}

		public float dehydrationTime {
			get { return playerInfo.dehydrationTime; }
		}

		public float hungerRestingFactor {
			get { return playerInfo.hungerRestingFactor; }
		}
		
		public float dehydrationRestingFactor {
			get { return playerInfo.dehydrationRestingFactor; }
		}

		public float fatigueTime {
			get { return playerInfo.fatigueTime; }
		}

		public float fatigueRestingTime {
			get { return playerInfo.fatigueRestingTime; }
		}

		public float temperatureTime {
			get { return playerInfo.temperatureTime; }
		}

		public float healthRestingInHour {
			get { return playerInfo.healthRestingInHour; }
		}

		public float influenceHungerHealthTime {
			get { return playerInfo.influenceHungerHealthTime; }
		}

		public float influenceDehydrationHealthTime {
			get { return playerInfo.influenceDehydrationHealthTime; }
		}

		public float influenceBleedingHealthTime {
			get { return playerInfo.influenceBleedingHealthTime; }
		}

		public float influenceTemperatureHealthTime {
			get { return playerInfo.influenceTemperatureHealthTime; }
		}


		/// <summary>
		/// Band properties are worked out on every read from the current condition value; none of
		/// them is cached.
		/// </summary>
		public byte bleedingType {
			get { return GetConditionTypeByValue(m_pBleeding); }
		}

		public byte temperatureType {
			get { return GetConditionTypeByValue(m_pTemperature); }
		}

		public byte burnsType {
			get { return GetConditionTypeByValue(m_pBurns); }
		}
		
		public byte fracturesType {
			get { return GetConditionTypeByValue(m_pFractures); }
		}

		public byte hungerType {
			get { return GetConditionTypeByValue(m_pHunger); }
		}

		public byte dehydrationType {
			get { return GetConditionTypeByValue(m_pDehydration); }
		}

		public byte fatigueType {
			get { return GetConditionTypeByValue(m_pFatigue); }
		}

		public byte stealth {
			get { return m_pStealth; }
		}

		public byte strength {
			get { return m_pStrength; }
		}

		public byte endurance {
			get { return m_pEndurance; }
		}

		public byte resistance {
			get { return m_pResistance; }
		}

		public byte luck {
			get { return m_pLuck; }
		}

		public byte unarmed {
			get { return m_pUnarmed; }
		}

		public byte meleeWeapon {
			get { return m_pMeleeWeapon; }
		}

		public byte firearmWeapon {
			get { return m_pFirearmWeapon; }
		}

		public byte techWeapon {
			get { return m_pTechWeapon; }
		}

		public byte bioWeapon {
			get { return m_pBioWeapon; }
		}

		public byte explosives {
			get { return m_pExplosives; }
		}

		public byte armor {
			get { return m_pArmor; }
		}

		public byte crafting {
			get { return m_pCrafting; }
		}

		public byte picklock {
			get { return m_pLockpick; }
		}

		public byte intelligence {
			get { return m_pIntelligence; }
		}

		public byte vision {
			get { return m_pVision; }
		}

		public byte hearing {
			get { return m_pHearing; }
		}




		public InventorySlot armorBodySlot {
			get { return m_pArmorBodySlot; }
		}

		public InventorySlot armorHeadSlot {
			get { return m_pArmorHeadSlot; }
		}
		
		public InventorySlot weapon1Slot {
			get { return m_pWeapon1Slot; }
		}
		
		public InventorySlot weapon2Slot {
			get { return m_pWeapon2Slot; }
		}

		public InventorySlot gadget1Slot {
			get { return m_pGadgets[0]; }
		}
		
		public InventorySlot gadget2Slot {
			get { return m_pGadgets[1]; }
		}

		public InventorySlot gadget3Slot {
			get { return m_pGadgets[2]; }
		}

		public InventorySlot bag1Slot {
			get { return m_pBags[0]; }
		}
		
		public InventorySlot bag2Slot {
			get { return m_pBags[1]; }
		}

		public InventorySlot bag3Slot {
			get { return m_pBags[2]; }
		}

		public InventorySlot item1Slot {
			get { return m_pItems[0]; }
		}
		
		public InventorySlot item2Slot {
			get { return m_pItems[1]; }
		}
		
		public InventorySlot activeWeapon {
			get { return m_pActiveWeapon; }
			// Setting the active weapon always refreshes the weapon counter and emits the change
			// signal, even when the same slot is set again.
			set { 
				m_pActiveWeapon = value;
				UpdateActiveWeapon();
			}
		}

		public InventorySlot activeItem{
			// Prefers the stored choice if that slot is still equipped. Otherwise it falls back to
			// the first equipped slot and stores that choice, so this getter can change
			// m_pActiveItem. It returns null when neither slot is equipped.
			get {
				if(m_pActiveItem == 1 && item1Slot.isEquiped) {
					return item1Slot;
				} else if(m_pActiveItem== 2 && item2Slot.isEquiped) {
					return item2Slot;
				}
				else if(item1Slot.isEquiped ) {
					m_pActiveItem= 1;
					return item1Slot;
				} 
				else if(item2Slot.isEquiped ) {
					m_pActiveItem= 2;
					return item2Slot;
				}
				
				return null;
			}

			// Uses the requested slot only if it is equipped; otherwise it falls back to the first
			// equipped slot, or 0. It always emits ON_CHANGE_USE_ITEM when a player entity exists.
			set { 
				if(value == item1Slot && item1Slot.isEquiped) {
					m_pActiveItem = 1;
				} else if(value == item2Slot && item2Slot.isEquiped) {
					m_pActiveItem = 2;
				} else if(item1Slot.isEquiped) {
					m_pActiveItem = 1;
				} else if(item2Slot.isEquiped) {
					m_pActiveItem = 2;
				} else {
					m_pActiveItem = 0;
				}

				if(player != null) {
					player.EmitSignal(Player.ON_CHANGE_USE_ITEM);
				}
			}
		}
	}
}
