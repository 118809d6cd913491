/*
 * Manages player profiles as directories located by Tools.GetProfilePath, each of which counts as
 * valid only when it holds a game_data.dat, and tracks one active profile in a static field.
 * Create prepares the directory tree for a new or reused uid, and CreateGameData must then be
 * called to build the game data and save it for the first time; Load reads existing data instead.
 * Activate makes a profile the one that PlayerGameData.instance reads from.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace alrato
{
    public sealed class PlayerProfile
    {
        /// <summary>
        /// The only profile id that GetProfiles reports.
        /// </summary>
        public const string C_DEFAULT_PROFILE_ID = "ad967a28-7610-41fb-94df-b74712940875";

        /// <summary>
        /// Static, so only one profile is active at a time; PlayerGameData.instance and isActived
        /// both read it.
        /// </summary>
        private static PlayerProfile s_activeProfile = null;

        private PlayerGameData m_pData;
        private string m_pUid = string.Empty;

        //! создать
        public static PlayerProfile Create(Value data, string uid)
        {
            // Creating with the uid of an existing valid profile deletes that profile's directory
            // first, so its old save is lost.
            if (Exists(uid))
                Remove(uid);

            // An empty uid is replaced by a newly generated one.
            string newUid = Extensions.IsEmpty(uid) ? Uid.Generate() : uid;
            string profilePath = Tools.GetProfilePath(newUid);

            // Creates the profile directory and its world subfolder used by scenesPath; the
            // returned profile has no game data until CreateGameData is called.
            Tools.MkDir(profilePath);
			Tools.MkDir(profilePath + "world/");

            PlayerProfile profile = new PlayerProfile();
            profile.m_pUid = newUid;

            return profile;
        }

        //! загрузить
        public static PlayerProfile Load(string uid, Value parameters)
        {
            // Any exception while reading the data yields null instead of a partly loaded profile.
            if (!ProfileIsValid(uid)) return null;

            try
            {
                PlayerProfile profile = new PlayerProfile();
                profile.m_pUid = uid;
                profile.m_pData = new PlayerGameData();
                profile.m_pData.Load(profile.dataPath, parameters);

                return profile;
            }
            catch{}

            return null;
        }

        //! является ли профиль корректным (анализ файловой структуры)
        public static bool ProfileIsValid(string uid)
        {
            string path = Tools.GetProfilePath(uid);
            if (!Tools.DirIsExists(path)) return false;

            if (!Tools.FileIsExists(path + "game_data.dat"))
                return false;

            return true;
        }

        //! сделать профиль активным
        public static bool Activate(PlayerProfile profile)
        {
            if (profile == null) return false;
            s_activeProfile = profile;

            return true;
        }

        //! сделать внутренний активный профиль неактивным
        public static bool Deactivate()
        {
            if (s_activeProfile == null) return false;
            s_activeProfile = null;

            return true;
        }

        //! проверить, что данный профиль существует
        public static bool Exists(string uid)
        {
            // The directory check repeats the one inside ProfileIsValid, so existence means a
            // valid profile.
            return (Tools.DirIsExists(Tools.GetProfilePath(uid)) &&
                    ProfileIsValid(uid));
        }

        //! удалить информацию о профиле
        public static void Remove(string uid)
        {
            Tools.DirRemove(Tools.GetProfilePath(uid));
        }

        //! получить список профилей
        public static List<string> GetProfiles()
        {
            List<string> v = new List<string>();
            // Returns only the default profile id; profile directories on disk are not scanned.
            v.Add(C_DEFAULT_PROFILE_ID);

            return v;
        }

        //! активный профиль
        public static PlayerProfile instance { get { return s_activeProfile; } }

        public bool CreateGameData(Value data)
        {
            m_pData = new PlayerGameData();
            m_pData.Create(data);

            // The new game is saved right away with empty parameters, so Save keeps the start
            // position that Create set.
            return Save(new ValueDictionary());
        }

        // Сохранить информацию о профиле
        public bool Save(Value parameters)
        {
            // A profile without game data, such as one fresh from Create, cannot be saved.
            if (!isValid) return false;
            
            return m_pData.Save(dataPath, parameters);
        }

        public PlayerData player { get { return m_pData == null ? null : m_pData.player; } }
        public PlayerGameData data { get { return m_pData; } private set { m_pData = value; } }

        //! uid
        public string uid { get { return m_pUid; } }

        //! является ли профиль корректным
        public bool isValid { get { return m_pData != null; } }

        //! активирован ли профиль
        public bool isActived { get { return s_activeProfile == this; } }

        //! путь к данным профиля
        public string dataPath { get { return Tools.GetProfilePath(m_pUid); } }

        //! путь к сценам мирам профита
        public string scenesPath { get { return dataPath + "world/"; } }
    } // ~ PlayerProfile
} // ~ fs
