/*
 * Tracks which BaseObjects are inside this trigger's collider. Physics enter and exit events add
 * objects to a set or remove them, creating or releasing a link with each one. Subclasses can veto
 * either step through the two virtual hooks, and the master flag lets a related AreaTrigger take
 * the events instead.
 */
using UnityEngine;
using alrato;

using System.Collections.Generic;


namespace alrato {
	[AddComponentMenu("LansaRix Studio/Triggers/Area")]
	public class AreaTrigger : Trigger {

		protected HashSet<BaseObject> m_pAcquiredObjects = new HashSet<BaseObject>();

		/// <summary>
		/// When set and the related trigger is an AreaTrigger, enter and exit events are handed to
		/// that trigger and this one's set is never touched.
		/// </summary>
		public bool m_relatedAreaIsMaster = false;


		protected virtual bool OnObjectAcquired(BaseObject obj) { return true; }
		protected virtual bool OnObjectReleased(BaseObject obj) { return true; }

		protected virtual void OnTriggerEnter(Collider other) {
			if(m_relatedAreaIsMaster) {
				Trigger related = this.relatedTrigger;
				if(related) {
					AreaTrigger areaTrigger = related as AreaTrigger;
					if(areaTrigger) {
						areaTrigger.OnTriggerEnter(other);
						return;
					}
				}
			}

			BaseObject obj = other.GetComponent<BaseObject>();
			if(!obj) return;

			if(OnObjectAcquired(obj)) {
				// Add returns false for an object already in the set, so a second enter event
				// creates no second link.
				if(m_pAcquiredObjects.Add(obj)) Tools.CreateLink(this, obj);
			}
		}

		protected virtual void OnTriggerExit(Collider other) {
			if(m_relatedAreaIsMaster) {
				Trigger related = this.relatedTrigger;
				if(related) {
					AreaTrigger areaTrigger = related as AreaTrigger;
					if(areaTrigger) {
						areaTrigger.OnTriggerExit(other);
						return;
					}
				}
			}

			BaseObject obj = other.GetComponent<BaseObject>();
			if(!obj) return;

			if(OnObjectReleased(obj)) {
				// Remove returns false for an object that was never acquired, so no link is
				// released for it.
				if(m_pAcquiredObjects.Remove(obj))
					ReleaseLink(obj);
			}
		}


		public HashSet<BaseObject> objects {
			get { return m_pAcquiredObjects; }
		}


		public override int type {
			get { return alrato.Trigger.Area; }
		}

	}

}
