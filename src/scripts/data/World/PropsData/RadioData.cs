/*
 * Radio prop data. A charge resource drains while the radio is on and switches it off when empty.
 * The current clip index and playback time are persisted under "radio". Clip lookup is clamped to
 * the info's clip list, and noise is produced only while the radio is on.
 */
namespace alrato {
    using UnityEngine;
    public class RadioData : PropsData {
        /// <summary>
        /// Defaults to 0, so a new radio cannot be switched on until Recharge or Deserialize gives
        /// it charge.
        /// </summary>
        protected float m_pResource;
        protected bool m_pActivated;
        protected bool m_pDead; // serialize 
        protected float m_pTime; // serialize 

        /// <summary>
        /// -1 means no clip has been chosen yet. GetClip clamps it to index 0, and GetNextClip
        /// moves it to 0 first.
        /// </summary>
        protected int m_pCurrentClip = -1; // serialize
        public RadioData(RadioInfo info) : base(info) {

        }
		public override Value Serialize(){
			var dict = base.Serialize().ToDictionary();
            var ivalue = new ValueDictionary();

            ivalue["current_clip"] = m_pCurrentClip;
            ivalue["activated"] = m_pActivated;
            ivalue["dead"] = m_pDead;
            ivalue["time"] = m_pTime;
            ivalue["resource"] = m_pResource;

            dict["radio"] = ivalue;
			return dict;
		}

		public override bool Deserialize(Value  value){
			base.Deserialize(value);

            var ivalue = value["radio"].ToDictionary();
            m_pCurrentClip = (int)ivalue["current_clip"];
            m_pActivated = (bool)ivalue["activated"];
            m_pDead = (bool)ivalue["dead"];
            m_pTime = (float)ivalue["time"];
            m_pResource = (float)ivalue["resource"];
			return true;
		}

        /// <summary>
        /// Skipped when dead or when the entity is not a Radio. It copies the audio position each
        /// tick so Serialize stores where playback is.
        /// </summary>
        public override void Update() {
            if (isDead || radio == null)
                return;

            m_pTime = radio.audio.time;
            if (m_pActivated) {
                m_pResource = Mathf.Clamp(m_pResource - Tools.DeltaValue01(radioInfo.energyConsumptionTime, CoreManager.logicDeltaTime),0, radioInfo.energyResource);
                if(!isCharged){m_pActivated = false;}
            }
        }

        public void Recharge(float energy) {
            m_pResource = Mathf.Clamp(m_pResource + energy, 0, radioInfo.energyResource);
        }

        /// <summary>
        /// Returns the resulting state rather than success. For example, Activate(true) with 0
        /// charge leaves the radio off and returns false, and Activate(false) on a live radio
        /// returns false.
        /// </summary>
        public bool Activate(bool v, EntityData activator) {
            if (isDead)
                return false;

            if (!isCharged)
                m_pActivated = false;
            else
                m_pActivated = v;

            return m_pActivated;
        }

        /// <summary>
        /// Carries the remaining charge over into the item data produced when the radio is used.
        /// </summary>
        public override BaseEntityData CreateOnUseData() {
            var data = base.CreateOnUseData() as RadioItemData;
            data.energyResource = m_pResource;
            return data;
        }

        public AudioClip GetCurrentClip() {
            return GetClip(m_pCurrentClip);
        }

        /// <summary>
        /// Playback restarts at time 0 for the next clip. Past the last clip, the index keeps
        /// growing but the clamp returns the last clip; with 3 clips, index 5 plays clips[2].
        /// </summary>
        public AudioClip GetNextClip() {
            m_pTime = 0;
            return GetClip(++m_pCurrentClip);
        }

        /// <summary>
        /// An empty clip list gives null; otherwise the index is clamped into [0, Length - 1]
        /// before the music lookup.
        /// </summary>
        public AudioClip GetClip(int clip) {
            var clips = radioInfo.clips;
            if (clips.Length < 1)
                return null;

            return InfoManager.GetMusic(clips[Mathf.Clamp(clip, 0, clips.Length - 1)]);
        }
        public Radio radio {get { return entity as Radio; }}
        public RadioInfo radioInfo { get { return entityInfo as RadioInfo; } }
        public bool isActivated { get { return m_pActivated; } }
        public bool isDead { get { return m_pDead; } }
        public float energyResourceNormalized { get { return m_pResource; } }
        public bool isCharged { get { return m_pResource > 0; } }
        /// <summary>
        /// Pickup is allowed only when the info names a transform-on-use id other than -1.
        /// </summary>
        public override bool canPickup { get { return entityInfo.transformOnUseId != -1; } }
        /// <summary>
        /// The radio is heard only while on; otherwise it reports 0 noise distance.
        /// </summary>
        public override float noiseDistance { get { return m_pActivated ? baseEntityInfo.noiseDistance : 0f; } }
    }
}
