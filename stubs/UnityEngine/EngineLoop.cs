// The stand-in's own frame loop (Unity's player loop), which the host and the tests call: one Step per frame in Unity's order,
// the registry of live objects, deferred destroys, and Reset for a fresh start in the same process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private struct PendingDestroy
		{
			public Object obj;
			public double due;
		}

		private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		private static readonly List<Component> s_components = new List<Component>();
		private static readonly List<Component> s_pendingStart = new List<Component>();
		private static readonly List<PendingDestroy> s_pendingDestroy = new List<PendingDestroy>();
		private static int s_levelLoaded = -1;

		// Hooks for the other stand-ins (physics, animation, UI): run inside the frame at Unity's points.
		public static event Action onFixedStep;		// after each round of FixedUpdate (physics: triggers, bodies)
		public static event Action onAfterUpdate;	// after Update, before coroutines and LateUpdate (animation)
		public static event Action onEndOfFrame;	// after LateUpdate, before deferred destroys
		public static event Action onReset;			// in Reset, after everything was destroyed

		public static bool inFrame { get; private set; }

		#region frame

		// Runs one frame: level-loaded messages, pending Start, FixedUpdate for each fixed step that fits, Update, Invoke
		// timers and coroutines, LateUpdate, end-of-frame coroutines, deferred destroys; then clears the one-frame input.
		public static void Step(float realDeltaTime)
		{
			if (realDeltaTime < 0f || float.IsNaN(realDeltaTime)) realDeltaTime = 0f;
			inFrame = true;
			try
			{
				Time.s_frameCount++;
				Time.s_unscaledDeltaTime = realDeltaTime;
				Time.s_unscaledTime += realDeltaTime;
				Time.s_realtime += realDeltaTime;
				float dt = realDeltaTime * Time.timeScale;
				Time.s_deltaTime = dt;
				Time.s_time += dt;
				Time.s_smoothDeltaTime = Time.s_frameCount == 1 ? dt : Time.s_smoothDeltaTime + (dt - Time.s_smoothDeltaTime) * 0.2f;
				Input.BeginFrame();

				SendLevelLoaded();
				RunStarts();

				while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
				{
					Time.s_fixedTime += Time.fixedDeltaTime;
					Time.s_inFixedStep = true;
					try
					{
						RunStarts();
						Call("FixedUpdate");
						Hook(onFixedStep);
						Coroutines.Run(Coroutine.Wait.FixedUpdate);
					}
					finally
					{
						Time.s_inFixedStep = false;
					}
				}

				RunStarts();
				Call("Update");
				Hook(onAfterUpdate);
				Coroutines.RunInvokes();
				Coroutines.Run(Coroutine.Wait.NextFrame);
				Call("LateUpdate");
				Coroutines.Run(Coroutine.Wait.EndOfFrame);
				Hook(onEndOfFrame);
				RunDestroys();
			}
			finally
			{
				Input.EndFrame();
				Compact();
				inFrame = false;
			}
		}

		// Runs frames of frameTime real seconds until seconds have passed.
		public static void Run(float seconds, float frameTime)
		{
			if (frameTime <= 0f) frameTime = 1f / 30f;
			int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
			for (int i = 0; i < frames; i++) Step(frameTime);
		}

		// Destroys every object at once (DontDestroyOnLoad ones too, sending OnDisable/OnDestroy), zeroes time and input,
		// forgets loaded resources and the loaded level, so that a test can start afresh.
		public static void Reset()
		{
			// OnDestroy may make new objects (a singleton created on access): destroy those too, a few rounds.
			for (int round = 0; round < 4; round++)
			{
				bool any = false;
				foreach (GameObject go in s_gameObjects.ToArray())
				{
					if (go.m_destroyed || (object)go.m_transform.m_parent != null) continue;
					DestroyNow(go);
					any = true;
				}
				foreach (GameObject go in s_gameObjects.ToArray())
				{
					if (go.m_destroyed) continue;
					DestroyNow(go);
					any = true;
				}
				if (!any) break;
			}
			s_gameObjects.Clear();
			s_components.Clear();
			s_pendingStart.Clear();
			s_pendingDestroy.Clear();
			s_levelLoaded = -1;
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.Reset();
			LayerMask.Reset();
			inFrame = false;
			Hook(onReset);
		}

		private static void Hook(Action hook)
		{
			if (hook == null) return;
			foreach (Action a in hook.GetInvocationList())
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		private static void RunStarts()
		{
			if (s_pendingStart.Count == 0) return;
			Component[] snapshot = s_pendingStart.ToArray();
			foreach (Component c in snapshot)
			{
				if (c.m_destroyed || c.m_started || !c.m_onEnabled) continue;
				c.m_started = true;
				Messages.Send(c, "Start");
			}
			s_pendingStart.RemoveAll(c => c.m_destroyed || c.m_started);
		}

		private static void Call(string message)
		{
			Component[] snapshot = s_components.ToArray();
			foreach (Component c in snapshot)
			{
				if (c.m_destroyed || !c.m_started || !c.m_onEnabled) continue;
				Messages.Send(c, message);
			}
		}

		// Sends a message to every awoken component on an active object (OnApplicationQuit, OnLevelWasLoaded).
		internal static void SendToAll(string message, object arg, bool hasArg)
		{
			Component[] snapshot = s_components.ToArray();
			foreach (Component c in snapshot)
			{
				if (c.m_destroyed || !c.m_awoken || !c.m_gameObject.IsLiveActive) continue;
				Messages.Send(c, message, arg, hasArg);
			}
		}

		private static void SendLevelLoaded()
		{
			if (s_levelLoaded < 0) return;
			int level = s_levelLoaded;
			s_levelLoaded = -1;
			SendToAll("OnLevelWasLoaded", level, true);
		}

		internal static void LevelLoaded(int level)
		{
			s_levelLoaded = level;
		}

		#endregion

		#region registry

		internal static void RegisterGameObject(GameObject go)
		{
			s_gameObjects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			if (c is Transform) return;
			s_components.Add(c);
			s_pendingStart.Add(c);
		}

		// The live GameObjects in creation order (not prefab templates, not destroyed ones).
		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			for (int i = 0; i < s_gameObjects.Count; i++)
			{
				GameObject go = s_gameObjects[i];
				if (!go.m_destroyed) yield return go;
			}
		}

		private static void Compact()
		{
			s_gameObjects.RemoveAll(go => go.m_destroyed);
			s_components.RemoveAll(c => c.m_destroyed);
			Coroutines.Compact();
		}

		#endregion

		#region destroy

		internal static void ScheduleDestroy(Object obj, float t)
		{
			PendingDestroy p;
			p.obj = obj;
			p.due = Time.s_time + (t > 0f ? t : 0f);
			s_pendingDestroy.Add(p);
		}

		private static void RunDestroys()
		{
			for (int round = 0; round < 16 && s_pendingDestroy.Count > 0; round++)
			{
				List<Object> due = new List<Object>();
				for (int i = s_pendingDestroy.Count - 1; i >= 0; i--)
				{
					if (s_pendingDestroy[i].due <= Time.s_time + 1e-6)
					{
						due.Add(s_pendingDestroy[i].obj);
						s_pendingDestroy.RemoveAt(i);
					}
				}
				if (due.Count == 0) break;
				due.Reverse();
				foreach (Object obj in due) DestroyNow(obj);
			}
		}

		// Destroys at once: OnDisable, then OnDestroy (for components that were awoken), children too.
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed || obj.m_destroying) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if ((object)c != null) { DestroyComponent(c); return; }
			obj.m_destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			go.CollectTree(tree);
			foreach (GameObject g in tree) g.m_destroying = true;
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					c.m_destroying = true;
					Disable(c);
				}
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					if (c.m_awoken && !c.m_destroyed) Messages.Send(c, "OnDestroy");
				}
			}
			Transform parent = go.m_transform.m_parent;
			if ((object)parent != null) parent.m_children.Remove(go.m_transform);
			go.m_transform.m_parent = null;
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components) c.m_destroyed = true;
				g.m_destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", c);
				return;
			}
			c.m_destroying = true;
			Disable(c);
			if (c.m_awoken) Messages.Send(c, "OnDestroy");
			if ((object)c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}

		private static void Disable(Component c)
		{
			if (c.m_onEnabled)
			{
				c.m_onEnabled = false;
				Messages.Send(c, "OnDisable");
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Coroutines.StopAll(mb);
				Coroutines.CancelInvoke(mb, null);
			}
		}

		// Application.LoadLevel: destroys at once every root object not kept with DontDestroyOnLoad.
		internal static void DestroyScene()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (go.m_destroyed || go.m_dontDestroyOnLoad || (object)go.m_transform.m_parent != null) continue;
				DestroyNow(go);
			}
		}

		#endregion
	}
}
