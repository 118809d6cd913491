// Stand-in for NGUI's EventDelegate: a callback kept in the widgets' onClick/onChange lists, either a delegate set from code
// or a target behaviour and a method name set in a prefab ({"mTarget": {"ref": "", "type": "X"}, "mMethodName": "M"}),
// and the static helpers that run, add, set and remove them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public bool oneShot = false;

	[NonSerialized] Callback mCachedCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call) { Set(call); }

	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public bool isEnabled
	{
		get
		{
			if (mCachedCallback != null && mTarget == null) return true;
			return mTarget != null && mTarget.enabled;
		}
	}

	public void Set(Callback call)
	{
		Clear();
		if (call == null) return;
		mCachedCallback = call;
		mTarget = call.Target as MonoBehaviour;
		mMethodName = call.Method.Name;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
	}

	// Runs the callback; false when there is nothing to run.
	public bool Execute()
	{
		Callback call = Get();
		if (call == null) return false;
		call();
		return true;
	}

	Callback Get()
	{
		if (mCachedCallback != null) return mCachedCallback;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;

		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			// Only a parameterless method returning void is found here, so a target method that
			// takes arguments is reported as missing. NGUI's EventDelegate can also call methods
			// with parameters, filling them from its serialized parameter list.
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void))
			{
				mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
				return mCachedCallback;
			}
		}

		Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
		return null;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback)
		{
			Callback call = (Callback)obj;
			if (call.Equals(mCachedCallback)) return true;
			MonoBehaviour mb = call.Target as MonoBehaviour;
			return mb != null && mTarget == mb && string.Equals(mMethodName, call.Method.Name);
		}
		EventDelegate del = obj as EventDelegate;
		if (del != null) return mTarget == del.mTarget && string.Equals(mMethodName, del.mMethodName) && Equals(mCachedCallback, del.mCachedCallback);
		return false;
	}

	public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mMethodName ?? "[delegate]";
	}

	#region Lists

	// Runs every delegate of the list in order; one-shot delegates are removed after they ran.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list)
		{
			if (del != null && del.isValid) return true;
		}
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(callback)) return existing;
		}
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(ev)) return;
		}
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	#endregion
}
