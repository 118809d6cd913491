// Stand-in for Unity's message dispatch: finds Awake/Update/OnTriggerEnter/SendMessage targets by name through reflection,
// on the concrete type and its bases (public or not), the most derived declaration winning; the lookup is cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags C_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static readonly MethodInfo[] s_none = new MethodInfo[0];

		private static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		// The methods named so, taking no or one parameter, declared on the most derived class that declares any.
		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			lock (s_cache)
			{
				if (!s_cache.TryGetValue(type, out byName))
				{
					byName = new Dictionary<string, MethodInfo[]>();
					s_cache[type] = byName;
				}
				MethodInfo[] found;
				if (byName.TryGetValue(name, out found)) return found;
				found = s_none;
				for (Type t = type; !IsEngineBase(t); t = t.BaseType)
				{
					List<MethodInfo> list = null;
					foreach (MethodInfo m in t.GetMethods(C_FLAGS))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
						if (list == null) list = new List<MethodInfo>();
						list.Add(m);
					}
					if (list != null) { found = list.ToArray(); break; }
				}
				byName[name] = found;
				return found;
			}
		}

		private static MethodInfo Select(MethodInfo[] candidates, object arg, bool hasArg)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				bool fits = arg == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(arg) || (pt.IsPrimitive && arg.GetType().IsPrimitive);
				if (fits && one == null) one = m;
			}
			return hasArg ? one ?? none : none;
		}

		// Calls the message on one component; true when the component has a method of that name.
		internal static bool Send(Component target, string name, object arg, bool hasArg)
		{
			if (Object.IsNull(target)) return false;
			MethodInfo[] candidates = Find(target.GetType(), name);
			if (candidates.Length == 0) return false;
			MethodInfo m = Select(candidates, arg, hasArg);
			if (m == null && !hasArg) return false;
			if (m == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": no overload fits the argument", target);
				return true;
			}
			object[] args;
			if (m.GetParameters().Length == 0) args = null;
			else
			{
				Type pt = m.GetParameters()[0].ParameterType;
				object v = arg;
				if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
				else if (v != null && pt.IsPrimitive && !pt.IsInstanceOfType(v)) v = System.Convert.ChangeType(v, pt);
				args = new object[] { v };
			}
			Invoke(target, m, args);
			return true;
		}

		internal static bool Send(Component target, string name)
		{
			return Send(target, name, null, false);
		}

		internal static object Invoke(Component target, MethodInfo m, object[] args)
		{
			object result = null;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			// Every message method that returns an enumerator is run as a coroutine here, while
			// Unity reports a script error for an Update that is a coroutine.
			if (routine != null && (object)mb != null) mb.StartCoroutine(routine);
			return result;
		}
	}
}
