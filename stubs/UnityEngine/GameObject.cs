// Stand-in for UnityEngine.GameObject: components, active state (Awake/OnEnable/OnDisable as Unity sends them), layer, tag,
// Find by name/path/tag, and SendMessage/BroadcastMessage/SendMessageUpwards.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_live;				// in the scene; false for a prefab template loaded by Resources
		internal bool m_dontDestroyOnLoad;
		private int m_layer;
		private string m_tag = "Untagged";
		private bool m_isStatic;

		public GameObject() : this(true, "New Game Object") { }

		public GameObject(string name) : this(true, name) { }

		public GameObject(string name, params Type[] components) : this(true, name)
		{
			if (components == null) return;
			foreach (Type t in components) AddComponent(t);
		}

		private GameObject(bool live, string name)
		{
			this.name = name;
			m_live = live;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (live) EngineLoop.RegisterGameObject(this);
		}

		// A GameObject outside the scene: a prefab template, which never receives messages.
		internal static GameObject CreateTemplate(string name)
		{
			return new GameObject(false, name);
		}

		#region properties

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_layer; }
			// Any int is stored as the layer here, while Unity logs an error for a layer outside 0
			// to 31.
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any non-empty string becomes the tag here, and null or empty becomes "Untagged";
			// Unity instead rejects a tag that is not defined in the project's tag list.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool isStatic
		{
			get { return m_isStatic; }
			set { m_isStatic = value; }
		}

		/// <summary>
		/// This is a plain string comparison, so a tag that was never defined simply gives false;
		/// Unity reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf) return false;
				}
				return true;
			}
		}

		// Live in the scene and active: the state in which components receive messages.
		internal bool IsLiveActive { get { return m_live && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			RefreshTree();
		}

		#endregion

		#region life cycle

		// Brings every component of this object and its children in line with its active/enabled state.
		internal void RefreshTree()
		{
			if (!m_live) return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree)
			{
				Component[] comps = go.m_components.ToArray();
				foreach (Component c in comps) go.Refresh(c);
			}
		}

		internal void CollectTree(List<GameObject> result)
		{
			result.Add(this);
			foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.CollectTree(result);
		}

		// Awake on the first activation, then OnEnable/OnDisable as the component's enabled and active state change.
		internal void Refresh(Component c)
		{
			if (!m_live || c.m_destroyed || c.m_destroying || c is Transform || !ReferenceEquals(c.m_gameObject, this)) return;
			bool active = IsLiveActive;
			if (active && !c.m_awoken)
			{
				c.m_awoken = true;
				Messages.Send(c, "Awake");
				if (c.m_destroyed) return;
				active = IsLiveActive;
			}
			bool on = active && c.m_enabled;
			if (on && !c.m_onEnabled)
			{
				c.m_onEnabled = true;
				Messages.Send(c, "OnEnable");
			}
			else if (!on && c.m_onEnabled)
			{
				c.m_onEnabled = false;
				Messages.Send(c, "OnDisable");
			}
			if (!IsLiveActive)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) Coroutines.StopAll(mb);
			}
		}

		#endregion

		#region AddComponent

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component type", this);
				return null;
			}
			if (componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + componentType.Name, this);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(req.m_Type0);
				AddRequired(req.m_Type1);
				AddRequired(req.m_Type2);
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because it already has one", this);
				return null;
			}
			Component c = CreateComponent(componentType);
			Attach(c);
			Refresh(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		private void AddRequired(Type t)
		{
			if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) return;
			if (GetComponent(t) == null) AddComponent(t);
		}

		internal static Component CreateComponent(Type type)
		{
			try
			{
				return (Component)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		// Puts a component on this object without sending it anything.
		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			if (m_live) EngineLoop.RegisterComponent(c);
		}

		#endregion

		#region GetComponent

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return (object)c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type) return c;
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			CollectOwn(type, result);
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		private void CollectOwn(Type type, List<Component> result)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c)) result.Add(c);
			}
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponent(type);
				if ((object)c != null) return c;
			}
			foreach (Transform child in m_transform.m_children)
			{
				Component c = child.m_gameObject.GetComponentInChildren(type, includeInactive);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return (object)c == null ? default(T) : (T)(object)c;
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (includeInactive || activeInHierarchy) CollectOwn(type, result);
			foreach (Transform child in m_transform.m_children) child.m_gameObject.CollectInChildren(type, includeInactive, result);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren<T>(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.m_gameObject.GetComponent(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return (object)c == null ? default(T) : (T)(object)c;
		}

		public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (includeInactive || t.m_gameObject.activeInHierarchy) t.m_gameObject.CollectOwn(type, result);
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInParent(typeof(T), includeInactive));
		}

		private static T[] Cast<T>(Component[] comps)
		{
			T[] result = new T[comps.Length];
			for (int i = 0; i < comps.Length; i++) result[i] = (T)(object)comps[i];
			return result;
		}

		#endregion

		#region messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }

		private void SendMessage(string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = SendOwn(methodName, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver && IsLiveActive) NoReceiver(methodName);
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, false, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendMessageUpwards(methodName, value, true, options); }

		private void SendMessageUpwards(string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (t.m_gameObject.SendOwn(methodName, value, hasArg)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver && IsLiveActive) NoReceiver(methodName);
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, false, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, true, options); }

		private void BroadcastMessage(string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			bool received = false;
			foreach (GameObject go in tree)
			{
				if (go.SendOwn(methodName, value, hasArg)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver && IsLiveActive) NoReceiver(methodName);
		}

		// Sends to every component of this object (messages are not sent to inactive objects).
		private bool SendOwn(string methodName, object value, bool hasArg)
		{
			if (!IsLiveActive) return false;
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				if (c.m_destroyed || c is Transform) continue;
				if (Messages.Send(c, methodName, value, hasArg)) received = true;
			}
			return received;
		}

		private void NoReceiver(string methodName)
		{
			Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
		}

		#endregion

		#region Find

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineLoop.LiveGameObjects())
				{
					if (go.name == name && go.activeInHierarchy) return go;
				}
				return null;
			}
			bool rootOnly = name[0] == '/';
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.name != first) continue;
				if (rootOnly && (object)go.m_transform.m_parent != null) continue;
				Transform t = rest.Length == 0 ? go.m_transform : go.m_transform.Find(rest);
				if ((object)t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag just yields an empty array here, where Unity throws a UnityException
		/// saying the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.m_tag == tag && go.activeInHierarchy) result.Add(go);
			}
			return result.ToArray();
		}

		#endregion
	}
}
