/*
 * Keeps one persistent scene coordinator that indexes the loaded scene's building floors and entry
 * points, runs timed scene actions, and saves and restores placed entities. Prepare rebuilds the
 * lookup tables from objects found in the scene, and ManageEntry and UnmanageEntry keep the entry
 * table current as entries link and unlink. Resting, teleportation and scene loading share one
 * action field. A start call refuses while another action runs, and the matching coroutine or the
 * load-completed handler sets it back to None. Serialize writes entities and emulated objects into
 * a versioned dictionary of lists, and Deserialize spawns them back from those keys, finding
 * floors by uid in the table Prepare filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace alrato {
    /// <summary>
    /// Sealed manager reached through the static instance; it emits the integer signals below so
    /// listeners can follow resting and teleportation.
    /// </summary>
    [AddComponentMenu("Pale Birch Games/Managers/Scene Manager")]
    public sealed class SceneManager : Manager {
        #region Signals
        /// <summary>
        /// Signal ids passed to EmitSignal; listeners connect by these numbers, so they must stay
        /// distinct.
        /// </summary>
        public const int ON_RESTING_STARTED = 1;
        public const int ON_RESTING_COMPLETED = 2;
        public const int ON_RESTING_CANCELED = 3;
        public const int ON_TELEPORTATION_STARTED = 4;
        public const int ON_TELEPORTATION_COMPLETED = 5;
        #endregion

        #region Singleton
        /// <summary>
        /// Assigned in Awake by the first instance and left null until then; a second instance
        /// destroys itself before it can overwrite this.
        /// </summary>
        private static SceneManager s_instance = null; public static SceneManager instance { get { return s_instance; } }
        #endregion

        private bool m_pCancelOperationFlag;    // Флаг отмены операции; ставится на False каждый раз, выполнение операции проверяется на каждой итерации цикла => операция сбросится
        /// <summary>
        /// Current scene action, with None meaning idle. StartResting, StartTeleportation and
        /// ActivateSceneEntryPoint only proceed from None, so at most one of these runs at a time.
        /// </summary>
        private SceneAction m_pAction;

        /// <summary>
        /// Entries keyed by entryUid; registering a second entry with the same uid replaces the
        /// first.
        /// </summary>
        private Dictionary<string, IEntry>          m_pEntries = new Dictionary<string, IEntry>();
        /// <summary>
        /// Each building maps to its own copy of its floors list, made in Prepare.
        /// </summary>
        private Dictionary<Building, List<BuildingFloor>> m_pBuilding = new Dictionary<Building, List<BuildingFloor>>();
        /// <summary>
        /// Floor lookup for Deserialize; floors with an empty uid are left out, and a later floor
        /// with a repeated uid wins.
        /// </summary>
        private Dictionary<string, BuildingFloor>   m_pBuildingFloorByUid = new Dictionary<string, BuildingFloor>();
        /// <summary>
        /// AIs that linked to this manager; UpdateAI turns them on and off by distance, and Reset
        /// does not clear this set.
        /// </summary>
        private HashSet<AI>                         m_pAI = new HashSet<AI>();

        /// <summary>
        /// Handle of the endless UpdateAI loop started in Start.
        /// </summary>
        private Coroutine m_pUpdateAI;

        // ===============================================================================
        // PUBLIC
        // ===============================================================================

        #region Instance functions
        protected override void Awake() {
            // A duplicate destroys its whole GameObject at once and returns, so it never runs
            // base.Awake or replaces the singleton.
            if (s_instance != null) {
                Log.Error("A scene can contain only one SceneManager.");
                DestroyImmediate(gameObject); // Если на сцене несколько экземпляров данного класса - уничтожить объект с данным компонентом
                return;
            } DontDestroyOnLoad(gameObject);

            // base.Awake runs before the instance is published.
            base.Awake();
            s_instance = this;

            // Dereferences LoadManager.instance, so the LoadManager must already have set its
            // instance when this Awake runs.
            Tools.CreateLink(this, LoadManager.instance);
            // The load-completed handler is what resumes the game and clears the SceneLoad action
            // set by ActivateSceneEntryPoint.
            Tools.ConnectSignal(LoadManager.instance, LoadManager.ON_LOAD_SCENE_COMPLETED, this, OnLoadSceneCompleted);
        }

        protected override void Start() {
            base.Start();

            // Starts the once-per-second AI distance check for the lifetime of this object.
            m_pUpdateAI = Coroutine.StartCoroutineWithResult(this, UpdateAI());
        }

        /// <summary>
        /// Keeps camera visibility in step with the fullscreen menu state each frame.
        /// </summary>
        private void Update() {
            if (PlayerCamera.instance != null) {
                // SetVisible is only called when the current state differs, so it fires once per
                // menu open or close, not every frame.
                if (PlayerCamera.instance.isVisible && SceneUIManager.isInFullscreenMenu) { PlayerCamera.instance.SetVisible(false); }
                else if (!PlayerCamera.instance.isVisible && !SceneUIManager.isInFullscreenMenu) { PlayerCamera.instance.SetVisible(true); }
            }
        }

        /// <summary>
        /// WaitForSeconds runs on scaled game time, so the check interval stretches when time is
        /// slowed.
        /// </summary>
        private IEnumerator UpdateAI() {
            while (true) {
                // Skips the pass when no AI is linked or there is no camera to measure from.
                if (!m_pAI.IsEmpty() && PlayerCamera.instance != null) {
                    Vector3 center = PlayerCamera.instance.center;
                    foreach (AI ai in m_pAI) {
                        // An AI farther than C_AI_MAX_ACTIVE_DISTANCE from the camera center is
                        // disabled. A nearer one is re-enabled only if its GameObject is inactive,
                        // so AIs already active in range are left alone. For example, with a limit
                        // of 50, an AI at distance 51 is disabled and one at 50 is not.
                        if (Vector3.Distance(ai.center, center) > Consts.C_AI_MAX_ACTIVE_DISTANCE) { ai.enable = false; }
                        else if (!ai.gameObject.activeSelf) { ai.enable = true; }
                    }
                } yield return new WaitForSeconds(1f);
            }
        }
        #endregion

        #region Base
        // Методы
        public override void Reset() {
            // Clears the lookup tables only; the AI set and any running action are kept.
            m_pEntries.Clear();
            m_pBuilding.Clear();
            m_pBuildingFloorByUid.Clear();
        }

        /// <summary>
        /// Rebuilds every table from the current scene. It calls Reset first so objects from a
        /// previous scene do not stay indexed.
        /// </summary>
        public override void Prepare() {
            // 1. Очищаем все ссылки
            Reset();

            // 2. Собираем элементы
            Building[] buildings = FindObjectsOfType<Building>();
            foreach (Building building in buildings) {
                // Copies the floors so later changes to building.floors do not alter this table.
                List<BuildingFloor> floors = new List<BuildingFloor>(building.floors);
                m_pBuilding[building] = floors;

                foreach (BuildingFloor floor in floors) {
                    // Floors without a uid cannot be found by saved floor_uid values, so they are
                    // not indexed.
                    if (floor.uid.IsEmpty()) {
                        continue;
                    }
                    m_pBuildingFloorByUid[floor.uid] = floor;
                }
            }
            // Areas are registered before objects, so an EntryObject with the same uid as an
            // EntryArea replaces it in the table.
            EntryArea[] areas = FindObjectsOfType<EntryArea>();
            foreach (EntryArea area in areas) { ManageEntry(area); }
            EntryObject[] objects = FindObjectsOfType<EntryObject>();
            foreach (EntryObject ob in objects) { ManageEntry(ob); }
        }

        // Служебные методы
        public bool ManageEntry(IEntry entry) {
            // Registration always succeeds. A duplicate uid overwrites the earlier entry without
            // unlinking it.
            m_pEntries[entry.entryUid] = entry;

            // Linking a CoreObject entry lets its later link teardown reach OnDestroyLinks, which
            // calls UnmanageEntry.
            CoreObject coreObject = entry as CoreObject;
            if (coreObject != null) { Tools.CreateLink(this, coreObject); }

            return true;
        }

        public bool UnmanageEntry(IEntry entry) {
            // Removal is by uid, so it returns false when no entry with that uid is registered,
            // and the link is released only when something was removed.
            if (m_pEntries.Remove(entry.entryUid)) {
                CoreObject coreObject = entry as CoreObject;
                if (coreObject != null) { ReleaseLink(coreObject); }

                return true;
            }

            return false;
        }

        public bool ActivateEntry(IEntry entry) {
            // Scene and World entries look up the target entry point by outEntryUid and fall back
            // to the entry's own uid. The scene load only starts when one of the two is found.
            if (entry.entryType == EntryType.Scene || entry.entryType == EntryType.World) {
                EntryPointInfo entryPoint = WorldData.instance.info.GetEntryPoint(entry.outEntryUid);
                if (entryPoint == null) { entryPoint = WorldData.instance.info.GetEntryPoint(entry.entryUid); }
                if (entryPoint != null) { return ActivateSceneEntryPoint(entryPoint); }

            } else if (entry.entryType == EntryType.Portal) {
                // A Portal teleports inside the current scene to the registered entry named by
                // outEntryUid. Any other entry type, or an unknown target, returns false.
                IEntry outEntry = instance.GetEntry(entry.outEntryUid);
                if (outEntry != null) {
                    TeleportationData data = new TeleportationData(outEntry);
                    return instance.StartTeleportation(data);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a dictionary with version 1, one list per entity category, and an objects list.
        /// Deserialize reads these same keys back.
        /// </summary>
        public Value Serialize(Value parameters) {
            ValueDictionary data = new ValueDictionary();

            // 1. Версия
            data["version"] = 1;

            // 2. Сущности
            Value val;

            ValueList vehicles = new ValueList();
            ValueList props = new ValueList();
            ValueList enemies = new ValueList();
            ValueList items = new ValueList();
            ValueList doors = new ValueList();

            // Collects every BaseEntity in the scene and sorts each saveable, non-embedded one
            // into the list for its type.
            foreach (BaseEntity entity in FindObjectsOfType<BaseEntity>()) {
                if (!entity.isSaveable) { continue; }
                if (entity.embeddedId >= 0) { continue; } // It mean that entity is embedded in other entity
                // Dead enemies, equipped items and broken doors are not written. An entity whose
                // Serialize result is invalid is dropped too.
                switch (entity.type) {
                    case BaseEntity.Vehicle:
                        val = entity.Serialize();
                        if (val.isValid) { vehicles.Add(val); }
                        break;

                    case BaseEntity.Props:
                        val = entity.Serialize();
                        if (val.isValid) { props.Add(val); }
                        break;

                    case BaseEntity.Enemy:
                        Enemy enemy = entity as Enemy;
                        if (enemy.isDead) { break; }
                        val = entity.Serialize();
                        if (val.isValid) { enemies.Add(val); }
                        break;

                    case BaseEntity.Item_t:
                        Item item = entity as Item;
                        if (item.isEquiped) { break; }
                        val = entity.Serialize();
                        if (val.isValid) { items.Add(val); }
                        break;

                    // Plain BaseEntity objects are only saved when their subType is the door
                    // mechanism; every other subType is skipped.
                    case BaseEntity.BaseEntity_t: {
                        switch (entity.subType) {
                            case (int)Mechanism.Type.Door: {
                                Door door = entity as Door;
                                if (door.isBroken) { break; }
                                val = entity.Serialize();
                                if (val.isValid) { doors.Add(val); }
                                break;
                            }
                        } break;
                    }
                }
            } data["vehicles"] = vehicles; data["props"] = props; data["items"] = items; data["doors"] = doors; data["enemies"] = enemies;

            // 3. Объекты
            ValueList objs = new ValueList();
            // Only saveable emulated objects with a non-negative id are written. Deserialize reads
            // a missing id back as -1.
            foreach (ObjectEmulator obj in FindObjectsOfType<ObjectEmulator>()) {
                if (!obj.isSaveable || obj.id < 0) { continue; }
                ValueDictionary objData = new ValueDictionary();
                objData["id"] = obj.id;
                objData["position"] = obj.position;
                // Rotation is stored as Euler angles, matching Quaternion.Euler in Deserialize.
                objData["rotation"] = obj.rotation.eulerAngles;
                // floor_uid is written only when a floor is set; on load a missing key reads back
                // as an empty string.
                if (obj.floor != null) { objData["floor_uid"] = obj.floor.uid; }

                objData["update_path"] = obj.updatePath;
                ValueList updateBounds = new ValueList();
                List<Bounds> bounds = obj.updateBounds;
                // Each bounds is copied into a Value list because the save format holds Values,
                // not a List<Bounds>.
                for (int i = 0; i < bounds.Count; ++i) { updateBounds.Add(bounds[i]); }
                objData["update_bounds"] = updateBounds;

                objs.Add(objData);
            } data["objects"] = objs;

            return data;
        }

        /// <summary>
        /// Restores in a fixed order: doors, enemies, props, items, vehicles, then objects. Each
        /// list is read with the indexer and cast, so the data must contain all six list keys that
        /// Serialize writes.
        /// </summary>
        public bool Deserialize(Value data) {
            // Invalid data returns false before anything is spawned.
            if (!data.isValid) { return false; }
            ValueDictionary dataDict = data.ToDictionary();

                // 1. Двери
                    ValueList doors = (ValueList)dataDict["doors"];
                    for (int i = 0; i < doors.Count; ++i) {
                        ValueDictionary doorData = doors[i].ToDictionary();
                        // The floor is found by the saved uid in the table Prepare filled, so
                        // Prepare must run on the new scene before this.
                        BuildingFloor floor = GetFloorByUid(doorData.GetValue<string>("floor_uid", string.Empty));
                        // Each record's object_id selects the entity data built from the record,
                        // and position and rotation place the spawned instance.
                        DoorData iData = ObjectTools.CreateBaseEntityData((int)doorData["object_id"], doorData) as DoorData;
                        Door door = ObjectTools.SpawnBaseEntity(iData, doorData["position"], Quaternion.Euler(doorData["rotation"]), floor) as Door;
                        // Saved state is applied after spawning, onto the new instance.
                        door.Deserialize(doorData);
                    }

                // 2. Враги
                    ValueList enemies = (ValueList)dataDict["enemies"];
                    for (int i = 0; i < enemies.Count; ++i) {
                        ValueDictionary enemyData = enemies[i].ToDictionary();
                        BuildingFloor floor = GetFloorByUid(enemyData.GetValue<string>("floor_uid", string.Empty));
                        EnemyData iData = ObjectTools.CreateBaseEntityData((int)enemyData["object_id"], enemyData) as EnemyData;
                        // Enemies are spawned with a null floor even though floor is looked up
                        // above.
                        Enemy enemy = ObjectTools.SpawnBaseEntity(iData, enemyData["position"], Quaternion.Euler(enemyData["rotation"]), null) as Enemy;
                        enemy.Deserialize(enemyData);
                    }

                // 3. Props
                    ValueList props = (ValueList)dataDict["props"];
                    for (int i = 0; i < props.Count; ++i) {
                        ValueDictionary propsData = props[i].ToDictionary();
                        BuildingFloor floor = GetFloorByUid(propsData.GetValue<string>("floor_uid", string.Empty));
                        PropsData iData = ObjectTools.CreateBaseEntityData((int)propsData["object_id"], propsData) as PropsData;
                        Props entity = ObjectTools.SpawnBaseEntity(iData, propsData["position"], Quaternion.Euler(propsData["rotation"]), floor) as Props;
                        entity.Deserialize(propsData);

                        // Builds the setup dictionary: update_path defaults to false, and
                        // update_bounds is added only when the record holds it.
                        ValueDictionary subDict = new ValueDictionary();
                        subDict["update_path"] = propsData.GetValue<bool>("update_path", false);
                        List<Bounds> bounds = null;
                        Value val;
                        if (propsData.TryGetValue("update_bounds", out val)) {
                            ValueList updateBounds = (ValueList)val;
                            bounds = new List<Bounds>();
                            for (int j = 0; j < updateBounds.Count; ++j) { bounds.Add((Bounds)(updateBounds[j])); }
                            subDict["update_bounds"] = new Value(bounds);
                        }
                        // Path areas are updated only when the record had bounds and update_path
                        // is true. Each bound is moved by the saved position: position (10,0,5)
                        // with a bound centered at (1,0,0) and size (2,2,2) gives an area centered
                        // at (11,0,5) with size (2,2,2).
                        if (bounds != null && (bool)subDict["update_path"]) {
                            for (int j = 0; j < bounds.Count; ++j) {
                                Bounds boundsData = bounds[j];
                                // The PathManager check is inside the loop, so a missing
                                // PathManager skips every area quietly.
                                if (PathManager.instance != null) {
                                    PathManager.instance.UpdatePathArea(new UpdatePathData(new Bounds(propsData["position"].ToVector3() + boundsData.center, boundsData.size), false));
                                }
                            }
                        }
                        // Setup runs after the path areas are updated, with the same setup
                        // dictionary.
                        entity.Setup(subDict);
                    }

                // 4. Items
                    ValueList items = (ValueList)dataDict["items"];
                    for (int i = 0; i < items.Count; ++i) {
                        ValueDictionary itemData = items[i].ToDictionary();
                        BuildingFloor floor = GetFloorByUid(itemData.GetValue<string>("floor_uid", string.Empty));
                        ItemData iData = ObjectTools.CreateBaseEntityData((int)itemData["object_id"], itemData) as ItemData;
                        // Items are created with Item.Spawn rather than
                        // ObjectTools.SpawnBaseEntity, but the data and floor are passed the same
                        // way.
                        Item item = Item.Spawn(iData, itemData["position"], Quaternion.Euler(itemData["rotation"]), floor);
                        item.Deserialize(itemData);

                        ValueDictionary subDict = new ValueDictionary();
                        subDict["update_path"] = itemData.GetValue<bool>("update_path", false);
                        List<Bounds> bounds = null;
                        Value val;
                        if (itemData.TryGetValue("update_bounds", out val)) {
                            ValueList updateBounds = (ValueList)val;
                            bounds = new List<Bounds>();
                            for (int j = 0; j < updateBounds.Count; ++j) { bounds.Add((Bounds)(updateBounds[j])); }
                            subDict["update_bounds"] = new Value(bounds);
                        }
                        if (bounds != null && (bool)subDict["update_path"]) {
                            for (int j = 0; j < bounds.Count; ++j) {
                                Bounds boundsData = bounds[j];
                                if (PathManager.instance != null) {
                                    PathManager.instance.UpdatePathArea(new UpdatePathData(new Bounds(itemData["position"].ToVector3() + boundsData.center, boundsData.size), false));
                                }
                            }
                        }
                        item.Setup(subDict);
                    }

                // 5. Vehicles
                    ValueList vehicles = (ValueList)dataDict["vehicles"];
                    for (int i = 0; i < vehicles.Count; ++i) {
                        ValueDictionary vehicleData = vehicles[i].ToDictionary();
                        BuildingFloor floor = GetFloorByUid(vehicleData.GetValue<string>("floor_uid", string.Empty));
                        VehicleData iData = ObjectTools.CreateBaseEntityData((int)vehicleData["object_id"], vehicleData) as VehicleData;
                        // Vehicles follow the same spawn, deserialize, path update and Setup
                        // sequence as props.
                        Vehicle entity = ObjectTools.SpawnBaseEntity(iData, vehicleData["position"], Quaternion.Euler(vehicleData["rotation"]), floor) as Vehicle;
                        entity.Deserialize(vehicleData);

                        ValueDictionary subDict = new ValueDictionary();
                        subDict["update_path"] = vehicleData.GetValue<bool>("update_path", false);
                        List<Bounds> bounds = null;
                        Value val;
                        if (vehicleData.TryGetValue("update_bounds", out val)) {
                            ValueList updateBounds = (ValueList)val;
                            bounds = new List<Bounds>();
                            for (int j = 0; j < updateBounds.Count; ++j) { bounds.Add((Bounds)(updateBounds[j])); }
                            subDict["update_bounds"] = new Value(bounds);
                        }
                        if (bounds != null && (bool)subDict["update_path"]) {
                            for (int j = 0; j < bounds.Count; ++j) {
                                Bounds boundsData = bounds[j];
                                if (PathManager.instance != null) {
                                    PathManager.instance.UpdatePathArea(new UpdatePathData(new Bounds(vehicleData["position"].ToVector3() + boundsData.center, boundsData.size), false));
                                }
                            }
                        }
                        entity.Setup(subDict);
                    }

                // 6. Objects
                    ValueList objectsDataList = (ValueList)dataDict["objects"];
                    for (int i = 0; i < objectsDataList.Count; ++i) {
                        ValueDictionary objectData = objectsDataList[i].ToDictionary();

                        ValueDictionary subDict = new ValueDictionary();
                        // Restored objects get saveable set to true in their setup dictionary, and
                        // a missing update_path reads as false.
                        subDict["saveable"] = true;
                        subDict["update_path"] = objectData.GetValue<bool>("update_path", false);
                        List<Bounds> bounds = null;
                        Value val;
                        if (objectData.TryGetValue("update_bounds", out val)) {
                            ValueList updateBounds = (ValueList)val;
                            bounds = new List<Bounds>();
                            for (int j = 0; j < updateBounds.Count; ++j) { bounds.Add((Bounds)(updateBounds[j])); }
                            subDict["update_bounds"] = new Value(bounds);
                        } else { bounds = null; }
                        BuildingFloor floor = GetFloorByUid(objectData.GetValue<string>("floor_uid", string.Empty));
                        // Objects receive the setup dictionary at spawn time, and their path areas
                        // are updated after spawning.
                        GameObject obj = ObjectTools.SpawnObject(objectData.GetValue<int>("id", -1), objectData["position"], Quaternion.Euler(objectData["rotation"]), subDict, floor);
                        if (bounds != null && (bool)subDict["update_path"]) {
                            for (int j = 0; j < bounds.Count; ++j) {
                                Bounds boundsData = bounds[j];
                                if (PathManager.instance != null) {
                                    PathManager.instance.UpdatePathArea(new UpdatePathData(new Bounds(objectData["position"].ToVector3() + boundsData.center, boundsData.size), false));
                                }
                            }
                        }
                    }
                
                // Reaching here means every list was processed; no per-record failure is reported.
                return true;
        }

        /// <summary>
        /// Does not check or set the current action, so it can start during resting or
        /// teleportation, and it always returns true.
        /// </summary>
        public bool StartDie() {
                Coroutine.StartCoroutineWithResult(this, DieProcess());
                return true;
            }

            private IEnumerator DieProcess() {
                // Fades out, then waits 5.01 seconds by the WaitForRealSeconds helper before
                // tearing down the session.
                UIManager.instance.ActivateFade(true, Consts.C_DIE_FADE_TIME);
                yield return StartCoroutine(Coroutine.WaitForRealSeconds(5.01f));

                // Despawns the player if present, deactivates and deletes the default profile,
                // then loads the main scene.
                if (Player.instance != null) { Player.instance.Despawn(); }
                PlayerProfile.Deactivate();
                PlayerProfile.Remove(PlayerProfile.C_DEFAULT_PROFILE_ID);

                LoadManager.instance.StartLoadMainScene();
                yield break;
            }

        public bool StartResting(RestingData data) {
            // Refuses while any action runs or when the player's health is at or below
            // C_CRITICAL_HEALTH_LEVEL.
            if (m_pAction != SceneAction.None || Player.instance.health <= Consts.C_CRITICAL_HEALTH_LEVEL) { return false; }

            m_pAction = SceneAction.Resting;
            // Clears any cancel request left from earlier so it cannot abort this rest.
            m_pCancelOperationFlag = false;
            Coroutine.StartCoroutineWithResult(this, RestingProcess(data));

            // The coroutine has already started the fade by the time listeners receive the started
            // signal.
            EmitSignal(ON_RESTING_STARTED);
            return true;
        }

        private IEnumerator RestingProcess(RestingData data) {
            UIManager.instance.ActivateFade(true, Consts.C_RESTING_FADE_TIME);
            yield return StartCoroutine(Coroutine.WaitForRealSeconds(1.01f));

            // 1. Ожидаем отдыха; Processing ...
            float startPlayerHealth = Player.instance.health;
            float worldTime = Tools.RealToWorldTime(Tools.HoursToSeconds(data.duration));
            float restingTime = 0;
            bool canceled = false;

            // Logic time runs faster while resting. It is set back to 1 after the loop on every
            // exit, whether the rest completed or was canceled.
            CoreManager.logicTimeScale = Tools.RealToWorldTime(Tools.HoursToSeconds(2f));
            while (true) {
                float playerHealth = Player.instance.health;

                // Adds up real frame time. The rest completes once the total passes half of
                // data.duration; with a duration of 8 it ends when the total exceeds 4.
                restingTime += CoreManager.realDeltaTime;
                // The time check comes before the damage check, so a frame that reaches the time
                // limit counts as completed even if health dropped on that frame.
                if (restingTime > 0.5f * data.duration) { break; }

                // Cancels on a relative or an absolute drop. For example, a start health of 100
                // and a current health of 70 give a ratio of 0.7, which cancels when
                // C_MAX_RESTING_HEALTH_LOSS is 0.7 or higher.
                if (playerHealth / startPlayerHealth <= Consts.C_MAX_RESTING_HEALTH_LOSS || playerHealth <= Consts.C_CRITICAL_HEALTH_LEVEL) {     // Прерывать отдых только если игрока повредили, т.е. здоровье уменьшилось. Регенерация здоровья в рассчет не берется!
                    canceled = true;
                    break;
                }

                // The flag is set by CancelAction, which OnPlayerHit calls; it is cleared here so
                // it does not carry into the next action.
                if (m_pCancelOperationFlag) {                                   // Если происходит отмена операции, прерываем отдых
                    m_pCancelOperationFlag = false;
                    canceled = true;
                    break;
                }

                yield return null;
            } CoreManager.logicTimeScale = 1;

            // 2. Отдых закончен с любым исходом ...
            UIManager.instance.ActivateFade(false, Consts.C_RESTING_FADE_TIME);
            // Waits one frame after starting the fade-in before the action is released.
            yield return null;

            // The action is cleared before the signal is emitted, so a listener can start a new
            // action from its handler.
            m_pAction = SceneAction.None;
            m_pCancelOperationFlag = false;

            if (canceled) { EmitSignal(ON_RESTING_CANCELED); } 
            else { EmitSignal(ON_RESTING_COMPLETED); }
        }

        public bool StartTeleportation(TeleportationData data) {
            // Teleportation has no health condition; only a running action blocks it.
            if (m_pAction != SceneAction.None) { return false; }

            m_pAction = SceneAction.Teleportation;
            m_pCancelOperationFlag = false;
            // Clears any stale cancel request before the coroutine starts.
            Coroutine.StartCoroutineWithResult(this, TeleportationProcess(data));

            EmitSignal(ON_TELEPORTATION_STARTED);
            return true;
        }

        private IEnumerator TeleportationProcess(TeleportationData data) {
            UIManager.instance.ActivateFade(true, Consts.C_TELEPORTATION_FADE_TIME);
            // Short real-time wait for the fade-out before the player is moved.
            yield return StartCoroutine(Coroutine.WaitForRealSeconds(0.26f));

            // Перемещаем игрока в случайное место точки входа
            Spawn spawn = data.entry.GetRandomSpawnPoint();
            // With no spawn point the player stays in place, but the fade-in and the completed
            // signal still happen.
            if (spawn != null) {
                Player.instance.position = spawn.position;
                Player.instance.rotation = spawn.rotation;
            }

            UIManager.instance.ActivateFade(false, Consts.C_TELEPORTATION_FADE_TIME);
            yield return null;
            // The action is cleared before the completed signal, so listeners may start another
            // action.
            m_pAction = SceneAction.None;
            m_pCancelOperationFlag = false;

            EmitSignal(ON_TELEPORTATION_COMPLETED);
        }

        public void CancelAction() {
            // Only resting and teleportation accept a cancel; idle and scene loading ignore it.
            if (m_pAction != SceneAction.Resting &&
                m_pAction != SceneAction.Teleportation) { return; }
            // RestingProcess polls this flag each frame and clears it when it stops.
            m_pCancelOperationFlag = true;
        }

        public Spawn GetRandomSpawnPlayerPoint() {
            // Returns the first active object tagged Spawn_Player that has a Spawn component, in
            // the order FindGameObjectsWithTag returns them. Returns null when none qualifies.
            GameObject[] points = GameObject.FindGameObjectsWithTag("Spawn_Player");
            Spawn spawn;
            foreach (GameObject point in points) {
                if (point.activeSelf) {
                    spawn = point.GetComponent<Spawn>();
                    if (spawn != null) { return spawn; }
                }
            } return null;
        }

        // Функции запросов
        public bool EntryExists(string uid) { return GetEntry(uid) != null; }

        /// <summary>
        /// Both overloads look up the entry table by uid, so they only see entries registered
        /// through ManageEntry.
        /// </summary>
        public IEntry GetEntry(EntryPointInfo entryInfo)        { return m_pEntries.TryGetValue(entryInfo.uid); }
        public IEntry GetEntry(string uid)                      { return m_pEntries.TryGetValue(uid); }

        /// <summary>
        /// Returns null when the uid is not registered; otherwise the entry chooses the spawn
        /// point.
        /// </summary>
        public Spawn GetEntrySpawn(EntryPointInfo entryInfo)    { IEntry entry = GetEntry(entryInfo); if (entry != null) { return entry.GetRandomSpawnPoint(); } return null; }
        public Spawn GetEntrySpawn(string uid)                  { IEntry entry = GetEntry(uid); if (entry != null) { return entry.GetRandomSpawnPoint(); } return null; }

        /// <summary>
        /// Starts loading the scene that holds the entry point linked to entryPoint. It pauses game
        /// logic and marks the action as SceneLoad until OnLoadSceneCompleted resumes and clears
        /// it.
        /// </summary>
        public bool ActivateSceneEntryPoint(EntryPointInfo entryPoint) {
            if (m_pAction != SceneAction.None) { return false; }
            // Returns false without pausing when an action is running or no entry point is given.
            if (entryPoint == null) { return false; }

            // Останавливаем всю логику игры + симуляцию
            CoreManager.Pause();

            // Считываем информацию об точке входа (связанной с тек. точкой)
            EntryPointInfo outEntry = WorldData.instance.GetEntryPoint(entryPoint.outEntry);

            LoadSceneData data  = new LoadSceneData();
            data.scene          = WorldData.instance.GetScene(outEntry.scene);
            data.entry          = outEntry;
            // firstLoad is false because this load is a move from a scene already in play.
            data.firstLoad      = false;

            LoadManager.instance.StartLoadWorldScene(data);
            // The action is set only after the load request, and the cancel flag is cleared with
            // it.
            m_pAction = SceneAction.SceneLoad;
            m_pCancelOperationFlag = false;

            return true;
        }
        #endregion

        #region Logging
        public bool LogInfo(Entity actor, string text) { return LogEvent(actor, LogType.Log, text); }
        public bool LogWarning(Entity actor, string text) { return LogEvent(actor, LogType.Warning, text); }
        public bool LogError(Entity actor, string text) { return LogEvent(actor, LogType.Error, text); }

        /// <summary>
        /// Turns the actor into an object filter and passes it with the type and text to the
        /// LogItemData overload.
        /// </summary>
        public bool LogEvent(Entity actor, LogType type, string text) {
            return LogEvent(new LogItemData(ObjectTools.GetObjectFilter(actor), type, text));
        }

        public bool LogEvent(LogItemData logItem) {
            return true;
        }
        #endregion

        #region Private
        // ===============================================================================
        // PRIVATE
        // ===============================================================================

        // Обработчик событий
        private Value OnLoadSceneCompleted(CoreObject sender, int signalType, params Value[] optional) {
            // Undoes the CoreManager.Pause from ActivateSceneEntryPoint. It clears whatever action
            // is set, not only SceneLoad.
            CoreManager.Resume();

            m_pAction = SceneAction.None;
            m_pCancelOperationFlag = false;

            return (Value)true;
        }

        public override void OnCreateLink(ILinkable another) {
            Player player = another as Player;
            // A linking player has its signal 4 routed to OnPlayerHit. A linking AI joins the
            // distance set, and other link types are ignored here.
            if (player != null) { Tools.ConnectSignal(player, 4, this, OnPlayerHit); }
            else {
                AI ai = another as AI;
                if (ai != null) { m_pAI.Add(ai); }
            }
        }

        public override void OnDestroyLinks(List<ILinkable> links) {
            // Checks each link for player, then entry, then AI. An entry that was not registered
            // falls through to the AI check.
            for (int i = 0; i < links.Count; ++i) {
                Player player = links[i] as Player;
                if (player != null) { Tools.DisconnectSignal(player, 4, this); continue; }

                IEntry entry = links[i] as IEntry;
                if (entry != null) { if (UnmanageEntry(entry)) { continue; } }

                AI ai = links[i] as AI; 
                if (ai != null) { m_pAI.Remove(ai); continue; }
            }
        }

        // Обработчик событий
        private Value OnPlayerHit(CoreObject sender, int signalType, params Value[] optional) {
            // Player signals only cancel a rest; during teleportation or scene loading they are
            // ignored.
            if (m_pAction == SceneAction.Resting) { CancelAction(); }
            return true;
        }

                #region Additional functions

                /// <summary>
                /// Returns the floor indexed by Prepare for this uid, so it only knows floors of
                /// the last prepared scene that have a non-empty uid.
                /// </summary>
                public BuildingFloor GetFloorByUid(string uid) { return m_pBuildingFloorByUid.TryGetValue(uid); }

                #endregion
        #endregion
        #region Properties
        #region Base

        /// <summary>
        /// Exposes the current action for reading only; it changes only through the start methods
        /// and their completion paths.
        /// </summary>
        public SceneAction action { get { return m_pAction; } }

        /// <summary>
        /// isSceneLoading is true from ActivateSceneEntryPoint until OnLoadSceneCompleted.
        /// </summary>
        public bool isInAction      { get { return m_pAction != SceneAction.None; } }
        public bool isResting       { get { return m_pAction == SceneAction.Resting; } }
        public bool isSceneLoading  { get { return m_pAction == SceneAction.SceneLoad; } }

        #endregion
        // Переопределенные свойства
        public override int type { get { return alrato.Manager.Scene; } }
        #endregion
    }
}
