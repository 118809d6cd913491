/*
 * Loads the game's static definition data from JSON resources once, when the first instance of the
 * component wakes, and serves it through static lookups that all read the single registered
 * instance. Awake registers that instance and runs Init. Init fills the object, crafting, audio,
 * material, random-item, world and default tables in a fixed order, then ends with a
 * late-preparation pass over items, props and characters. Numeric object ids carry their category:
 * arithmetic on Kind constants decides whether an id is a simple object and which table or prefab
 * cache it belongs to. Prefabs, sounds, textures and materials are loaded on demand through
 * per-category caches keyed by resource path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato {
[AddComponentMenu("Sample Games/Managers/Info Manager")]
public sealed class InfoManager : Manager {

	// properties --------------------------------------------------------------
	public static InfoManager instance { get { return s_instance; } }
	/// <summary>
	/// Like every static accessor here, this dereferences s_instance, so it may only be used after
	/// the first instance's Awake has run; earlier access throws a NullReferenceException.
	/// </summary>
	public static Dictionary<int, BulletInfo> bulletsInfo { get { return s_instance.m_pBullets; } }
	public static Dictionary<int, EffectInfo> impactsInfo { get { return s_instance.m_pImpacts; } }
	public static Dictionary<int, EffectInfo> muzzlesInfo { get { return s_instance.m_pMuzzles; } }
	public static WorldInfo worldInfo { get { return s_instance.m_pWorldInfo; } }
	public override int type { get { return Types.InfoManager; } }

	// singletone
	private static InfoManager s_instance = null;

	// global atlas
	private Texture2D m_pItemIcons;

	// world info
	private WorldInfo m_pWorldInfo;

	// defaults
	private ValueDictionary m_pPlayerDefaults;

	// new structures
	private Dictionary<int, ItemRandomScheme> m_pItemRandomSchemes = new Dictionary<int, ItemRandomScheme>();
	private Dictionary<int, ItemRandomElement> m_pItemRandomElements = new Dictionary<int, ItemRandomElement>();
	private Dictionary<int, ItemRandomSchemeSelector> m_pItemRandomSchemeSelectors = new Dictionary<int, ItemRandomSchemeSelector>();
	private Dictionary<int, ItemInfo> m_pItems = new Dictionary<int, ItemInfo>();
	private Dictionary<int, ChrInfo> m_pChrs = new Dictionary<int, ChrInfo>();
	private Dictionary<int, BulletInfo> m_pBullets = new Dictionary<int, BulletInfo>();
	private Dictionary<int, PropsInfo> m_pProps = new Dictionary<int, PropsInfo>();
	private Dictionary<int, VehicleInfo> m_pVehicles = new Dictionary<int, VehicleInfo>();
	private Dictionary<int, BaseEntityInfo> m_pBaseEntities = new Dictionary<int, BaseEntityInfo>();
	private Dictionary<int, DoorInfo> m_pDoors = new Dictionary<int, DoorInfo>();
	/// <summary>
	/// Ten buckets for simple objects, indexed by GetObjectType(id), which for ids below Kind.BEGIN
	/// is id / Kind.TYPE_SIMPLE; an id whose quotient falls outside 0..9 throws
	/// IndexOutOfRangeException on load or lookup.
	/// </summary>
	private Dictionary<int, ObjectInfo>[] m_pSimpleObjects = new Dictionary<int, ObjectInfo>[] {
		new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(),
		new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(), new Dictionary<int, ObjectInfo>(),
	};
	private Dictionary<int, EffectInfo> m_pImpacts = new Dictionary<int, EffectInfo>();
	private Dictionary<int, EffectInfo> m_pMuzzles = new Dictionary<int, EffectInfo>();

	// cache prefabs
	private ObjectInfoPrefabCache m_pBaseEntitiesPrefabs = new ObjectInfoPrefabCache();
	private ObjectInfoPrefabCache m_pItemsPrefabs = new ObjectInfoPrefabCache();
	private ObjectInfoPrefabCache m_pChrsPrefabs = new ObjectInfoPrefabCache();
	private ObjectInfoPrefabCache m_pBulletsPrefabs = new ObjectInfoPrefabCache();
	private ObjectInfoPrefabCache m_pPropsPrefabs = new ObjectInfoPrefabCache();
	private ObjectInfoPrefabCache m_pVehiclesPrefabs = new ObjectInfoPrefabCache();
	/// <summary>
	/// Parallel to m_pSimpleObjects: the same index formula picks the prefab cache, so an info's
	/// prefab bucket matches the bucket its definition was stored in.
	/// </summary>
	private ObjectInfoPrefabCache[] m_pSimpleObjectsPrefabs = new ObjectInfoPrefabCache[] {
		new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(),
		new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(), new ObjectInfoPrefabCache(),
	};
	private PrefabCache m_pPrefabs = new PrefabCache();

	// audio
	private AudioCache m_pMusicCache = new AudioCache();
	private AudioCache m_pSoundCache = new AudioCache();

	// materials
	private Dictionary<int, string> m_pDoorMaterials = new Dictionary<int, string>(16);
	private MaterialCache m_pDoorMaterialsCache = new MaterialCache();

	private Dictionary<MaterialType, MaterialInfo> m_pMaterials = new Dictionary<MaterialType, MaterialInfo>(16);
	/// <summary>
	/// Reverse index from a collider's physic material to the same MaterialInfo stored in
	/// m_pMaterials; both are filled together in InitMaterials.
	/// </summary>
	private Dictionary<PhysicMaterial, MaterialInfo> m_pPhysicMaterials = new Dictionary<PhysicMaterial, MaterialInfo>(16);
	private PhysicMaterialCache m_pPhysicMaterialCache = new PhysicMaterialCache();
	private AudioCache m_pMaterialsSoundCache = new AudioCache();

	/// <summary>
	/// Each audio group pairs a name-keyed table with its own cache, which InitAudioItems hands to
	/// every AudioItemInfo of that group.
	/// </summary>
	private Dictionary<string, AudioItemInfo> m_pAudioActions = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioActionsCache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioUI = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioUICache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioDoors = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioDoorsCache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioActivations = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioActivationsCache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioEnemies = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioEnemiesCache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioWeapons = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioWeaponsCache = new AudioCache();
	private Dictionary<string, AudioItemInfo> m_pAudioImpacts = new Dictionary<string, AudioItemInfo>();
	private AudioCache m_pAudioImpactsCache = new AudioCache();
	
	// crafting
	private Dictionary<int, CraftingCategory> m_pCraftingCategories = new Dictionary<int, CraftingCategory>();
	/// <summary>
	/// The lists are copies of the dictionary values taken once after loading, so the list view and
	/// the keyed view hold the same objects.
	/// </summary>
	private List<CraftingCategory> m_pCraftingCategoriesList = new List<CraftingCategory>();
	private Dictionary<int, CraftingRecipe> m_pCraftingRecipes = new Dictionary<int, CraftingRecipe>();
	private List<CraftingRecipe> m_pCraftingRecipesList = new List<CraftingRecipe>();

	// skills
	private Dictionary<string, SkillInfo> m_pSkills = new Dictionary<string, SkillInfo>();

	// strings
	private Dictionary<string, string> m_pStrings = new Dictionary<string, string>();

	// manual
	private TextureCache m_pHintsTexturesCache = new TextureCache();
	private Dictionary<string, string> m_pHints = new Dictionary<string, string>();
	
	// item>>
	
	public static MaterialInfo GetMaterialInfo(MaterialType type) { 
		return s_instance.m_pMaterials.TryGetValue(type);
	}

	/// <summary>
	/// Resolves the material for a hit surface. A null physic material and one absent from the
	/// reverse index both fall back to the MaterialType.Default entry. That entry exists only if
	/// some loaded physic material declared that type.
	/// </summary>
	public static MaterialInfo GetMaterialInfo(PhysicMaterial physicMaterial) { 
		if (physicMaterial == null) {
			return GetMaterialInfo(MaterialType.Default);
		}
		MaterialInfo info = s_instance.m_pPhysicMaterials.TryGetValue(physicMaterial);
		if (info == null) {
			info = GetMaterialInfo(MaterialType.Default);
		}
		return info;
	}

	/// <summary>
	/// Returns a fresh array of the current item infos in dictionary enumeration order; changing
	/// the array does not change the table.
	/// </summary>
	public static ItemInfo[] ItemsToArray()
	{
		var items = new ItemInfo[s_instance.m_pItems.Count];
		s_instance.m_pItems.Values.CopyTo(items, 0);
		return items;
	}

	public static Texture2D[] ItemsAtlases()
	{
		// Only one atlas is ever built, so the array always has a single element.
		return new[] { s_instance.m_pItemIcons, };
	}
	
	public static bool IsSimpleObject(int id)
	{
		// Ids below Kind.BEGIN are simple objects stored in m_pSimpleObjects; every other id is an
		// entity held in the typed tables.
		return id < Kind.BEGIN;
	}
	
	public static int GetObjectType(int id)
	{
		// Simple ids are grouped in runs of Kind.TYPE_SIMPLE ids and entity ids in blocks of
		// Kind.TYPE ids. For example, an entity id of 2 * Kind.TYPE + r, with r below Kind.TYPE,
		// yields type 2.
		if (id < Kind.BEGIN) {
			return id / Kind.TYPE_SIMPLE;
		}
		return id / Kind.TYPE;
	}
	
	public static int GetObjectSubType(int id)
	{
		// The subtype comes from the position inside a Kind.BEGIN block. For id = n * Kind.BEGIN +
		// k * Kind.SUBTYPE + r, with r below Kind.SUBTYPE and the part after n * Kind.BEGIN below
		// Kind.BEGIN, the result is k.
		id %= Kind.BEGIN;
		return id / Kind.SUBTYPE;
	}
	
	public static int GetStartIdByObjectType(int type)
	{
		// Multiplies by Kind.BEGIN, while GetObjectType divides entity ids by Kind.TYPE, so
		// passing the result back through GetObjectType returns type only when those two constants
		// are equal.
		return type * Kind.BEGIN;
	}
	
	public static ItemRandomElement GetItemRandomElement(int id)
	{
		return s_instance.m_pItemRandomElements.TryGetValue(id);
	}

	public static ItemRandomScheme GetItemRandomScheme(int id)
	{
		return s_instance.m_pItemRandomSchemes.TryGetValue(id);
	}

	public static ItemRandomSchemeSelector GetItemRandomSchemeSelector(int id)
	{
		return s_instance.m_pItemRandomSchemeSelectors.TryGetValue(id);
	}
	
	// crafting>>
	
	public static CraftingRecipe GetCraftingRecipe(int id)
	{
		return s_instance.m_pCraftingRecipes.TryGetValue(id);
	}

	public static List<CraftingRecipe> GetCraftingRecipes()
	{
		// Hands out the shared list itself, not a copy; adding or removing entries changes what
		// every later caller sees.
		return s_instance.m_pCraftingRecipesList;
	}

	public static List<CraftingRecipe> GetCraftingRecipes(int category)
	{
		// Builds a new list on every call by scanning all recipes in list order; an unknown
		// category gives an empty list, never null.
		List<CraftingRecipe> list = new List<CraftingRecipe>();
		for (int i = 0; i < s_instance.m_pCraftingRecipesList.Count; ++i) {
			if (category == s_instance.m_pCraftingRecipesList[i].categoryId) {
				list.Add(s_instance.m_pCraftingRecipesList[i]);
			}
		}
		return list;
	}

	public static List<CraftingCategory> GetCraftingCategories()
	{
		// Returns the shared list itself, not a copy.
		return s_instance.m_pCraftingCategoriesList;
	}

	public static CraftingCategory GetCraftingCategory(int category)
	{
		CraftingCategory categoryInfo = null;
		// The out overload leaves categoryInfo null when the category is unknown.
		s_instance.m_pCraftingCategories.TryGetValue(category, out categoryInfo);
		return categoryInfo;
	}
	
	// item<<
	
	public static ObjectInfo GetInfo(int id)
	{
		ObjectInfo info = null;
		// Dispatches on the category encoded in the id, so an entry is found only if the "type"
		// and "sub_type" fields it was loaded with agree with its id. Characters and enemies share
		// m_pChrs, and doors are kept apart from other base entities. An effect with neither the
		// impact nor the muzzle subtype, or an unlisted type, yields null.
		int type = InfoManager.GetObjectType(id);
		if (id < Kind.BEGIN) {
			info = InfoManager.GetSimpleInfo(id);
		} else {
			int subtype = InfoManager.GetObjectSubType(id);
			switch (type) {
				case Kind.CHR:
					info = InfoManager.GetChrInfo(id);
					break;
				case Kind.EFFECT:
					switch (subtype) {
						case Kind.IMPACT:
							info = InfoManager.GetImpactInfo(id);
							break;
						case Kind.MUZZLE:
							info = InfoManager.GetMuzzleInfo(id);
							break;
					}
					break;
				case Kind.VEHICLE:
					info = InfoManager.GetVehicleInfo(id);
					break;
				case Kind.ENEMY:
					info = InfoManager.GetChrInfo(id);
					break;
				case Kind.BULLET:
					info = InfoManager.GetBulletInfo(id);
					break;
				case Kind.INTERACTIVE:
					info = InfoManager.GetPropsInfo(id);
					break;
				case Kind.ITEM:
					info = InfoManager.GetItemInfo(id);
					break;
				case Kind.BASE_ENTITY:
					switch (subtype) {
						case Kind.DOOR:
							info = InfoManager.GetDoorInfo(id);
							break;
						default:
							info = InfoManager.GetBaseEntityInfo(id);
							break;
					}
					break;
			}
			return info;
		}
		
		return info;
	}

	public static ObjectInfo GetSimpleInfo(int id)
	{
		ObjectInfo info = null;
		// The bucket comes from GetObjectType, so only ids below Kind.BEGIN belong here; GetInfo
		// checks that before calling.
		int type = GetObjectType(id);
		s_instance.m_pSimpleObjects[type].TryGetValue(id, out info);
		return info;
	}
	
	public static BaseEntityInfo GetBaseEntityInfo(int id)
	{
		return s_instance.m_pBaseEntities.TryGetValue(id);
	}
	
	public static DoorInfo GetDoorInfo(int id)
	{
		return s_instance.m_pDoors.TryGetValue(id);
	}
	
	public static SkillInfo GetSkill(string id)
	{
		// Uses the indexer, so an unknown skill id throws KeyNotFoundException, unlike the
		// TryGetValue lookups around it.
		return s_instance.m_pSkills[id];
	}
	
	public static EffectInfo GetImpactInfo(int id)
	{
		return s_instance.m_pImpacts.TryGetValue(id);
	}
	
	public static EffectInfo GetMuzzleInfo(int id)
	{
		return s_instance.m_pMuzzles.TryGetValue(id);
	}
	
	public static ItemInfo GetItemInfo(int id)
	{
		return s_instance.m_pItems.TryGetValue(id);
	}
	
	public static ChrInfo GetChrInfo(int id)
	{
		return s_instance.m_pChrs.TryGetValue(id);
	}
	
	public static VehicleInfo GetVehicleInfo(int id)
	{
		return s_instance.m_pVehicles.TryGetValue(id);
	}
	
	public static PropsInfo GetPropsInfo(int id)
	{
		return s_instance.m_pProps.TryGetValue(id);
	}
	
	public static BulletInfo GetBulletInfo(int id)
	{
		return s_instance.m_pBullets.TryGetValue(id);
	}
	
	public static AudioItemInfo GetEnemyAudioInfo(string name)
	{
		return s_instance.m_pAudioEnemies.TryGetValue(name);
	}

	public static AudioItemInfo GetDoorAudioInfo(string name)
	{
		return s_instance.m_pAudioDoors.TryGetValue(name);
	}
	
	public static AudioItemInfo GetWeaponAudioInfo(string name)
	{
		return s_instance.m_pAudioWeapons.TryGetValue(name);
	}
	
	public static AudioItemInfo GetImpactAudioInfo(string name)
	{
		return s_instance.m_pAudioImpacts.TryGetValue(name);
	}
	
	public static AudioItemInfo GetActionAudioInfo(string name)
	{
		return s_instance.m_pAudioActions.TryGetValue(name);
	}
	
	public static AudioItemInfo GetUIAudioInfo(string name)
	{
		return s_instance.m_pAudioUI.TryGetValue(name);
	}

	public static AudioItemInfo GetActivationAudioInfo(string name)
	{
		return s_instance.m_pAudioActivations.TryGetValue(name);
	}

	// strings

	public static string GetString(string id)
	{
		return s_instance.m_pStrings.TryGetValue(id);
	}
	
	// manual

	public static string GetHint(string id)
	{
		return s_instance.m_pHints.TryGetValue(id);
	}

	public static Texture GetHintTexture(string resourcePath)
	{
		// Goes through GetResourceCacheItem, so an empty path returns null without touching the
		// cache.
		return GetResourceCacheItem(s_instance.m_pHintsTexturesCache, resourcePath);
	}

	public static Transform GetSimplePrefab(ObjectInfo info)
	{
		// Each category getter returns null for a null info; otherwise that category's cache
		// resolves the prefab from the info.
		if (info == null) return null;
		int type = GetObjectType(info.id);
		return s_instance.m_pSimpleObjectsPrefabs[type].Get(info);
	}

	public static Transform GetBaseEntityPrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pBaseEntitiesPrefabs.Get(info);
	}

	public static Transform GetItemPrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pItemsPrefabs.Get(info);
	}

	public static Transform GetChrPrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pChrsPrefabs.Get(info);
	}

	public static Transform GetBulletPrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pBulletsPrefabs.Get(info);
	}

	public static Transform GetPropPrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pPropsPrefabs.Get(info);
	}

	public static Transform GetVehiclePrefab(ObjectInfo info)
	{
		if (info == null) return null;
		return s_instance.m_pVehiclesPrefabs.Get(info);
	}

	public static Transform GetPrefab(ObjectInfo info)
	{
		// Reads info.id before any check, so info must be non-null here, unlike in the category
		// getters. Simple ids use their bucket cache, and effects share the base-entity cache.
		// Characters, BaseEntity.Npc and enemies share the character cache, and any other type
		// returns null.
		int type = GetObjectType(info.id);
		if (info.id < Kind.BEGIN) {
			return GetSimplePrefab(info);
		}
		switch (type) {
			case Kind.EFFECT:
			case Kind.BASE_ENTITY:
				return GetBaseEntityPrefab(info);
			case Kind.INTERACTIVE:
				return GetPropPrefab(info);
			case Kind.VEHICLE:
				return GetVehiclePrefab(info);
			case Kind.CHR:
			case BaseEntity.Npc:
				return GetChrPrefab(info);
			case Kind.ENEMY:
				return GetChrPrefab(info);
			case Kind.ITEM:
				return GetItemPrefab(info);
			case Kind.BULLET:
				return GetBulletPrefab(info);
		}
		return null;
	}

	public static Material GetDoorMaterial(int id)
	{
		// The id must exist in m_pDoorMaterials, because the indexer throws KeyNotFoundException
		// for an unknown id before the cache is asked.
		return GetResourceCacheItem(s_instance.m_pDoorMaterialsCache, s_instance.m_pDoorMaterials[id]);
	}

	public static Material GetDoorMaterial(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pDoorMaterialsCache, resourcePath);
	}

	public static Transform GetPrefab(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pPrefabs, resourcePath);
	}

	// local audio

	public static AudioClip GetMusic(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pMusicCache, resourcePath);
	}

	public static AudioClip GetSound(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pSoundCache, resourcePath);
	}

	public static AudioClip GetMaterialsSound(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pMaterialsSoundCache, resourcePath);
	}

	public static PhysicMaterial GetPhysicMaterial(string resourcePath)
	{
		return GetResourceCacheItem(s_instance.m_pPhysicMaterialCache, resourcePath);
	}

	public static ValueDictionary GetPlayerDefaults(int id)
	{
		var value = Value.invalid;
		// A missing id leaves value at Value.invalid, and an invalid value comes back as null
		// rather than as an empty dictionary.
		s_instance.m_pPlayerDefaults.TryGetValue(id.ToString(), out value);
		return value.isValid ? value.ToDictionary() : null;
	}

	// private>>

	// init-------------------------------------------------------------------------
	protected override void Awake() {

		// if any other instance - destroy this
		if (s_instance != null) {
			// Destroy(this) removes only this component, not its GameObject. Returning here skips
			// base.Awake and Init, so the registered instance's tables stay as they are.
			Destroy(this);
			return;
		}

		// call overriden awake
		base.Awake();

		// register instance
		s_instance = this;

		// init
		Init();
	}
	
	

	/// <summary>
	/// Runs every loader in sequence, with LateInit last so that its pass starts only after all
	/// tables, the world info and the defaults are filled. A missing resource, bad cast or
	/// unparsable key throws and stops the sequence at that step, leaving later fields at their
	/// initial values. The result is always true, and Awake ignores it.
	/// </summary>
	private bool Init() {

		InitStrings();
		InitHints();
		InitSkills();
		InitObjectsInfo();		
		InitCraftInfo();
		InitAudioItems();
		InitMaterials();
		InitItemRandom();
		InitWorldInfo();
		InitDefaults();
		LateInit();
		
		// inited!
		return true;
	}
	
	private void InitDefaults()
	{
		// Both casts assume the resource parses to an object that holds a "player" object.
		var dictionary = (ValueDictionary)JSON.LoadResource("defaults");
		m_pPlayerDefaults = (ValueDictionary)dictionary["player"];
	}
	
	private void InitStrings()
	{
		var dictionary = (ValueDictionary)JSON.LoadResource("strings");
		// Replaces the field's initial empty dictionary with one built from the resource, so
		// lookups see only the loaded keys.
		m_pStrings = dictionary.ToDictionary<string>();
	}
	
	private void InitHints()
	{
		var dictionary = (ValueDictionary)JSON.LoadResource("manual/hints");
		m_pHints = dictionary.ToDictionary<string>();
	}
	
	private void InitItemRandom()
	{
		var dictionary = (ValueDictionary)JSON.LoadResource("random_items");
		var d = (ValueDictionary)dictionary["items"];
		foreach (string key in d.Keys) {
			// Keys must be decimal integers, since int.Parse throws FormatException otherwise.
			// Elements, schemes and selectors are each stored under their parsed id. Keys such as
			// "7" and "07" both land on 7, and the later one overwrites the earlier.
			int id = int.Parse(key);
			m_pItemRandomElements[id] = new ItemRandomElement(id, d[key]);
		}
		d = (ValueDictionary)dictionary["schemes"];
		foreach (string key in d.Keys) {
			int id = int.Parse(key);
			m_pItemRandomSchemes[int.Parse(key)] = new ItemRandomScheme(id, d[key]);
		}
		d = (ValueDictionary)dictionary["scheme_selectors"];
		foreach (string key in d.Keys) {
			int id = int.Parse(key);
			m_pItemRandomSchemeSelectors[int.Parse(key)] = new ItemRandomSchemeSelector(id, d[key]);
		}
	}

	// init audio

	private void InitAudioItems()
	{
		var list = (ValueDictionary)JSON.LoadResource("audio_items");
		var d = (ValueDictionary)list["actions"];
		foreach (string id in d.Keys) {
			// Each info receives its group's cache, which is the same cache object for every entry
			// of that group.
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioActionsCache);
			m_pAudioActions[id] = item;
		}
		d = (ValueDictionary)list["ui"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioUICache);
			m_pAudioUI[id] = item;
		}
		d = (ValueDictionary)list["doors"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioDoorsCache);
			m_pAudioDoors[id] = item;
		}
		d = (ValueDictionary)list["weapons"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioWeaponsCache);
			m_pAudioWeapons[id] = item;
		}
		d = (ValueDictionary)list["impacts"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioImpactsCache);
			m_pAudioImpacts[id] = item;
		}
		d = (ValueDictionary)list["activations"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioActivationsCache);
			m_pAudioActivations[id] = item;
		}
		d = (ValueDictionary)list["enemies"];
		foreach (string id in d.Keys) {
			AudioItemInfo item = new AudioItemInfo(id, (ValueDictionary)d[id], m_pAudioEnemiesCache);
			m_pAudioEnemies[id] = item;
		}
	}

	private void InitMaterials()
	{
		var list = (ValueDictionary)JSON.LoadResource("materials");
		var tmp = (ValueDictionary)list["physic_materials"];
		foreach (Value vl in tmp.Values) {
			// -3 marks entries without a material_type, and those are skipped. For a repeated
			// type, the first enumerated entry wins because later ones fail the ContainsKey check.
			int materialId = vl.GetValue<int>("material_type", -3);
			if (materialId != -3 && !m_pMaterials.ContainsKey((MaterialType)materialId)) {
				MaterialInfo material = new MaterialInfo(vl);
				m_pMaterials[material.type] = material;
				// The same MaterialInfo is stored under both keys, so
				// GetMaterialInfo(PhysicMaterial) can map a collider's material back to its
				// type-level data.
				m_pPhysicMaterials[material.physicMaterial] = material;
			}
		}
		var d2 = (ValueDictionary)list["door_materials"];
		foreach (string key in d2.Keys) {
			int doorMaterialId = int.Parse(key);
			// Only the resource path is stored; GetDoorMaterial loads the material through the
			// cache on first request.
			m_pDoorMaterials[doorMaterialId] = (string)d2[key];
		}
	}
	
	private void InitWorldInfo()
	{
		// init world and load all files from world
		m_pWorldInfo = new WorldInfo(JSON.LoadResource("world/world"));
		// Prepare runs right after construction, before the defaults are loaded and before
		// LateInit.
		m_pWorldInfo.Prepare();
	}

	private void InitCraftInfo()
	{
		var list = (ValueDictionary)JSON.LoadResource("crafting");
		var d = (ValueDictionary)list["recipes"];
		foreach (string key in d.Keys) {
			int id = int.Parse(key);
			// Add throws ArgumentException on a repeated id, unlike the indexer assignments used
			// by the other loaders.
			m_pCraftingRecipes.Add(id, new CraftingRecipe(id, (ValueDictionary)d[key]));
		}
		m_pCraftingRecipesList = new List<CraftingRecipe>(m_pCraftingRecipes.Values);
		d = (ValueDictionary)list["categories"];
		foreach (string key in d.Keys) {
			int id = int.Parse(key);
			m_pCraftingCategories.Add(id, new CraftingCategory(id, (ValueDictionary)d[key]));
		}
		// Categories are loaded before the recipes' Prepare pass, so Prepare runs with both the
		// recipe and the category tables filled.
		m_pCraftingCategoriesList = new List<CraftingCategory>(m_pCraftingCategories.Values);
		for (int i = 0; i < m_pCraftingRecipesList.Count; ++i) {
			m_pCraftingRecipesList[i].Prepare();
		}
	}

	private void InitSkills()
	{
		var list = (ValueDictionary)JSON.LoadResource("skills");
		foreach (string id in list.Keys) {
			// Add throws ArgumentException on a repeated skill id; each entry must convert to a
			// dictionary.
			m_pSkills.Add(id, new SkillInfo(id, list[id].ToDictionary()));
		}
	}

	private void InitObjectsInfo()
	{
		Value list = JSON.LoadResource("objects");
		
		// objects
		{
			Value l = list["object"];
			ValueDictionary d = l.ToDictionary();
			foreach (string key in d.Keys) {
				Value vl = d[key];
				ValueDictionary d2 = vl.ToDictionary();
				int id = int.Parse(key);
				int type = GetObjectType(id);
				// Simple objects are bucketed by the id itself, not by any field in their data.
				m_pSimpleObjects[type][id] = new ObjectInfo(id, d2);
			}
		}
		// entities
		{
			Value l = list["entity"];
			ValueDictionary d = l.ToDictionary();
			foreach (string key in d.Keys) {
				Value vl = d[key];
				ValueDictionary d2 = vl.ToDictionary();
				int id = int.Parse(key);
				// Entities are routed by their "type" and "sub_type" fields, not by their id, and
				// a missing field reads as -1. Items, interactive props and effects with an
				// unlisted subtype are dropped without notice, as are usable items with an
				// unlisted usable_type. Unlisted enemy, gadget and base-entity subtypes fall back
				// to the general EnemyInfo, GadgetItemInfo and BaseEntityInfo classes.
				int type = d2.GetValue<int>("type", -1);
				int subtype = d2.GetValue<int>("sub_type", -1);
				switch (type) {
					case Kind.ITEM:
						switch (subtype) {
							case Kind.WEAPON:
								m_pItems[id] = new WeaponItemInfo(id, d2);
								break;
							case Kind.AMMO:
								m_pItems[id] = new AmmoItemInfo(id, d2);
								break;
							case Kind.ARMOR:
								m_pItems[id] = new ArmorItemInfo(id, d2);
								break;
							case Kind.BAG:
								m_pItems[id] = new BagItemInfo(id, d2);
								break;
							case Kind.USABLE:
								Value vlUsableType = d2["usable_type"];
								int usableType = vlUsableType.ToInt();
								switch (usableType) {
									case Kind.USABLE_SUPPLIES:
										m_pItems[id] = new SuppliesItemInfo(id, d2);
										break;
									case Kind.USABLE_MED:
										m_pItems[id] = new MedItemInfo(id, d2);
										break;
									case Kind.USABLE_CAMPFIRE:
										m_pItems[id] = new CampfireItemInfo(id, d2);
										break;
									case Kind.USABLE_RADIO:
										m_pItems[id] = new RadioItemInfo(id, d2);
										break;
								}
								break;
							case Kind.MISC:
								m_pItems[id] = new MiscItemInfo(id, d2);
								break;
							case Kind.UNIQUE:
								m_pItems[id] = new UniqueItemInfo(id, d2);
								break;
							case Kind.GADGET:
								int gadgetType = d2["gadget_type"].ToInt();
								switch (gadgetType) {
									case Kind.GADGET_FLASHLIGHT:
										m_pItems[id] = new FlashlightItemInfo(id, d2);
										break;
									default:
										m_pItems[id] = new GadgetItemInfo(id, d2);
										break;
								}
								break;
						}
						break;
					case Kind.CHR:
						// Every entity of the CHR type is loaded as PlayerInfo, whatever its
						// subtype.
						m_pChrs[id] = new PlayerInfo(id, d2);
						break;
					case Kind.ENEMY:
						switch (subtype) {
							case Kind.GAUNT:
								m_pChrs[id] = new GauntInfo(id, d2);
								break;
							case Kind.PIERCER:
								m_pChrs[id] = new PiercerInfo(id, d2);
								break;
							case Kind.JUMPER:
								m_pChrs[id] = new JackalJumperInfo(id, d2);
								break;
							default:
								m_pChrs[id] = new EnemyInfo(id, d2);
								break;
						}
						break;
					case Kind.VEHICLE:
						m_pVehicles[id] = new VehicleInfo(id, d2);
						break;
					case Kind.BULLET:
						m_pBullets[id] = new BulletInfo(id, d2);
						break;
					case Kind.INTERACTIVE:
						switch (subtype) {
							case Kind.RESTING_PLACE:
								m_pProps[id] = new RestingPlaceInfo(id, d2);	
								break;
							case Kind.HIDDEN_PLACE:
								m_pProps[id] = new HiddenPlaceInfo(id, d2);
								break;
							case Kind.CONTAINER:
								m_pProps[id] = new ContainerInfo(id, d2);
								break;
							case Kind.CAMPFIRE:
								m_pProps[id] = new CampfireInfo(id, d2);
								break;
							case Kind.RADIO:
								m_pProps[id] = new RadioInfo(id, d2);
								break;
						}
						break;
					case Kind.BASE_ENTITY:
						switch (subtype) {
							case Kind.DOOR:
								m_pDoors[id] = new DoorInfo(id, d2);
								break;
							default:
								m_pBaseEntities[id] = new BaseEntityInfo(id, d2);
								break;
						}
						break;
					case Kind.EFFECT:
						switch (subtype) {
							case Kind.IMPACT:	
								m_pImpacts[id] = new EffectInfo(id, d2);
								break;
							case Kind.MUZZLE:
								m_pMuzzles[id] = new EffectInfo(id, d2);
								break;
						}
						break;
				}
			}
			// prepare props and chrs
			foreach (int id in m_pProps.Keys) {
				// Props and characters are prepared only after all entities are loaded, so Prepare
				// runs with the entity tables complete; items are prepared in the atlas pass
				// below.
				m_pProps[id].Prepare();
			}
			foreach (int id in m_pChrs.Keys) {
				m_pChrs[id].Prepare();
			}
			
			// merge icons into atlas for GUI
			m_pItemIcons = new Texture2D(4096, 4096, TextureFormat.DXT5, false);

			var listInfos = new List<ItemInfo>();
			var listTexture2D = new List<Texture2D>();
			foreach (int id in m_pItems.Keys) {
				var itemInfo = m_pItems[id];
				itemInfo.Prepare();
				listInfos.Add(itemInfo);
				listTexture2D.Add(Resources.Load(itemInfo.icon, typeof(Texture2D)) as Texture2D);
			}
			var arrayTexture2D = listTexture2D.ToArray();
			// PackTextures packs with zero padding and at most 4096 pixels per side, returning one
			// normalized UV rectangle per input in input order. listInfos and listTexture2D were
			// appended in the same loop, so coords[i] belongs to listInfos[i].
			Rect[] coords = m_pItemIcons.PackTextures(arrayTexture2D, 0, 4096);
			for (int i = 0; i < listInfos.Count; ++i) {
				listInfos[i].atlas = m_pItemIcons;
				listInfos[i].atlasCoords = coords[i];
			}
			
			listInfos.Clear();
			listTexture2D.Clear();
			foreach (var texture in arrayTexture2D)
			{
				// The atlas holds its own copy of the packed pixels, so the loaded source icons
				// are unloaded to free their memory.
				Resources.UnloadAsset(texture);
			}
			arrayTexture2D = null;
		}
	}

	private void LateInit()
	{
		// Runs after every loader, so LatePrepare on items, props and characters sees all tables,
		// the world info and the defaults already loaded.
		foreach (int id in m_pItems.Keys) {
			m_pItems[id].LatePrepare();
		}	
		foreach (int id in m_pProps.Keys) {
			m_pProps[id].LatePrepare();
		}	
		foreach (int id in m_pChrs.Keys) {
			m_pChrs[id].LatePrepare();
		}
	}
	
	private static T GetResourceCacheItem<T>(ResourceCache<T> cache, string resourcePath) where T : class
	{
		// Only the empty string short-circuits to null; any other path, null included, is passed
		// to the cache.
		return resourcePath == string.Empty ? null : cache.Get(resourcePath);
	}
}

}
