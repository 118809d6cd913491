/*
 * Reads a player's configuration from a parameter dictionary into fields exposed by read-only
 * properties. Skill levels come from a nested skills dictionary, and most durations are given in
 * hours but stored in seconds. Optional values fall back to defaults through GetValue.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
    public class PlayerInfo : ChrInfo
    {
        protected float m_pHungerTime;
        protected float m_pHungerRestingFactor;

        protected float m_pDehydrationTime;
        protected float m_pDehydrationRestingFactor;

        protected float m_pFatigueRestingTime;
        protected float m_pFatigueTime;

        protected float m_pHealthRestingInHour;

        protected float m_pTemperatureTime;
        protected float m_pTemperatureThreshold;

        protected float m_pRunTemperatureBonus;

        protected float m_pHearingRange;
        protected float m_pPhaseHearingRangeLimit;

        protected float m_pWKe;
        protected float m_pWKfa;
        protected float m_pWKm;
        protected float m_pWKb;
        protected float m_pWKt;

        protected float m_pInfluenceHungerHealthTime;
        protected float m_pInfluenceDehydrationHealthTime;
        protected float m_pInfluenceBleedingHealthTime;
        protected float m_pInfluenceTemperatureHealthTime;

        /// <summary>
        /// Skill levels keyed by skill name; the constructor fills exactly seventeen entries.
        /// </summary>
        protected Dictionary<string, byte> m_pSkills = new Dictionary<string, byte>();

        public PlayerInfo(int id, ValueDictionary parameters) : base(id,parameters) {
			// skills
			ValueDictionary skills = parameters["skills"].ToDictionary();
			// Each level is cast from int to byte. In the default unchecked context this keeps
			// only the low eight bits, so a value of 300 would be stored as 44.
			m_pSkills["stealth"] = (byte)skills["stealth"].ToInt();
			m_pSkills["lockpick"] = (byte)skills["lockpick"].ToInt();
			m_pSkills["crafting"] = (byte)skills["crafting"].ToInt();
			m_pSkills["armor"] = (byte)skills["armor"].ToInt();
			m_pSkills["explosives"] = (byte)skills["explosives"].ToInt();
			m_pSkills["tech_weapon"] = (byte)skills["tech_weapon"].ToInt();
			m_pSkills["bio_weapon"] = (byte)skills["bio_weapon"].ToInt();
			m_pSkills["firearm_weapon"] = (byte)skills["firearm_weapon"].ToInt();
			m_pSkills["melee_weapon"] = (byte)skills["melee_weapon"].ToInt();
			m_pSkills["unarmed"] = (byte)skills["unarmed"].ToInt();
			m_pSkills["luck"] = (byte)skills["luck"].ToInt();
			m_pSkills["resistance"] = (byte)skills["resistance"].ToInt();
			m_pSkills["endurance"] = (byte)skills["endurance"].ToInt();
			m_pSkills["strength"] = (byte)skills["strength"].ToInt();
			m_pSkills["intelligence"] = (byte)skills["intelligence"].ToInt();
			m_pSkills["vision"] = (byte)skills["vision"].ToInt();
			m_pSkills["hearing"] = (byte)skills["hearing"].ToInt();

            // Tools.HoursToSeconds converts each hour value to seconds; the two resting factors
            // default to 1 when missing.
            m_pHungerTime = Tools.HoursToSeconds((float)parameters["hunger_time"]);
            m_pHungerRestingFactor = parameters.GetValue<float>("hunger_resting_factor",1f);

            m_pDehydrationTime = Tools.HoursToSeconds((float)parameters["dehydration_time"]);
            m_pDehydrationRestingFactor = parameters.GetValue<float>("dehydration_resting_factor",1f);

            m_pFatigueTime = Tools.HoursToSeconds((float)parameters["fatigue_time"]);
            m_pFatigueRestingTime = Tools.HoursToSeconds((float)parameters["fatigue_resting_time"]);

            // healthRestingInHour is converted with HoursToSeconds like the durations, while
            // temperature_threshold is stored unconverted.
            m_pHealthRestingInHour = Tools.HoursToSeconds((float)parameters["health_resting_in_hour"]);

            m_pTemperatureTime = Tools.HoursToSeconds((float)parameters["temperature_time"]);
            m_pTemperatureThreshold = (float)parameters["temperature_threshold"];

            m_pInfluenceHungerHealthTime = Tools.HoursToSeconds((float)parameters["influence_hunger_health_time"]);
            m_pInfluenceDehydrationHealthTime = Tools.HoursToSeconds((float)parameters["influence_dehydration_health_time"]);
            m_pInfluenceBleedingHealthTime = Tools.HoursToSeconds((float)parameters["influence_bleeding_health_time"]);
            m_pInfluenceTemperatureHealthTime = Tools.HoursToSeconds((float)parameters["influence_temperature_health_time"]);

            // These five are read from the inherited m_pParameters rather than the constructor
            // argument. The hearing and run temperature values below come through the inherited
            // GetValue, defaulting to 0.
            m_pWKe = (float)m_pParameters["wke"];
            m_pWKfa = (float)m_pParameters["wkfa"];
            m_pWKm = (float)m_pParameters["wkm"];
            m_pWKb = (float)m_pParameters["wkb"];
            m_pWKt = (float)m_pParameters["wkt"];

            m_pHearingRange = GetValue<float>("hearing_range",0f);
            m_pPhaseHearingRangeLimit = GetValue<float>("phase_hearing_range_limit",0f);

            m_pRunTemperatureBonus =  GetValue<float>("run_temperature_bonus",0f);
        }

        // Returns the current skill 
        public byte GetSkill(string id) { 
            // Uses the dictionary indexer, so any name other than the seventeen stored throws
            // KeyNotFoundException.
            return m_pSkills[id]; 
        }

        public float hungerTime { 
			get { return m_pHungerTime; }
		}

		public float dehydrationTime {
			get { return m_pDehydrationTime; }
		}

        public float hungerRestingFactor {
            get { return m_pHungerRestingFactor; }
        }

        public float dehydrationRestingFactor {
            get { return m_pDehydrationRestingFactor; }
        }

		public float fatigueTime {
			get { return m_pFatigueTime; }
		}

		public float fatigueRestingTime {
			get { return m_pFatigueRestingTime; }
		}

		public float healthRestingInHour {
			get { return m_pHealthRestingInHour; }
		}

		public float temperatureTime {
			get { return m_pTemperatureTime; }
		}

		public float temperatureThreshold {
			get { return m_pTemperatureThreshold; }
		}

		public float influenceHungerHealthTime {
			get { return m_pInfluenceHungerHealthTime; }
		}

		public float influenceDehydrationHealthTime {
			get { return m_pInfluenceDehydrationHealthTime; }
		}

		public float influenceBleedingHealthTime {
			get { return m_pInfluenceBleedingHealthTime; }
		}

		public float influenceTemperatureHealthTime {
			get { return m_pInfluenceTemperatureHealthTime; }
		}

        public float hearingRange {
            get { return m_pHearingRange; }
        }

        public float runTemperatureBonus {
            get { return m_pRunTemperatureBonus; }
        }

		public float wke {
			get { return m_pWKe; }
		}
		
		public float wkfa {
			get { return m_pWKfa; }
		}
		
		public float wkm {
			get { return m_pWKm; }
		}
		
		public float wkb {
			get { return m_pWKb; }
		}
		
		public float wkt {
			get { return m_pWKt; }
		}
    }
}
