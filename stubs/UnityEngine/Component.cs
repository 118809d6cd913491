// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the part of a GameObject, its lookups forwarded to the object,
// and the life-cycle state (awoken, enabled, started) the frame loop keeps for every component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_gameObject;

		// Life cycle, kept by the engine (GameObject.Refresh, EngineLoop).
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_onEnabled;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return (object)m_gameObject == null ? null : m_gameObject.transform; } }

		internal override string GetName() { return (object)m_gameObject == null ? base.GetName() : m_gameObject.name; }
		internal override void SetName(string value) { if ((object)m_gameObject == null) base.SetName(value); else m_gameObject.name = value; }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		// Enables or disables a component that has an on/off switch (Behaviour, and the stand-ins' Collider, Renderer, …),
		// sending OnEnable/OnDisable when the object is active.
		internal void SetEnabledState(bool value)
		{
			if (m_enabled == value) return;
			m_enabled = value;
			if ((object)m_gameObject != null) m_gameObject.Refresh(this);
		}

		#region GetComponent forwarding

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_gameObject.GetComponents<T>(results); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_gameObject.GetComponentsInChildren<T>(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_gameObject.GetComponentsInChildren<T>(includeInactive, results); }
		public Component GetComponentInParent(Type type) { return m_gameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type type) { return m_gameObject.GetComponentsInParent(type); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive) { return m_gameObject.GetComponentsInParent(type, includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

		#endregion

		#region messages

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_gameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

		#endregion
	}

	public class Behaviour : Component
	{
		public bool enabled
		{
			get { return m_enabled; }
			set { SetEnabledState(value); }
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && (object)m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
