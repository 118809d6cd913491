/*
 * Item infos, each reading its parameters from a dictionary in the constructor and resolving ids
 * of other infos in Prepare. ItemInfo holds what items share (description, icon, weight, stacking,
 * resource, energy, cooking); subclasses add weapon, ammo, armour, bag, usable and gadget values.
 * Ids stay stored until Prepare turns them into infos, so linked properties such as cookedItem,
 * ammoInfo and bulletInfo read null before it runs. The atlas texture and its rectangle are not
 * read from parameters; they are set from outside through their setters.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// An item: icon (packed into the items atlas), weight in grams, stacking, resource and energy, cooking.
	/// </summary>
	public class ItemInfo : EntityInfo
	{
		protected string m_pDescription;
		protected string m_pIcon;
		protected int m_pWeight;
		protected bool m_pStoredSeparately;
		protected int m_pResource;
		protected float m_pEnergyResource;
		protected float m_pCookingTime;
		protected int m_pCookedItemId;
		protected ItemInfo m_pCookedItem;

		protected Texture m_pAtlas;
		protected Rect m_pAtlasCoords;

		/// <summary>
		/// Defaults: weight 0, resource 1, cooked_item -1 (no cooked form); cooking_time defaults
		/// to 0 and is not checked against cooked_item.
		/// </summary>
		public ItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pDescription = parameters.GetValue<string>("description", string.Empty);
			m_pIcon = parameters.GetValue<string>("icon", string.Empty);
			m_pWeight = parameters.GetValue<int>("weight", 0);
			m_pStoredSeparately = parameters.GetValue<bool>("stored_separately", false);
			m_pResource = parameters.GetValue<int>("resource", 1);
			m_pEnergyResource = parameters.GetValue<float>("energy_resource", 0.0f);
			m_pCookingTime = parameters.GetValue<float>("cooking_time", 0.0f);
			m_pCookedItemId = parameters.GetValue<int>("cooked_item", -1);
		}

		public virtual void Prepare()
		{
			// Only the id is resolved here; the cooked item's own Prepare need not have run, since
			// everything but its links is set in its constructor.
			m_pCookedItem = m_pCookedItemId < 0 ? null : InfoManager.GetItemInfo(m_pCookedItemId);
		}

		/// <summary>
		/// Empty hook after Prepare; no subclass in this file overrides it.
		/// </summary>
		public virtual void LatePrepare()
		{
		}

		public string description
		{
			get { return m_pDescription; }
		}

		// Resources path of the icon texture
		public string icon
		{
			get { return m_pIcon; }
		}

		// grams
		public int weight
		{
			get { return m_pWeight; }
		}

		// true: every piece is its own inventory item with a resource; false: pieces stack into a quantity
		public bool storedSeparately
		{
			get { return m_pStoredSeparately; }
		}

		// full resource of one piece
		public int resource
		{
			get { return m_pResource; }
		}

		// full energy of one piece (fuel, batteries)
		public float energyResource
		{
			get { return m_pEnergyResource; }
		}

		// logic seconds on a lit campfire, 0 when the item does not cook
		public float cookingTime
		{
			get { return m_pCookingTime; }
		}

		/// <summary>
		/// Cookability follows the cooked item, not cookingTime: an item with cooking_time 30 but
		/// no cooked_item is not cookable, while one with a cooked item and cooking_time 0 is.
		/// </summary>
		public bool isCookable
		{
			get { return m_pCookedItem != null; }
		}

		public ItemInfo cookedItem
		{
			get { return m_pCookedItem; }
		}

		public Texture atlas
		{
			get { return m_pAtlas; }
			set { m_pAtlas = value; }
		}

		public Rect atlasCoords
		{
			get { return m_pAtlasCoords; }
			set { m_pAtlasCoords = value; }
		}
	}

	public class WeaponItemInfo : ItemInfo
	{
		protected int m_pWeaponType;
		protected int m_pWeaponClass;
		protected float m_pAttackRate;
		protected float m_pAccuracy;
		protected float m_pDamage;
		protected float m_pRange;
		protected bool m_pMultiBullets;
		protected int m_pMultiBulletsCount;
		protected float m_pPushBodyForce;
		protected int m_pAmmoCapacity;
		protected float m_pReloadTime;
		protected float m_pBulletSpeed;
		protected int m_pAmmoId;
		protected int m_pBulletId;
		protected AmmoItemInfo m_pAmmoInfo;
		/// <summary>
		/// Ids are kept next to the infos they resolve to; the infos are null until Prepare.
		/// </summary>
		protected BulletInfo m_pBulletInfo;

		public WeaponItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			// weapon_type falls back to 1, so a weapon whose data leaves it out counts as melee
			// through isMelee; multi_bullets_count is read (default 1) whether or not
			// multi_bullets is set.
			m_pWeaponType = parameters.GetValue<int>("weapon_type", 1);
			m_pWeaponClass = parameters.GetValue<int>("weapon_class", 0);
			m_pAttackRate = parameters.GetValue<float>("attack_rate", 1.0f);
			m_pAccuracy = parameters.GetValue<float>("accuracy", 1.0f);
			m_pDamage = parameters.GetValue<float>("damage", 0.0f);
			m_pRange = parameters.GetValue<float>("range", 0.0f);
			m_pMultiBullets = parameters.GetValue<bool>("multi_bullets", false);
			m_pMultiBulletsCount = parameters.GetValue<int>("multi_bullets_count", 1);
			m_pPushBodyForce = parameters.GetValue<float>("push_body_force", 0.0f);
			m_pAmmoCapacity = parameters.GetValue<int>("ammo_capacity", 0);
			m_pReloadTime = parameters.GetValue<float>("reload_time", 0.0f);
			m_pBulletSpeed = parameters.GetValue<float>("bullet_speed", 0.0f);
			m_pAmmoId = parameters.GetValue<int>("ammo", -1);
			m_pBulletId = parameters.GetValue<int>("bullet", -1);
		}

		public override void Prepare()
		{
			base.Prepare();
			// as makes the ammo null when the id names an item that is not an AmmoItemInfo. The
			// bullet id goes through the bullet lookup, separate from item lookups.
			m_pAmmoInfo = m_pAmmoId < 0 ? null : InfoManager.GetItemInfo(m_pAmmoId) as AmmoItemInfo;
			m_pBulletInfo = m_pBulletId >= 0 ? InfoManager.GetBulletInfo(m_pBulletId) : null;
		}

		// 1 melee, 2 pistol, 3 short rifle, 5 shotgun, 6 throwable (animator tags)
		public int weaponType { get { return m_pWeaponType; } }
		// 0 firearm
		public int weaponClass { get { return m_pWeaponClass; } }
		/// <summary>
		/// True only for weapon_type 1; any other number, including ones not in the list above,
		/// counts as not melee.
		/// </summary>
		public bool isMelee { get { return m_pWeaponType == 1; } }
		public float attackRate { get { return m_pAttackRate; } }
		public float accuracy { get { return m_pAccuracy; } }
		public float damage { get { return m_pDamage; } }
		public float range { get { return m_pRange; } }
		public bool multiBullets { get { return m_pMultiBullets; } }
		public int multiBulletsCount { get { return m_pMultiBulletsCount; } }
		public float pushBodyForce { get { return m_pPushBodyForce; } }
		public int ammoCapacity { get { return m_pAmmoCapacity; } }
		public float reloadTime { get { return m_pReloadTime; } }
		public float bulletSpeed { get { return m_pBulletSpeed; } }
		public AmmoItemInfo ammoInfo { get { return m_pAmmoInfo; } }

		// the weapon's own bullet (AI weapons), else the bullet of its ammo
		public BulletInfo bulletInfo
		{
			// Worked out on each read rather than stored, so the ammo's bullet is found whether
			// the ammo's Prepare ran before or after this weapon's, as long as it ran before the
			// read. Example: bullet -1 and ammo whose bullet is 12 gives bullet 12's info; a
			// weapon's own bullet wins over its ammo's.
			get { return m_pBulletInfo != null ? m_pBulletInfo : (m_pAmmoInfo != null ? m_pAmmoInfo.bulletInfo : null); }
		}
	}

	public class AmmoItemInfo : ItemInfo
	{
		protected int m_pBulletId;
		protected BulletInfo m_pBulletInfo;

		public AmmoItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pBulletId = parameters.GetValue<int>("bullet", -1);
		}

		public override void Prepare()
		{
			base.Prepare();
			// Unlike the weapon's, the ammo's bullet is stored once here, so bulletInfo is null
			// until Prepare.
			m_pBulletInfo = m_pBulletId < 0 ? null : InfoManager.GetBulletInfo(m_pBulletId);
		}

		public BulletInfo bulletInfo { get { return m_pBulletInfo; } }
	}

	public class ArmorItemInfo : ItemInfo
	{
		protected float m_pDefence;
		protected float m_pTemperatureBonus;

		public ArmorItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pDefence = parameters.GetValue<float>("defence", 0.0f);
			m_pTemperatureBonus = parameters.GetValue<float>("temperature_bonus", 0.0f);
		}

		public float defence { get { return m_pDefence; } }
		public float temperatureBonus { get { return m_pTemperatureBonus; } }
	}

	public class BagItemInfo : ItemInfo
	{
		protected int m_pCarriedWeight;

		public BagItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pCarriedWeight = parameters.GetValue<int>("carried_weight", 0);
		}

		// grams the bag adds to what its owner can carry
		public int carriedWeight { get { return m_pCarriedWeight; } }
	}

	/// <summary>
	/// How a usable item is used: on its user (eat, bandage) or set up on the ground (campfire, radio).
	/// </summary>
	public enum UsageType
	{
		OnSelf		= 0,
		OnTarget	= 1,
	}

	/// <summary>
	/// A consumable: its effect on the user's conditions, or the entity it is set up as (transform_on_use).
	/// </summary>
	public class UsableItemInfo : ItemInfo
	{
		/// <summary>
		/// These aliases of Kind values are the values usable_type takes; Supplies is also the
		/// fallback when usable_type is missing.
		/// </summary>
		public const int Supplies	= Kind.USABLE_SUPPLIES;
		public const int Med		= Kind.USABLE_MED;
		public const int Campfire	= Kind.USABLE_CAMPFIRE;
		public const int Radio		= Kind.USABLE_RADIO;

		protected int m_pUsableType;
		protected UsageType m_pUsageType;
		protected float m_pHealth;
		protected float m_pBleeding;
		protected float m_pTemperature;
		protected float m_pBurns;
		protected float m_pFractures;
		protected float m_pHunger;
		protected float m_pDehydration;
		protected float m_pFatigue;

		public UsableItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pUsableType = parameters.GetValue<int>("usable_type", Supplies);
			// The int is cast to UsageType without a range check, so a number other than 0 or 1
			// yields an unnamed enum value.
			m_pUsageType = (UsageType)parameters.GetValue<int>("usage_type", (int)UsageType.OnSelf);
			// Condition changes default to 0, so a consumable changes only the conditions its data
			// names.
			m_pHealth = parameters.GetValue<float>("health", 0.0f);
			m_pBleeding = parameters.GetValue<float>("bleeding", 0.0f);
			m_pTemperature = parameters.GetValue<float>("temperature", 0.0f);
			m_pBurns = parameters.GetValue<float>("burns", 0.0f);
			m_pFractures = parameters.GetValue<float>("fractures", 0.0f);
			m_pHunger = parameters.GetValue<float>("hunger", 0.0f);
			m_pDehydration = parameters.GetValue<float>("dehydration", 0.0f);
			m_pFatigue = parameters.GetValue<float>("fatigue", 0.0f);
		}

		public int usableType { get { return m_pUsableType; } }
		public UsageType usageType { get { return m_pUsageType; } }

		// changes of the user's state when consumed
		public float health { get { return m_pHealth; } }
		public float bleeding { get { return m_pBleeding; } }
		public float temperature { get { return m_pTemperature; } }
		public float burns { get { return m_pBurns; } }
		public float fractures { get { return m_pFractures; } }
		public float hunger { get { return m_pHunger; } }
		public float dehydration { get { return m_pDehydration; } }
		public float fatigue { get { return m_pFatigue; } }
	}

	/// <summary>
	/// This and the subclasses down to UniqueItemInfo add no parameters; they differ from their
	/// base only in type.
	/// </summary>
	public class SuppliesItemInfo : UsableItemInfo
	{
		public SuppliesItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class MedItemInfo : UsableItemInfo
	{
		public MedItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class CampfireItemInfo : UsableItemInfo
	{
		public CampfireItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class RadioItemInfo : UsableItemInfo
	{
		public RadioItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class MiscItemInfo : ItemInfo
	{
		public MiscItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	public class UniqueItemInfo : ItemInfo
	{
		public UniqueItemInfo(int id, ValueDictionary parameters) : base(id, parameters) { }
	}

	/// <summary>
	/// Gadget kinds ("gadget_type").
	/// </summary>
	public static class GadgetType
	{
		public const int Flashlight = Kind.GADGET_FLASHLIGHT;
	}

	public class GadgetItemInfo : ItemInfo
	{
		/// <summary>
		/// Alias of GadgetType.Flashlight, so gadgetType can be compared with either name.
		/// </summary>
		public const int Flashlight = GadgetType.Flashlight;

		protected int m_pGadgetType;

		public GadgetItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			// gadget_type falls back to 0 and comes only from data, not from the class, so a
			// FlashlightItemInfo reports whatever its data holds.
			m_pGadgetType = parameters.GetValue<int>("gadget_type", 0);
		}

		public int gadgetType { get { return m_pGadgetType; } }
	}

	public class FlashlightItemInfo : GadgetItemInfo
	{
		protected float m_pEnergyConsumptionTime;

		public FlashlightItemInfo(int id, ValueDictionary parameters) : base(id, parameters)
		{
			m_pEnergyConsumptionTime = parameters.GetValue<float>("energy_consumption_time", 0.0f);
		}

		// logic seconds one energy unit lasts while the light is on
		public float energyConsumptionTime { get { return m_pEnergyConsumptionTime; } }
	}
}
