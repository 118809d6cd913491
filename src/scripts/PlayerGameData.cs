/*
 * Holds one game's player data and world data, together with the last raw player, position, world
 * and weather dictionaries that were loaded or saved. Create builds a new game: a player from
 * fixed character info, a randomised starting inventory taken from the player defaults, a freshly
 * generated world, and a start position at the story mode start location. Save writes player,
 * world and weather into game_data.dat under the given path and refreshes the cached dictionaries.
 * Load reads that file back and rebuilds the player and world from it. The active instance is
 * reached through the active PlayerProfile.
 */
using UnityEngine;
using System;


namespace alrato
{
    public sealed class PlayerGameData
    {
        private PlayerData m_pPlayerData;
        private string m_pPlayerEntryPoint = string.Empty;

        private ValueDictionary m_pLoadedPlayerData;
        private ValueDictionary m_pLoadedPlayerPosition;

        private ValueDictionary m_pLoadedAWTData;

        private ValueDictionary m_pLoadedWorldData = (ValueDictionary)Value.invalid;

        private WorldData m_pWorldData;

        /// <summary>
        /// Null when no profile is active; otherwise the active profile's data, which can itself be
        /// null before the profile creates or loads it.
        /// </summary>
        public static PlayerGameData instance
        {
            get
            {
                if (PlayerProfile.instance == null) return null;
                return PlayerProfile.instance.data;
            }
        }

        public PlayerData player { get { return m_pPlayerData; } }
        /// <summary>
        /// Reads the world through the static instance, that is, the active profile's data, rather
        /// than from this object's own field.
        /// </summary>
        public WorldData world { get { return instance.m_pWorldData; } }

        public ValueDictionary loadedPlayerData{ get { return m_pLoadedPlayerData; } }
        public ValueDictionary loadedPlayerPosition { get { return m_pLoadedPlayerPosition; } }
        public ValueDictionary loadedWorldData { get { return m_pLoadedWorldData; } }
        public ValueDictionary loadedAWTData { get { return m_pLoadedAWTData; } }

        //! конструктор
        public PlayerGameData()
        {

        }

        //! создать
        public bool Create(Value data)
        {
            ValueDictionary dict = data.ToDictionary();
            ValueDictionary playerDict = data["player"].ToDictionary();

            // Player data is built from the character info with the fixed id shown, cast to
            // PlayerInfo.
            PlayerInfo info = InfoManager.GetChrInfo(101000) as PlayerInfo;
            m_pPlayerData = new PlayerData(info);
            Inventory pInventory = m_pPlayerData.inventory;

            ValueDictionary defaults = InfoManager.GetPlayerDefaults(m_pPlayerData.id);
            // Maps item object ids, stored as string keys, to per-item settings: optional
            // probability, quantity, max_resource, resource and energy_resource.
            ValueDictionary itemCounts = (ValueDictionary)defaults["inventory"];

            foreach (string key in itemCounts.Keys)
            {
                int id = int.Parse(key);

                ValueDictionary item = (ValueDictionary)itemCounts[key];
                ItemData d = ObjectTools.CreateBaseEntityData(id) as ItemData;

                int cnt = 1;
                float maxResource = 1.0f;
                float resource = 1.0f;
                float energyResource = 0.0f;

                // Chance that the item is added, rolled once per unit for separately stored items
                // and once per stack otherwise; defaults to 1.
                float probability = item.GetValue<float>("probability", 1.0f);

                // Reuses the data parameter as the out variable; quantity is a list whose randomly
                // picked entry is either a fixed int or a Vector2i range. Unity's int Random.Range
                // excludes the upper bound, so a range of (2,5) gives 2 to 4.
                if (item.TryGetValue("quantity", out data))
                {
                    ValueList value = (ValueList)data;
                    Value v = value[UnityEngine.Random.Range(0, value.Count)];

                    if (v.type == VariantType.Int)
                        cnt = (int)v;

                    else if (v.type == VariantType.Vector2i)
                        cnt = UnityEngine.Random.Range(v.ToVector2i().x, v.ToVector2i().y);
                }

                // Separately stored items get one ItemData per unit, each with its own probability
                // roll and its own rolled resource values; the first unit reuses the data created
                // above.
                if (d.storedSeparately)
                {
                    for (int i = 0; i < cnt; ++i)
                    {
                        if (i > 0) d = ObjectTools.CreateBaseEntityData(id) as ItemData;
                        if (!Probability.Occurrence(probability)) continue;

                        if (item.TryGetValue("max_resource", out data))
                        {
                            ValueList value = (ValueList)data;
                            Value v = value[UnityEngine.Random.Range(0, value.Count)];

                            if (v.type == VariantType.Float)
                                maxResource = (float)v;

                            else if (v.type == VariantType.Vector2)
                                maxResource = UnityEngine.Random.Range(v.ToVector2().x, v.ToVector2().y);
                        }

                        if (item.TryGetValue("resource", out data))
                        {
                            ValueList value = (ValueList)data;
                            Value v = value[UnityEngine.Random.Range(0, value.Count)];

                            if (v.type == VariantType.Float)
                                resource = (float)v;

                            else if (v.type == VariantType.Vector2)
                                resource = UnityEngine.Random.Range(v.ToVector2().x, v.ToVector2().y);
                        }

                        if (item.TryGetValue("energy_resource", out data))
                        {
                            ValueList value = (ValueList)data;
                            Value v = value[UnityEngine.Random.Range(0, value.Count)];

                            if (v.type == VariantType.Float)
                                energyResource = (float)v;

                            else if (v.type == VariantType.Vector2)
                                energyResource = UnityEngine.Random.Range(v.ToVector2().x, v.ToVector2().y);
                        }

                        // The rolled values are fractions: maxResource scales the item's own
                        // maximum, resource is a fraction of that new maximum, and energy is a
                        // fraction of the maximum energy. E.g. a maximum of 100 with fractions 0.8
                        // and 0.5 gives maxResource 80 and resource 40.
                        d.quantity = 1;
                        d.maxResource = UnityEngine.Mathf.RoundToInt(maxResource * d.maxResource);
                        d.resource = UnityEngine.Mathf.RoundToInt(resource * d.maxResource);
                        d.energyResource = energyResource * d.maxEnergyResource;

                        pInventory.AddImmediately(d);
                    }
                }
                else
                {
                    // Stackable items take a single probability roll for the whole stack and are
                    // added with full resource.
                    if (!Probability.Occurrence(probability)) continue;

                    d.quantity = cnt;
                    d.resource = 1;
                    d.maxResource = 1;
                    pInventory.AddImmediately(d);
                }
            }

            // A new game always generates a fresh world from the world info.
            m_pWorldData = new WorldData(InfoManager.worldInfo);
            m_pWorldData.Generate();

            // The start position points at the story mode start location's uid with zero position
            // and rotation, using the same keys that Save writes.
            m_pLoadedPlayerPosition = new ValueDictionary();
			m_pLoadedPlayerPosition["player_position_type"] = (Value)(int)PlayerPositionType.World;
			m_pLoadedPlayerPosition["player_position_entry"] = (Value)InfoManager.worldInfo.storyModeStartLocation.uid;
			m_pLoadedPlayerPosition["player_position_scene"] = (Value)string.Empty;
			m_pLoadedPlayerPosition["player_position"] = (Value)Vector3.zero;
			m_pLoadedPlayerPosition["player_rotation"] = (Value)Vector3.zero;
			
            return true;
        }

        //! сохранить
        public bool Save(string path, Value parameters)
        {
            // The position is taken from parameters when they carry player_position_type, and then
            // cached; otherwise the last known position is written again.
            ValueDictionary d = new ValueDictionary();

            ValueDictionary dict = (ValueDictionary)parameters;
            ValueDictionary playerData = (ValueDictionary)m_pPlayerData.Serialize();
            m_pLoadedPlayerData = playerData;

            if (dict.ContainsKey("player_position_type"))
            {
                ValueDictionary pData = new ValueDictionary();
                pData["player_position_type"] = dict["player_position_type"];
                pData["player_position"] = dict["player_position"];
                pData["player_rotation"] = dict["player_rotation"];

                pData["player_position_entry"] = dict["player_position_entry"];
                pData["player_position_scene"] = dict["player_position_scene"];

                playerData["position"] = pData;
                m_pLoadedPlayerPosition = pData;
            }
            else
            {
                playerData["position"] = m_pLoadedPlayerPosition;
            }

            // File layout: version, player (including its position), world and awt.
            d["version"] = 1;
            d["player"] = playerData;

            // The world stores its current scene before it is serialised.
            m_pWorldData.SaveScene();
            d["world"] = m_pWorldData.Serialize();
            // Weather comes from the live WeatherManager when one exists, otherwise from the
            // weather data of the last load or save, otherwise the invalid value.
            d["awt"] = WeatherManager.instance != null ? WeatherManager.instance.Serialize() : 
                       m_pLoadedAWTData != null ? m_pLoadedAWTData.ToValue() : Value.invalid;
            m_pLoadedAWTData = (ValueDictionary)d["awt"];

            JSON.Save(path + "game_data.dat", d);

            // Caches a new serialisation of the world as the last saved world data.
            m_pLoadedWorldData = (ValueDictionary)m_pWorldData.Serialize(); 
            return true;
        }
		
		public bool Load(string path, Value parameters)
        {
            // Reads the file written by Save; PlayerProfile.Load wraps this call in a try block
            // and returns null on any exception.
            ValueDictionary d = (ValueDictionary)JSON.Load(path + "game_data.dat");

            m_pLoadedPlayerData = (ValueDictionary)d["player"];
            // The player is rebuilt through the entity factory, using the object_id stored in the
            // saved player dictionary.
            m_pPlayerData = ObjectTools.CreateBaseEntityData((int)m_pLoadedPlayerData["object_id"], m_pLoadedPlayerData) as PlayerData;

            m_pLoadedAWTData = (ValueDictionary)d["awt"];
            m_pLoadedPlayerPosition = (ValueDictionary)m_pLoadedPlayerData["position"];

            // Unlike Create, the world is not generated here but restored from the saved
            // dictionary.
            m_pWorldData = new WorldData(InfoManager.worldInfo);

            m_pLoadedWorldData = (ValueDictionary)d["world"];
            m_pWorldData.Deserialize(m_pLoadedWorldData);

            return true;
        }
    }
}
