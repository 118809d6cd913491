// Stand-in for UnityEngine.Object: names, ids, deferred Destroy, Instantiate (deep copy of a GameObject tree), Find, and the "destroyed equals null" comparison.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId = 1;

		private string m_name = "";
		private int m_instanceId;
		internal bool m_destroyed;
		internal bool m_destroying;

		public Object()
		{
			m_instanceId = s_nextId++;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }

		public int GetInstanceID() { return m_instanceId; }

		// Called when Resources makes this asset for a path (a placeholder type); an asset that has a plain description
		// next to it (e.g. a RuntimeAnimatorController's JSON) reads it here.
		internal virtual void OnLoadedAsResource(string path) { }

		internal void NewInstanceId() { m_instanceId = s_nextId++; m_destroyed = false; m_destroying = false; }

		public override int GetHashCode() { return m_instanceId; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) return false;
			return Same(this, o);
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		#region null comparison

		internal static bool IsNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		private static bool Same(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an && bn) return true;
			if (an || bn) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		#endregion

		#region Destroy

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			// allowDestroyingAssets is ignored here, so an asset is destroyed like any scene
			// object. Unity refuses to destroy an asset unless this argument is true.
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null)
			{
				Component c = target as Component;
				if ((object)c != null) go = c.gameObject;
			}
			if (IsNull(go)) return;
			// This marks the root of the target's hierarchy even when the target is a child. Unity
			// applies DontDestroyOnLoad only to root GameObjects and only warns for others.
			go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		#endregion

		#region Instantiate

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Instantiate(original, null, false, default(Vector3), default(Quaternion), false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Instantiate(original, null, true, position, rotation, false);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Instantiate(original, parent, false, default(Vector3), default(Quaternion), false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return ObjectCloner.Instantiate(original, parent, false, default(Vector3), default(Quaternion), instantiateInWorldSpace);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Instantiate(original, parent, true, position, rotation, false);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		#endregion

		#region Find

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
				foreach (Component c in go.m_components)
				{
					if (!IsNull(c) && type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			return result.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		#endregion
	}
}
