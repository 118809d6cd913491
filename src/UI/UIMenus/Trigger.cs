/*
 * Base class for trigger components. It caches the collider in Awake, holds an optional related
 * object, and resolves which trigger should act through relatedTrigger, useTrigger and
 * targetTrigger. Subclasses report a type constant, and every trigger reports objectType 2.
 */
using UnityEngine;


namespace alrato {
	public abstract class Trigger : BaseObject {

		// Trigger types (ObjectTools.GetObjectFilter; AimTrigger 1, AreaTrigger 7, TransparentTrigger 9)
		public const int Aim				= 1;
		public const int BuildingFloorArea	= 2;
		public const int SceneEntryPoint	= 3;
		public const int Event				= 4;
		public const int Area				= 7;
		public const int Transparent		= 9;

		/// <summary>
		/// May be any CoreObject; it counts as a trigger only when it is a Trigger subclass.
		/// </summary>
		public CoreObject m_relatedObject;

		protected Collider m_collider;


		protected override void Awake() {
			base.Awake();
			if(!m_collider) m_collider = GetComponent<Collider>();
		}


		/// <summary>
		/// Prefers m_highlightObject; otherwise highlights the related object if it implements
		/// IHighlightable.
		/// </summary>
		public override void Highlight() {
			if(m_highlightObject) m_highlightObject.Highlight();
			else {
				IHighlightable hl = m_relatedObject as IHighlightable;
				if(hl != null) hl.Highlight();
			}
		}


		public CoreObject relatedObject {
			get { return m_relatedObject; }
		}

		public Trigger relatedTrigger {
			get {
				if(m_relatedObject) return m_relatedObject as Trigger;
				return null;
			}
		}

		/// <summary>
		/// Falls back to this trigger when the related object is missing or is not a Trigger.
		/// </summary>
		public Trigger useTrigger {
			get {
				if(m_relatedObject) {
					Trigger t = m_relatedObject as Trigger;
					if(t) return t;
				}
				return this;
			}
		}

		/// <summary>
		/// Only AimTrigger instances are redirected to their useTrigger.
		/// </summary>
		public Trigger targetTrigger {
			get {
				AimTrigger at = this as AimTrigger;
				if(at) return at.useTrigger;
				return this;
			}
		}


		public Collider collider { get { return m_collider; } }

		public abstract int type { get; }

		public override int objectType {
			get { return 2; }
		}

	}

}
