/*
 * Gives every scripted object counted links to other objects, signals by id and a settings
 * callback. Repeated CreateLink calls for a pair are counted; only the first adds the link and
 * fires OnCreateLink, and the matching last DestroyLink drops it. Dropping a link removes the
 * handlers the other object connected to this one's signals and fires OnDestroyLinks. EmitSignal
 * wraps its arguments into Values and calls each handler whose receiver is still alive. OnDestroy
 * drops every link and clears all signals.
 */
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	public delegate Value SignalDelegate(CoreObject sender, int type, params Value[] data);

	public interface ILinkable
	{
		void CreateLink(ILinkable another);
		void DestroyLink(ILinkable another);
	}

	public interface IApplySettings
	{
		bool OnApplySettings(SettingsType settingsType, Value settings);
	}

	public interface ISerializable
	{
		Value Serialize();
		bool Deserialize(Value value);
	}

	/// <summary>
	/// Base of every scripted object: mutual links, signals by id and settings callbacks.
	/// </summary>
	public abstract class CoreObject : MonoBehaviour, ILinkable, IApplySettings
	{
		// Object types
		public const int Base		= 0;
		/// <summary>
		/// Codes returned by objectType; this base class returns Base.
		/// </summary>
		public const int Entity		= 1;
		public const int Controller	= 2;
		public const int Handler	= 3;
		public const int Manager	= 4;
		public const int Spawner	= 5;
		public const int Trigger	= 6;

		protected Transform m_pTransform;

		private List<ILinkable> m_pLinks = new List<ILinkable>();
		/// <summary>
		/// How many times each link was created; m_pLinks holds each linked object once, and both
		/// collections gain and lose entries together.
		/// </summary>
		private Dictionary<ILinkable, int> m_pLinkCounts = new Dictionary<ILinkable, int>();
		/// <summary>
		/// For each signal id, the connected receivers with their handlers; one receiver may be
		/// listed under several ids.
		/// </summary>
		private Dictionary<int, List<KeyValuePair<CoreObject, SignalDelegate>>> m_pSignals = new Dictionary<int, List<KeyValuePair<CoreObject, SignalDelegate>>>();
		private bool m_pEnable = true;
		private string m_pUid;

		// Protected methods
		protected virtual void Awake()
		{
			m_pTransform = transform;
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			DestroyLinks();
			m_pSignals.Clear();
		}

		// Links
		// A link is counted: each CreateLink of a pair is undone by one DestroyLink.
		public void CreateLink(ILinkable another)
		{
			if (another == null || (object)another == this)
				return;

			int count;
			m_pLinkCounts.TryGetValue(another, out count);
			m_pLinkCounts[another] = count + 1;
			// Only the first creation adds the link and calls OnCreateLink, so three CreateLink
			// calls for the same object need three DestroyLink calls before it is dropped.
			if (count > 0)
				return;

			m_pLinks.Add(another);
			OnCreateLink(another);
		}

		public void DestroyLink(ILinkable another)
		{
			int count;
			if (another == null || !m_pLinkCounts.TryGetValue(another, out count))
				return;

			// A count of 3 goes down to 2; only at 1 is the link actually dropped.
			if (count > 1)
				m_pLinkCounts[another] = count - 1;
			else
				DropLink(another);
		}

		private void DropLink(ILinkable another)
		{
			if (m_pLinks.Remove(another))
			{
				m_pLinkCounts.Remove(another);

				CoreObject core = another as CoreObject;
				// The cast to object makes this a plain reference check, so a destroyed Unity
				// object still has its handlers disconnected.
				if ((object)core != null)
					DisconnectSignals(core);

				OnDestroyLinks(new List<ILinkable>() { another });
			}
		}

		public void ReleaseLink(ILinkable another)
		{
			Tools.DestroyLink(this, another);
		}

		public void DestroyLinks()
		{
			// The links are copied and cleared first, so the loop runs over a fixed list, and each
			// link is dropped at once whatever its count.
			List<ILinkable> links = new List<ILinkable>(m_pLinks);
			m_pLinks.Clear();
			m_pLinkCounts.Clear();

			foreach (ILinkable another in links)
			{
				CoreObject core = another as CoreObject;
				if ((object)core != null)
				{
					DisconnectSignals(core);
					// On the other CoreObject the link back to this object is dropped whatever its
					// count there, and its OnDestroyLinks gets this object alone.
					core.DropLink(this);
				}
				else
					another.DestroyLink(this);
			}

			// OnDestroyLinks is called once with every dropped link, not once per link.
			if (links.Count > 0)
				OnDestroyLinks(links);
		}

		public bool IsLinked(ILinkable another)
		{
			return m_pLinks.Contains(another);
		}

		public virtual void OnCreateLink(ILinkable another)
		{
		}

		public virtual void OnDestroyLinks(List<ILinkable> links)
		{
		}

		public virtual bool OnApplySettings(SettingsType settingsType, Value settings)
		{
			return true;
		}

		// Signals
		public void ConnectSignal(int id, CoreObject receiver, SignalDelegate handler)
		{
			List<KeyValuePair<CoreObject, SignalDelegate>> handlers;
			if (!m_pSignals.TryGetValue(id, out handlers))
			{
				handlers = new List<KeyValuePair<CoreObject, SignalDelegate>>();
				m_pSignals[id] = handlers;
			}

			foreach (KeyValuePair<CoreObject, SignalDelegate> pair in handlers)
			{
				// The same receiver with the same handler is kept once per id; a different handler
				// of that receiver is added beside it.
				if ((object)pair.Key == receiver && pair.Value == handler)
					return;
			}

			handlers.Add(new KeyValuePair<CoreObject, SignalDelegate>(receiver, handler));
		}

		public void DisconnectSignal(int id, CoreObject receiver)
		{
			List<KeyValuePair<CoreObject, SignalDelegate>> handlers;
			if (m_pSignals.TryGetValue(id, out handlers))
				handlers.RemoveAll(pair => (object)pair.Key == receiver);
		}

		private void DisconnectSignals(CoreObject another)
		{
			foreach (List<KeyValuePair<CoreObject, SignalDelegate>> handlers in m_pSignals.Values)
				handlers.RemoveAll(pair => (object)pair.Key == another);
		}

		public void EmitSignal(int id)
		{
			Emit(id, new Value[0]);
		}

		// Each argument is wrapped into a Value; a Value[] passed alone is the list of arguments itself.
		public void EmitSignal(int id, params object[] args)
		{
			// EmitSignal(5, 3, "a") makes two Values, while EmitSignal(5, arr) with a Value[] arr
			// passes arr itself; a null args array becomes a single null element.
			Value[] values = args != null && args.Length == 1 ? args[0] as Value[] : null;
			if (values == null)
			{
				values = new Value[args == null ? 1 : args.Length];
				for (int i = 0; args != null && i < args.Length; ++i)
					values[i] = args[i] is Value ? (Value)args[i] : new Value(args[i]);
			}

			Emit(id, values);
		}

		private void Emit(int id, Value[] args)
		{
			List<KeyValuePair<CoreObject, SignalDelegate>> handlers;
			if (!m_pSignals.TryGetValue(id, out handlers))
				return;

			// The loop runs over a copy, so handlers can connect or disconnect during emission;
			// the overloaded Unity == skips receivers that have been destroyed.
			foreach (KeyValuePair<CoreObject, SignalDelegate> pair in handlers.ToArray())
			{
				if (pair.Key != null)
					pair.Value(this, id, args);
			}
		}

		// Fields
		public IEnumerable<ILinkable> links
		{
			get { return m_pLinks; }
		}

		public virtual int objectType
		{
			get { return Base; }
		}

		public virtual int type
		{
			get { return 0; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public virtual Vector3 center
		{
			get { return position; }
		}

		public Transform parent
		{
			get { return transform.parent; }
			set { transform.parent = value; }
		}

		public virtual string uid
		{
			get { return m_pUid; }
			set { m_pUid = value; }
		}

		public bool enable
		{
			get { return m_pEnable; }
			set { m_pEnable = value; }
		}
	}
}
