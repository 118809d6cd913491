using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A scene object the player can see, aim at, use, highlight and activate; spawned from an ObjectInfo.
	/// </summary>
	public abstract class BaseObject : CoreObject, IHighlightable
	{
		#region Fields
		// Centre of the object in its local space
		public Vector3 m_centerOffset = Vector3.zero;

		// Highlight of the object's renderers (taken from the GameObject when not set)
		public Highlightable m_highlightObject = null;

		protected ObjectInfo m_pInfo = null;
		protected bool m_pVisible = true;
		protected BuildingFloor m_pFloor = null;
		#endregion

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			if (m_highlightObject == null)
			{
				m_highlightObject = GetComponent<Highlightable>();
			}
		}
		#endregion

		#region Spawn
		// Called by ObjectTools.Spawn right after the prefab is instantiated
		public virtual void Spawn(ObjectInfo info)
		{
			m_pInfo = info;
		}
		#endregion

		#region Highlight
		public virtual void Highlight()
		{
			Highlight(Consts.HC_ENTITY);
		}

		public virtual void Highlight(Color color)
		{
			if (m_highlightObject != null && canHighlight)
			{
				m_highlightObject.Highlight(color);
			}
		}
		#endregion

		#region Activation
		public virtual bool Activate(ActivationData data)
		{
			return false;
		}

		public bool Activate(ActivationType type)
		{
			return Activate(new ActivationData(type, null));
		}

		public bool Activate(bool v)
		{
			return Activate(v, null);
		}

		public bool Activate(bool v, CoreObject sender)
		{
			return Activate(new ActivationData(v ? ActivationType.Activation : ActivationType.Deactivation, sender));
		}
		#endregion

		#region Visibility
		protected virtual void SetVisible(bool v)
		{
			m_pVisible = v;
			UpdateVisible();
		}

		public virtual void UpdateVisible()
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.enabled = m_pVisible;
			}
		}
		#endregion

		#region Environment
		public virtual void SetFloor(BuildingFloor f)
		{
			m_pFloor = f;
		}
		#endregion

		#region Properties
		public ObjectInfo info
		{
			get { return m_pInfo; }
		}

		public virtual bool canUse
		{
			get { return false; }
		}

		public virtual bool canHighlight
		{
			get { return false; }
		}

		public virtual bool canAim
		{
			get { return false; }
		}

		public virtual bool isActivated
		{
			get { return false; }
		}

		public bool visible
		{
			get { return m_pVisible; }
			set { SetVisible(value); }
		}

		public override Vector3 center
		{
			get
			{
				Transform t = transform;
				return t.position + t.rotation * m_centerOffset;
			}
		}

		// World bounds of the object: its collider's, else a point at its centre
		public virtual Bounds bounds
		{
			get
			{
				Collider c = GetComponent<Collider>();
				if (c != null && c.enabled)
				{
					return c.bounds;
				}

				return new Bounds(center, Vector3.zero);
			}
		}

		public BuildingFloor floor
		{
			get { return m_pFloor; }
		}
		#endregion
	}
}
