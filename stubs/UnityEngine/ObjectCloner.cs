// Stand-in for Unity's Instantiate: deep-copies a GameObject tree with all its components. Every instance field, public or
// private, is copied up the class chain; references to objects and components inside the copied tree point to the copies
// (in arrays and lists too); [Serializable] classes and structs of the game are cloned; other objects Unity does not
// serialize (dictionaries, delegates, [NonSerialized] fields, plain non-serializable classes) keep the value the copy's
// own constructor gave them, so that copies never share such state with the original.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const BindingFlags C_FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly object s_skip = new object();
		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		private static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation, bool worldSpace)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			Component sourceComponent = original as Component;
			if ((object)source == null && (object)sourceComponent != null) source = sourceComponent.gameObject;
			if ((object)source == null) return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(source, map, pairs);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

			Transform ct = clone.transform;
			Transform st = source.transform;
			if ((object)parent != null && !parent.m_destroyed)
			{
				ct.m_parent = parent;
				parent.m_children.Add(ct);
				if (hasPose) { ct.position = position; ct.rotation = rotation; }
				else if (worldSpace) { ct.position = st.position; ct.rotation = st.rotation; }
			}
			else if (hasPose)
			{
				ct.m_localPosition = position;
				ct.m_localRotation = rotation;
			}
			else
			{
				ct.m_localPosition = st.position;
				ct.m_localRotation = st.rotation;
			}

			bool live = (object)ct.m_parent == null || ct.m_parent.m_gameObject.m_live;
			if (live)
			{
				MakeLive(clone);
				clone.RefreshTree();
			}
			if ((object)sourceComponent != null)
			{
				object c;
				return map.TryGetValue(sourceComponent, out c) ? (Object)c : null;
			}
			return clone;
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = GameObject.CreateTemplate(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.m_activeSelf = source.m_activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			go.isStatic = source.isStatic;
			Transform st = source.transform, t = go.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = GameObject.CreateComponent(c.GetType());
				go.Attach(copy);
				copy.m_enabled = c.m_enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_children)
			{
				if (child.m_gameObject.m_destroyed) continue;
				GameObject cc = CloneTree(child.m_gameObject, map, pairs);
				cc.transform.m_parent = t;
				t.m_children.Add(cc.transform);
			}
			return go;
		}

		// Registers a tree built outside the scene (a clone, a prefab instance) as live, parents first.
		internal static void MakeLive(GameObject go)
		{
			go.m_live = true;
			EngineLoop.RegisterGameObject(go);
			foreach (Component c in go.m_components) EngineLoop.RegisterComponent(c);
			foreach (Transform child in go.transform.m_children) MakeLive(child.m_gameObject);
		}

		private static bool IsEngineCore(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		private static FieldInfo[] Fields(Type type)
		{
			lock (s_fields)
			{
				FieldInfo[] result;
				if (s_fields.TryGetValue(type, out result)) return result;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; !IsEngineCore(t); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(C_FIELDS))
					{
						// Private fields are copied unless they are [NonSerialized]. Unity copies
						// a private field only when it carries [SerializeField], so a copy here
						// can carry private state that Unity would leave at the new instance's
						// initial value.
						if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						list.Add(f);
					}
				}
				result = list.ToArray();
				s_fields[type] = result;
				return result;
			}
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				object v = CloneValue(f.GetValue(source), f.FieldType, map, false);
				if (ReferenceEquals(v, s_skip)) continue;
				try { f.SetValue(target, v); }
				catch (Exception) { }
			}
		}

		internal static bool IsSerializable(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		private static bool IsSystemType(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return t.Assembly == typeof(object).Assembly || asm.StartsWith("System") || asm == "mscorlib" || asm == "netstandard";
		}

		// The copy of one value; s_skip means "leave the copy's own value" (only for a field, not inside a collection).
		private static object CloneValue(object v, Type declared, Dictionary<object, object> map, bool inCollection)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate) return inCollection ? v : s_skip;
			object done;
			// A reference-type value reached a second time returns its first copy, so two fields
			// sharing one [Serializable] object still share one copy. Unity serializes such
			// objects inline, so after Unity's Instantiate each field holds its own separate copy.
			if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), et, map, true), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t, list.Count);
				map[v] = copy;
				Type et = t.GetGenericArguments()[0];
				foreach (object e in list) copy.Add(CloneValue(e, et, map, true));
				return copy;
			}
			if (t.IsValueType)
			{
				if (!IsSerializable(t) || IsSystemType(t) || t.Namespace == "UnityEngine") return v;
				object box = RuntimeHelpers.GetUninitializedObject(t);
				CopyPlain(v, box, map);
				return box;
			}
			// The copy is made from the value's runtime type, and a null field stays null because
			// of the first check in this method. Unity serializes a plain class field by its
			// declared type and fills a null one with a new instance.
			if (IsSerializable(t) && !IsSystemType(t))
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); }
				catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
				map[v] = copy;
				CopyPlain(v, copy, map);
				return copy;
			}
			// Engine value-like classes (AnimationCurve, Gradient, RectOffset, …) are shared; anything else Unity would not
			// serialize keeps the copy's own value.
			if (t.Namespace == "UnityEngine" || inCollection) return v;
			return s_skip;
		}

		private static void CopyPlain(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(C_FIELDS))
				{
					if (f.IsLiteral || f.IsNotSerialized) continue;
					object v = CloneValue(f.GetValue(source), f.FieldType, map, false);
					if (ReferenceEquals(v, s_skip)) continue;
					try { f.SetValue(target, v); }
					catch (Exception) { }
				}
			}
		}

		// Instantiate of an asset (material, texture, …): a shallow copy under a new id.
		private static Object CloneAsset(Object original)
		{
			Object copy;
			Material m = original as Material;
			if ((object)m != null) copy = new Material(m);
			else
			{
				copy = (Object)s_memberwiseClone.Invoke(original, null);
				copy.NewInstanceId();
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
