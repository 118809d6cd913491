/*
 * Builds entity data records from info entries, spawns prefabs and entities into the scene,
 * attaches them to building floors, and answers distance, overlap and line-of-sight queries. Data
 * creation maps an info's type and subtype to a concrete data class and gives it a fresh uid.
 * Spawning then goes through Spawn, which instantiates the prefab and runs BaseObject.Spawn(info);
 * BaseEntity.Spawn(data) then fills in the entity, and floor management places it. Ids below
 * Kind.BEGIN skip the entity path and become plain prefab instances, set up through
 * ObjectEmulator. Floor assignment relies on OverlapObject, which finds BuildingFloorArea
 * components whose colliders overlap a bounds box.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace alrato
{
    //! Static class with some function for a more easy object managment.
    public static class ObjectTools
    {
        //! Create an entity data from an id.
        /*!
            \param id The id of the entity.
            \return BaseEntityData*
        */
        public static BaseEntityData CreateBaseEntityData(int id) {
            // Looks the id up through InfoManager and passes it to the info overload. If the entry
            // is not a BaseEntityInfo, the as-cast yields null, and so does the result.
            return CreateBaseEntityData(InfoManager.GetInfo(id) as BaseEntityInfo);
        }

        //! Create an entity data from an id with parameters values from the entity value.
        /*!
            \param id The id of the entity.
            \param value The value with the parameters.
            \return BaseEntityData*
        */
        public static BaseEntityData CreateBaseEntityData(int id,Value value) {
            // Builds default data for the id first, then lets Deserialize overwrite it from value.
            // A null result, from an unknown id or an unmapped type, skips deserialization and is
            // returned as is.
            BaseEntityData data = CreateBaseEntityData(id);
            if(data != null) { data.Deserialize(value); }
            return data;
        }

        /// <summary>
        /// Builds a slash-separated filter string, starting from object and appending one segment
        /// per level of classification. Example: an item entity of subtype Weapon gives
        /// object/entity/item/weapon, and a Manager whose type is Audio gives object/manager/audio.
        /// An unmatched type or subtype simply stops adding segments, so an entity of an unlisted
        /// type yields object/entity.
        /// </summary>
        public static string GetObjectFilter(CoreObject obj) {
            int type,subType;
            string filter = "object";

            // Each branch casts obj to the class matching objectType and reads its type without a
            // null check, so objectType must agree with the object's actual class. Any other
            // objectType keeps the plain prefix object.
            switch(obj.objectType) {
                case CoreObject.Entity:
                    Entity entity = obj as Entity;
                    type = entity.type;
                    subType = entity.subType;
                    filter += "/entity";
                    switch(type) {
                        case BaseEntity.BaseEntity_t:
                            filter += "/base";
                            switch(subType) {
                                case BaseEntity.Misc:
                                    filter += "/misc";
                                    break;

                                case BaseEntity.Door:
                                    filter += "/door";
                                    break;
                            }
                        break;

                        case BaseEntity.Item_t:
                            filter += "/item";
                            switch(subType) {
                                case BaseEntity.Ammo:
                                    filter += "/ammo";
                                    break;

                                case BaseEntity.Armor:
                                    filter += "/armor";
                                    break;

                                case BaseEntity.Bag:
                                    filter += "/bag";
                                    break;

                                case BaseEntity.Gadget:
                                    filter += "/gadget";
                                    break;

                                // ItemMisc and the base Misc subtype both map to a misc segment;
                                // only the item or base segment before it tells them apart.
                                case BaseEntity.ItemMisc:
                                    filter += "/misc";
                                    break;

                                case BaseEntity.Unique:
                                    filter += "/unique";
                                    break;

                                case BaseEntity.Usable:
                                    filter += "/usable";
                                    break;

                                case BaseEntity.Weapon:
                                    filter += "/weapon";
                                    break;
                            }
                        break;

                        case BaseEntity.Props:
                            filter += "/props";
                            switch(subType) {
                                case BaseEntity.RestingPlace:
                                    filter += "/resting_place";
                                    break;

                                case BaseEntity.HiddenPlace:
                                    filter += "/hidden_place";
                                    break;

                                case BaseEntity.Conatiner:
                                    filter += "/container";
                                    break;

                                case BaseEntity.Campfire:
                                    filter += "/campfire";
                                    break;

                                case BaseEntity.Radio:
                                    filter += "/radio";
                                    break;
                            }
                        break;

                        // Npc entities get no subtype segment.
                        case BaseEntity.Npc:
                            filter += "/npc";
                        break;

                        case BaseEntity.Enemy:
                            // Enemies replace the whole string instead of appending to it. A Gaunt
                            // gives enemy/gaunt, and an unlisted enemy subtype gives just enemy.
                            filter = "enemy";
                            switch(subType) {
                                case BaseEntity.Gaunt:
                                    filter += "/gaunt";
                                    break;

                                case BaseEntity.Peircer:
                                    filter += "/piercer";
                                    break;

                                case BaseEntity.JackalJumper:
                                    filter += "/jackal_jumper";
                                    break;

                                case BaseEntity.Slink:
                                    filter += "/slink";
                                    break;
                            }            
                        break;

                        case BaseEntity.Vehicle:
                            filter += "/vehicle";
                            break;
                    }
                break;

                // Base, Controller, Handler and Spawner objects get a single segment with no
                // subtype.
                case CoreObject.Base:
                    filter += "/base";
                break;

                case CoreObject.Controller:
                    filter += "/controller";
                break;

                case CoreObject.Handler:
                    filter += "/handler";
                break;

                case CoreObject.Manager:
                    filter += "/manager";
                    Manager manager = obj as Manager;
                    switch(manager.type) {
                        case Manager.Weather:
                            filter += "/weather";
                        break;

                        case Manager.Video:
                            filter += "/video";
                        break;

                        case Manager.Ui:
                            filter += "/ui";
                        break;

                        case Manager.Terrain:
                            filter += "/terrain";
                        break;

                        case Manager.SnowDust:
                            filter += "/snow_dust";
                        break;

                        case Manager.Scene:
                            filter += "/scene";
                        break;

                        case Manager.Pool:
                            filter += "/pool";
                        break;

                        case Manager.Path:
                            filter += "/path";
                        break;

                        case Manager.Info:
                            filter += "/info";
                        break;

                        case Manager.Noise:
                            filter += "/noise";
                        break;

                        case Manager.Load:
                            filter += "/load";
                        break;

                        case Manager.Input:
                            filter += "/input";
                        break;

                        case Manager.Hearing:
                            filter += "/hearing";
                        break;

                        case Manager.FootStep:
                            filter += "/foot_step";
                        break;

                        case Manager.Decal:
                            filter += "/decal";
                        break;

                        case Manager.Core:
                            filter += "/core";
                        break;

                        case Manager.BuildingFloor:
                            filter += "/building_floor";
                        break;

                        case Manager.Building:
                            filter += "/building";
                        break;

                        case Manager.Audio:
                            filter += "/audio";
                        break;
                    }
                break;

                case CoreObject.Spawner:
                    filter += "/spawner";
                break;

                case CoreObject.Trigger:
                    filter += "/trigger";
                    Trigger trigger = obj as Trigger;
                    switch(trigger.type) {
                        case Trigger.Aim:
                            filter += "/aim";
                        break;

                        case Trigger.Area:
                            filter += "/area";
                        break;

                        case Trigger.BuildingFloorArea:
                            filter += "/building_floor_area";
                        break;

                        case Trigger.SceneEntryPoint:
                            filter += "/scene_entry_point";
                        break;

                        case Trigger.Transparent:
                            filter += "/trasparent";
                        break;

                        case Trigger.Event:
                            filter += "/event";
                        break;
                    }
                break;
            }

            return filter;
        }

        /// <summary>
        /// Chooses the data class from info.type, then info.subType, and for usable items and
        /// gadgets from a third field on the specific info class. Returns null for a null info, for
        /// a type of zero or below, and for any type or subtype with no case here, such as Npc or
        /// an unlisted Props subtype. Example: an info with type Item_t, subtype Usable and
        /// usableType Med becomes MedItemData.
        /// </summary>
        public static BaseEntityData CreateBaseEntityData(BaseEntityInfo info) {
            if(info == null) {
                return null;
            }

            BaseEntityData data = null;
            int type = info.type;
            // Types at or below zero leave data null and skip uid generation.
            if(type > 0) {
                int subType = info.subType;
                switch(type) {
                    case BaseEntity.BaseEntity_t:                   
                        switch(subType) {
                            case BaseEntity.Door:                            
                                data = new DoorData(info as DoorInfo);
                                break;

                            // Any base subtype other than Door gets the generic BaseEntityData, so
                            // a base-type info never ends up with null data.
                            default:                           
                                data = new BaseEntityData(info);
                                break;
                        }                                          
                        break;

                    case BaseEntity.Effect:
                        data = new EffectData(info as EffectInfo);
                        break;

                    case BaseEntity.Player:
                        data = new PlayerData(info as PlayerInfo);
                        break;

                    case BaseEntity.Enemy:
                        switch(subType) {
                            case BaseEntity.Gaunt:
                                data = new GauntData(info as GauntInfo);
                            break;

                            case BaseEntity.Peircer:
                                data = new PiercerData(info as PiercerInfo);
                            break;

                            case BaseEntity.JackalJumper:
                                data = new JackalJumperData(info as JackalJumperInfo);
                            break;

                            // Enemy subtypes without a dedicated class, Slink among them, fall
                            // back to EnemyData.
                            default:
                                data = new EnemyData(info as EnemyInfo);
                            break;
                        }  
                        break;

                    case BaseEntity.Bullet:
                        data = new BulletData(info as BulletInfo);
                        break;

                    case BaseEntity.Vehicle:
                        data = new VehicleData(info as VehicleInfo);
                        break;

                    case BaseEntity.Props:
                        switch(subType) {
                            case BaseEntity.RestingPlace:
                                data = new RestingPlaceData(info as RestingPlaceInfo);
                            break;

                            case BaseEntity.HiddenPlace:
                                data = new HiddenPlaceData(info as HiddenPlaceInfo);
                            break;

                            case BaseEntity.Conatiner:
                                data = new ContainerData(info as ContainerInfo);
                            break;

                            case BaseEntity.Campfire:
                                data = new CampfireData(info as CampfireInfo);
                            break;

                            case BaseEntity.Radio:
                                data = new RadioData(info as RadioInfo);
                            break;
                        }  
                        break;

                    case BaseEntity.Item_t:
                        switch(subType) {
                            case BaseEntity.Armor:
                                data = new ArmorItemData(info as ArmorItemInfo);
                            break;

                            case BaseEntity.Bag:
                                data = new BagItemData(info as BagItemInfo);
                            break;

                            case BaseEntity.Usable:
                                // The usable and gadget branches read a field from the downcast
                                // info, so these subtypes need an info of the matching class. An
                                // unlisted usableType or gadgetType leaves data null.
                                UsableItemInfo usableInfo = info as UsableItemInfo;
                                switch(usableInfo.usableType) {
                                    case UsableItemInfo.Med:
                                        data = new MedItemData(info as MedItemInfo);
                                    break;

                                    case UsableItemInfo.Supplies:
                                        data = new SuppliesItemData(info as SuppliesItemInfo);
                                    break;

                                    case UsableItemInfo.Campfire:
                                        data = new CampfireItemData(info as CampfireItemInfo);
                                    break;

                                    case UsableItemInfo.Radio:
                                        data = new RadioItemData(info as RadioItemInfo);
                                    break;
                                }
                            break;

                            case BaseEntity.ItemMisc:
                                data = new MiscItemData(info as MiscItemInfo);
                            break;

                            case BaseEntity.Unique:
                                data = new UniqueItemData(info as UniqueItemInfo);
                            break;

                            case BaseEntity.Weapon:
                                data = new WeaponItemData(info as WeaponItemInfo);
                            break;

                            case BaseEntity.Ammo:
                                data = new AmmoItemData(info as AmmoItemInfo);
                            break;

                            case BaseEntity.Gadget:
                                GadgetItemInfo gadgetInfo = info as GadgetItemInfo;

                                switch(gadgetInfo.gadgetType) {
									case GadgetItemInfo.Flashlight:
										data = new FlashlightItemData(info as FlashlightItemInfo);
									break;
								}
							break;
                        }
                    break;                    
                }
            }

            // Only data that was actually created gets a uid, so every non-null result carries a
            // fresh Uid.Generate value.
            if(data != null) {
                data.uid = Uid.Generate();
            }

            return data;
        }
        
        //! Spawn a game object.
        /*!
            \param id The id of the entity.
            \param spawn The spawn information.
            \param parameters The personal properties.
            \return GameObject*
        */
        public static GameObject SpawnObject(int id,Spawn spawn,ValueDictionary parameters=null,BuildingFloor floor=null) 
        {
            // Takes spawn.center and spawn.randomRotation and passes no data, so entity ids get
            // data built from their info.
            return SpawnObject(InfoManager.GetInfo(id),null,spawn.center,spawn.randomRotation,parameters,floor);
        }

        //! Spawn a game object.
        /*!
            \param id The id of the entity.
            \param pos Position.
            \param rot Rotation.
            \param parameters The personal properties.
            \return GameObject*
        */
        public static GameObject SpawnObject(int id,Vector3 pos,Quaternion rot,ValueDictionary parameters=null,BuildingFloor floor=null) 
        {
            return SpawnObject(InfoManager.GetInfo(id),null,pos,rot,parameters,floor);
        }

        //! Create an object from an object info.
        /*!
            \param info The object info.
            \param spawn The spawn information.
            \param parameters The personal properties.
            \return GameObject*
        */
        public static GameObject SpawnObject(ObjectInfo info,Spawn spawn,ValueDictionary parameters=null,BuildingFloor floor=null) 
        {
            return SpawnObject(info,null,spawn.center,spawn.randomRotation,parameters,floor);
        }

        //! Create an object from an object info.
        /*!
            \param info The object info.
            \param data The data of the entity.
            \param pos Position.
            \param rot Rotation.
            \param parameters The personal properties.
            \return GameObject*
        */
        public static GameObject SpawnObject(ObjectInfo info,BaseEntityData data,Vector3 pos, Quaternion rot, ValueDictionary parameters=null,BuildingFloor floor=null) 
        {
            // Returns the root GameObject of whatever was spawned. Returns null when info is null,
            // the prefab is missing, instantiation fails or entity spawning fails. Data is used
            // only for entity ids; the prefab branch ignores it.
            if(info == null) {
                return null;
            }
            
            // Ids below Kind.BEGIN are plain prefabs: they get no BaseObject setup and are
            // configured only through an ObjectEmulator component, if one exists. All other ids go
            // through SpawnBaseEntity.
            if(info.id < Kind.BEGIN) {
                Transform obj = InfoManager.GetPrefab(info);
                if(obj != null) {	    
                    Transform instance = GameObject.Instantiate(obj, pos, rot) as Transform;
                    if(instance != null) {
                        // Setup
                        ObjectEmulator emulator = instance.GetComponent<ObjectEmulator>();
                        if(emulator != null) {
                            // isSaveable falls back to info.isSaveable and updatePath falls back
                            // to false. updateBounds is assigned only when the parameter exists,
                            // otherwise keeping the prefab's own value. The update_bounds value
                            // must hold a List<Bounds>, or the as-cast stores null.
                            emulator.id = info.id;

                            // Serializable                           
                            emulator.isSaveable = parameters != null? parameters.GetValue<bool>("saveable",info.isSaveable) : info.isSaveable;

                            // Update paths
                            Value value;
                            emulator.updatePath = parameters != null && parameters.TryGetValue("update_path",out value)? value.ToBool() : false;

                            // Prefab bounds
                            if(parameters != null && parameters.TryGetValue("update_bounds",out value)) {
                                emulator.updateBounds = value.ToObject() as List<Bounds>;
                            }
                        }

                        // Floor Management
                        TryAddObjectToFloorManagement(instance.gameObject,floor);

                        return instance.gameObject;
                    }
                }
            }
            else {
                BaseEntity entity;

                // Without data, fresh data is built from info. With data, that data is spawned,
                // and info only decided which branch runs.
                if(data == null) {
                    entity = SpawnBaseEntity(info as BaseEntityInfo,pos,rot,floor);
                }
                else {
                    entity = SpawnBaseEntity(data,pos,rot,floor);
                }

                if(entity != null) {
                    return entity.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Takes point.rotation, whereas the overload taking data takes point.randomRotation.
        /// </summary>
        public static BaseEntity SpawnBaseEntity(int id,Spawn point,BuildingFloor floor=null) 
        {
            return SpawnBaseEntity(CreateBaseEntityData(id),point.center,point.rotation,floor);
        }

        //! Spawn a base entity.
        /*!
            \param data The data of the entity.
            \param point The spawn information.
            \return BaseEntity*
        */
        public static BaseEntity SpawnBaseEntity(BaseEntityData data,Spawn point,BuildingFloor floor=null) 
        {
            return SpawnBaseEntity(data,point.center,point.randomRotation,floor);
        }

        //! Spawn a base entity.
        /*!
            \param data The data of the entity.
            \param pos Position.
            \param rot Rotation.
            \return BaseEntity*
        */
        public static BaseEntity SpawnBaseEntity(BaseEntityData data,Vector3 pos, Quaternion rot,BuildingFloor floor=null) 
        {
            // Instantiation and BaseObject setup happen in Spawn; the spawn pose is then stored on
            // the entity before entity.Spawn(data) runs. A prefab without a BaseEntity component
            // is destroyed again and null is returned.
            if(data == null) {
                return null;
            }

            BaseObject obj = Spawn(data.baseEntityInfo,pos,rot);
            if(obj == null) {
                return null;
            }

            BaseEntity entity = obj.GetComponent<BaseEntity>();   
            if(entity != null) {
                entity.spawnPosition = pos;
                entity.spawnRotation = rot;
                entity.Spawn(data);

                // The boolean result is ignored, so an entity found in no floor area is still
                // returned.
                TryAddEntityToFloorManagement(entity,floor);
                            
                return entity;
            }
            else {
                Despawn(obj);
            }

            return null;
        }

        //! Spawn a base entity.
        /*!
            \param baseEntityInfo The base entity info.
            \param pos Position.
            \param rot Rotation.
            \return BaseEntity*
        */
        public static BaseEntity SpawnBaseEntity(BaseEntityInfo baseEntityInfo,Vector3 pos, Quaternion rot,BuildingFloor floor=null) 
        {
            // Rebuilds data from the info's id through InfoManager instead of using baseEntityInfo
            // directly, so the info must be registered under that id. baseEntityInfo must not be
            // null, since its id is read before any check.
            BaseEntityData data = CreateBaseEntityData(baseEntityInfo.id);
            if(data == null) {
                return null;
            }

            return SpawnBaseEntity(data,pos,rot,floor);
        }

        //! Despawn a base entity.
        /*!
            \param obj The base entity.
        */
        public static void DespawnBaseEntity(BaseEntity obj) {
            // BaseEntity.Despawn runs while the object still exists; the GameObject is destroyed
            // afterwards.
            BaseEntity.Despawn(obj);
            Despawn(obj);
        }

        //! Spawn an object.
        /*!
            \param info The object info.
            \param pos Position.
            \param rot Rotation.
            \return BaseObject*
        */
        public static BaseObject Spawn(ObjectInfo info,Vector3 pos, Quaternion rot) {
            // Instantiates the info's prefab at pos and rot and hands the result to
            // BaseObject.Spawn(info). A missing prefab is logged and returns null. A prefab
            // without a BaseObject component is destroyed again and also returns null.
            if(info == null) {
                return null;
            }

            Transform prefab = InfoManager.GetPrefab(info);

            if(prefab == null) {
                Log.Error("Prefab for the '"+info.id+" - "+info.name+"' is null! Object not spawned!");
                return null;
            }

            Transform obj = GameObject.Instantiate(prefab, pos, rot) as Transform;

            // Instantiate names the copy after the prefab with a (Clone) suffix; resetting the
            // name keeps instances named exactly like their prefab.
            obj.name = prefab.name;

            BaseObject baseObj = obj.GetComponent<BaseObject>();
            if(baseObj != null) {
                baseObj.Spawn(info);
                return baseObj;
            }
            else {
                Tools.Destroy(obj.gameObject);
            }

            return null;
        }

        //! Spawn an object.
        /*!
            \param id The object id.
            \param point The spawn point.
            \return BaseObject*
        */
        public static BaseObject Spawn(int id,Spawn point) { 
            // Takes point.rotation, not the random rotation.
            return Spawn(id,point.center,point.rotation);
        }        

        //! Spawn an object.
        /*!
            \param id The object id.
            \param pos Position.
            \param rot Rotation.
            \return BaseObject*
        */
        public static BaseObject Spawn(int id,Vector3 pos, Quaternion rot) { 
            return Spawn(InfoManager.GetInfo(id),pos,rot);
        }

        //! Despawn an object.
        /*!
            \param obj The object.
        */
        public static void Despawn(BaseObject obj) {
            // Destroys the whole GameObject without calling BaseEntity.Despawn; DespawnBaseEntity
            // adds that step for entities.
            Tools.Destroy(obj.gameObject);
        }

        /// <summary>
        /// Returns true when the entity was placed on a floor. An explicit floor always wins.
        /// Otherwise a sleeping rigidbody returns false without searching; failing that, the floor
        /// areas overlapping the entity's bounds around obj.center are searched.
        /// </summary>
        public static bool TryAddEntityToFloorManagement(BaseEntity obj,BuildingFloor floor) {
            if(floor != null) {                         
                obj.SetFloor(floor);

                return true;
            }

            // Rigibody is sleeping -> is already added somewhere
            if(obj.rigidbody != null && obj.rigidbody.IsSleeping()) {
               return false;
            }

            // Floors Area
            Vector3 pos = obj.center;
            // Fallback box one unit wide, centered half a unit up, used when the object is neither
            // an Entity nor has a collider. An Entity uses its own bounds; other objects use their
            // collider bounds.
            Bounds bounds = new Bounds(Vector3.up*0.5f,Vector3.one);
            Entity entity = obj as Entity;
            if(entity != null) {
                bounds = entity.bounds;
            }
            else {
                Collider c = obj.collider;
                if(c != null) {
                    bounds = c.bounds;
                }
            }

            List<BuildingFloorArea> areas = OverlapObject<BuildingFloorArea>(pos,bounds);

            if(areas != null && !areas.IsEmpty()) {
                BuildingFloorArea closest = null;

                // Keeps the area with the highest level; because of >=, a later area of equal
                // level replaces an earlier one. Example: areas of levels 0, 2, 2 in that order
                // pick the third area.
                for(int i=0; i<areas.Count; ++i) {
                    if(closest == null || areas[i].level >= closest.level) {
                        closest = areas[i];
                    }
                }

                // Entities activate the area itself, passing true; other base entities only
                // receive the area's floor.
                if(entity != null) {
                    entity.ActivateFloor(closest,true);
                }
                else {
                    obj.SetFloor(closest.floor);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places a plain GameObject on a floor in three steps: its child renderers go to the
        /// floor's ManageRenderers, it is reparented under objectsContainer, and any ObjectEmulator
        /// records the floor. The same steps run for an explicit floor and for a floor found by
        /// overlap.
        /// </summary>
        public static bool TryAddObjectToFloorManagement(GameObject obj,BuildingFloor floor) {
            if(floor != null) {
                List<Renderer> renderers = new List<Renderer>(obj.GetComponentsInChildren<Renderer>());

                floor.ManageRenderers(renderers);

                obj.transform.parent = floor.objectsContainer;

                // Update floor
                ObjectEmulator emul = obj.GetComponent<ObjectEmulator>();
                if(emul != null) {
                    emul.floor = floor;
                }

                return true;
            }

            // Rigibody is sleeping -> is already added somewhere
            if(obj.rigidbody != null && obj.rigidbody.IsSleeping()) {
               return false;
            }

            // Floors Area
            Collider collider = obj.collider;
            // Without a collider no search is made and false is returned. Unlike the entity
            // version, the first overlapping area is taken without comparing levels.
            if(collider != null) {
                List<BuildingFloorArea> areas = OverlapObject<BuildingFloorArea>(obj.transform.position,collider.bounds);

                if(areas != null && !areas.IsEmpty()) {
                    List<Renderer> renderers = new List<Renderer>(obj.GetComponentsInChildren<Renderer>());

                    areas[0].floor.ManageRenderers(renderers);

                    obj.transform.parent = areas[0].floor.objectsContainer;

                    // Update floor
                    ObjectEmulator emul = obj.GetComponent<ObjectEmulator>();

                    if(emul != null) {
                        emul.floor = areas[0].floor;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When both objects are entities, the distance comes from Tools.Distance on their
        /// colliders, measured from actorPos. Otherwise it is the distance between the two centers,
        /// and actorPos is not used.
        /// </summary>
        public static float Distance(Vector3 actorPos,BaseObject actor,BaseObject target) {
            if(actor.objectType == CoreObject.Entity && target.objectType == CoreObject.Entity) {
                Entity actorEntity = actor as Entity;
                Entity targetEntity = target as Entity;

                if(actorEntity != null && targetEntity != null) {
                    return Tools.Distance(actorPos,actorEntity.collider,targetEntity.collider);
                }
            }

            return Vector3.Distance(actor.center,target.center);
        }

        /// <summary>
        /// Measures from the actor's own center.
        /// </summary>
        public static float Distance(BaseObject actor,BaseObject target) {
            return Distance(actor.center,actor,target);
        }

        /// <summary>
        /// Collects the T component of each collider that Tools.OverlapBounds returns, checking
        /// only the collider's own GameObject. A component appears once per overlapping collider on
        /// its object. Returns null rather than an empty list when nothing matches, so callers must
        /// check for null.
        /// </summary>
        public static List<T> OverlapObject<T>(Vector3 pos,Bounds b) where T : Component
        {
            Collider[] colliders = Tools.OverlapBounds(pos,b);
            List<T> objs = new List<T>();

            T obj;
            for(int i=0; i<colliders.Length; ++i) {
                obj = colliders[i].GetComponent<T>();
                if(obj != null) {
                    objs.Add(obj);
                }
            }

            if(objs.Count <= 0) {
                return null;
            }

            return objs;
        }

        /// <summary>
        /// Casts up to eight lines from actor to target, each raised by the same fraction of its
        /// own entity's height. Returns true as soon as a line hits nothing on layers, or first
        /// hits the target's collider or boundsCollider. Example: an actor 2 high and a target 1
        /// high pair offsets 0 with 0, then 0.25 with 0.125, up to 1.75 with 0.875, so the top of
        /// either box is never sampled.
        /// </summary>
        public static bool SimpleVisibleCheck(Entity actor,Entity target,int layers)
        {
            bool ret = false;

            float height = actor.bounds.size.y/8.0f;
            float th = target.bounds.size.y/8.0f;
            RaycastHit hit;
            for(int i = 0; i < 8; ++i)
            {
                if(!Physics.Linecast(actor.position + new Vector3(0.0f,i*height,0.0f), target.position + new Vector3(0.0f,i*th,0.0f),out hit, layers)) {
                    ret = true;
                    break;
                }
                else {
                    if(hit.collider == target.collider) {
                        ret = true;
                        break;
                    }
                    else if(hit.collider == target.boundsCollider) {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// True only when the line between the two points hits nothing on layers. Unlike the entity
        /// overload, hitting the target itself counts as blocked.
        /// </summary>
        public static bool SimpleVisibleCheck(Vector3 actor,Vector3 target,int layers)
        {
            RaycastHit hit;
            if(!Physics.Linecast(actor,target,out hit, layers)) {
                return true;
            }

            return false;
        }
    }
}
