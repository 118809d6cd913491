// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorUpdateMode and
// RuntimeAnimatorController. Nothing is posed; the state machine runs for real from a plain description: each layer has a
// current state whose time advances once a frame after Update (Time.deltaTime x Animator.speed x the state's speed); a
// state that does not loop goes to its "next" state at its end; transitions fire on parameter values; animation events are
// sent as messages to the Animator's object when the state's time passes them (on layers whose weight is above 0).
//
// The description is on the Animator in the prefab ("fields": {"layers": [...], "parameters": [...]}) or in a controller
// asset, "fields": {"runtimeAnimatorController": {"asset": "animators/gaunt"}}, read from Resources/animators/gaunt.json
// holding {"layers": [...], "parameters": [...]} (the Animator's own layers win when it has both):
//
//   "parameters": [ {"name": "dead", "type": "bool", "default": false},     // type: bool | int | float | trigger
//                   {"name": "speed", "type": "float"}, {"name": "weapon", "type": "int", "default": -1} ],
//   "layers": [
//     { "name": "attack", "weight": 1, "default": "idle",                    // name: "Base Layer" for layer 0 if unset;
//                                                                            // default: the entry state (else the first)
//       "states": [
//         {"name": "idle", "tag": "idle", "length": 1.0, "loop": true},
//         {"name": "melee_1", "tag": "attack", "length": 1.2, "loop": false, "next": "idle", "speed": 1,
//          "events": [ {"time": 0.5, "function": "OnAttack", "int": 0},      // time in seconds of the state;
//                      {"time": 1.1, "function": "OnAttackFinish"} ]},       // "float"/"string" instead of "int"
//         {"name": "walk", "length": 0.8, "loop": true,
//          "events": [ {"time": 0.2, "function": "OnFootStep", "int": 0}, {"time": 0.6, "function": "OnFootStep", "int": 1} ]} ],
//       "transitions": [
//         {"from": "any", "to": "dead", "param": "dead", "value": true},       // from: a state name or "any" (the default)
//         {"from": "idle", "to": "walk", "param": "speed", "op": ">", "value": 0.1, "duration": 0.1},
//         {"from": "walk", "to": "idle", "conditions": [ {"param": "speed", "op": "<", "value": 0.1} ]},
//         {"from": "melee_1", "to": "idle", "exitTime": 0.9} ] } ]           // exitTime: normalized time to wait for
//
// - A condition holds when: bool — the parameter equals "value" (true when omitted); trigger — it is set (it is reset
//   when the transition fires); int — op "==" (default), "!=", ">" or "<" against value; float — op ">" (default) or "<".
//   All conditions of a transition (the shorthand "param" and the "conditions" list) must hold.
// - "duration" (seconds, default 0) makes a cross-fade: IsInTransition is true and the current state stays the old one
//   until it ends. No other transition starts during a cross-fade. "any" transitions never go to the state already current.
// - An event passes its "int" (0 when unset), "float" or "string" to the receiver, as Unity's AnimationEvent does.
// - Parameters set but not declared are made on first use. Deactivating the object (or disabling the Animator) resets the
//   states and parameters to their defaults, as Unity 4 does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	#region description

	[Serializable]
	public class AnimatorParameterDefinition
	{
		public string name;
		public string type = "float";
		public string @default;
	}

	[Serializable]
	public class AnimatorEventDefinition
	{
		public float time;
		public string function;
		public int? @int;
		public float? @float;
		public string @string;
	}

	[Serializable]
	public class AnimatorStateDefinition
	{
		public string name;
		public string tag;
		public float length = 1f;
		public bool loop;
		public string next;
		public float speed = 1f;
		public List<AnimatorEventDefinition> events = new List<AnimatorEventDefinition>();
	}

	[Serializable]
	public class AnimatorConditionDefinition
	{
		public string param;
		public string op;
		public string value;
	}

	[Serializable]
	public class AnimatorTransitionDefinition
	{
		public string from = "any";
		public string to;
		public string param;
		public string op;
		public string value;
		public List<AnimatorConditionDefinition> conditions = new List<AnimatorConditionDefinition>();
		public float exitTime;
		public float duration;
	}

	[Serializable]
	public class AnimatorLayerDefinition
	{
		public string name;
		public float weight = 1f;
		public string @default;
		public List<AnimatorStateDefinition> states = new List<AnimatorStateDefinition>();
		public List<AnimatorTransitionDefinition> transitions = new List<AnimatorTransitionDefinition>();
	}

	#endregion

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		UnscaledTime = 2
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath;
		internal int m_ShortName;
		internal int m_Tag;
		internal float m_Length;
		internal float m_NormalizedTime;
		internal bool m_Loop;
		internal float m_Speed;
		internal string m_Name;

		public float length { get { return m_Length; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool loop { get { return m_Loop; } }
		public float speed { get { return m_Speed; } }

		public bool IsTag(string tag)
		{
			return m_Name != null && Animator.StringToHash(tag) == m_Tag;
		}

		public override string ToString() { return m_Name ?? "(none)"; }
	}

	// An animator controller asset: the plain description of layers and parameters (see Animator above).
	public class RuntimeAnimatorController : Object
	{
		[SerializeField] internal List<AnimatorLayerDefinition> layers = new List<AnimatorLayerDefinition>();
		[SerializeField] internal List<AnimatorParameterDefinition> parameters = new List<AnimatorParameterDefinition>();

		internal override void OnLoadedAsResource(string path)
		{
			TextAsset text = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if (text == null) return;
			try
			{
				JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
				using (JsonDocument doc = JsonDocument.Parse(text.text, options))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject()) PrefabLoader.SetMember(this, p.Name, p.Value, null, path);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Animator controller " + path + " could not be read: " + e.Message);
			}
		}
	}

	public class Animator : Behaviour
	{
		#region runtime types

		private enum ParamType { Float, Int, Bool, Trigger }

		private sealed class Param
		{
			public string name;
			public ParamType type;
			public float value;
			public float defaultValue;
		}

		private sealed class Condition
		{
			public int param;
			public string paramName;
			public string op;
			public string value;
		}

		private sealed class Transition
		{
			public StateRt from;		// null: any state
			public StateRt to;
			public List<Condition> conditions = new List<Condition>();
			public float exitTime;
			public float duration;
		}

		private sealed class StateRt
		{
			public AnimatorStateDefinition def;
			public string name;
			public int fullPath, shortName, tag;
			public StateRt next;
			public List<AnimatorEventDefinition> events = new List<AnimatorEventDefinition>();
			public float Length { get { return def.length > 0f ? def.length : 0f; } }
		}

		private sealed class LayerRt
		{
			public string name;
			public float weight;
			public float defaultWeight;
			public List<StateRt> states = new List<StateRt>();
			public StateRt entry;
			public List<Transition> transitions = new List<Transition>();
			public StateRt current;
			public float time;
			public StateRt next;			// cross-fade target
			public float nextTime;
			public float fadeElapsed, fadeDuration;
			public int fadeHash;
		}

		#endregion

		private static readonly List<Animator> s_animators = new List<Animator>();

		[SerializeField] private List<AnimatorLayerDefinition> layers = new List<AnimatorLayerDefinition>();
		[SerializeField] private List<AnimatorParameterDefinition> parameters = new List<AnimatorParameterDefinition>();

		[NonSerialized] private List<LayerRt> m_layers;
		[NonSerialized] private Dictionary<int, Param> m_params;
		[NonSerialized] private bool m_needsReset;
		[NonSerialized] private HashSet<int> m_warnedLayers;

		static Animator()
		{
			EngineLoop.onAfterUpdate += UpdateAll;
			EngineLoop.onReset += () => s_animators.RemoveAll(a => a.m_destroyed || ((object)a.m_gameObject != null && a.m_gameObject.m_live));
		}

		public Animator()
		{
			s_animators.Add(this);
		}

		#region properties

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public bool fireEvents { get; set; } = true;
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		#endregion

		#region building

		// CRC-32 of the UTF-8 text, as Unity's Animator.StringToHash.
		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			uint crc = 0xffffffffu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320u : crc >> 1;
			}
			return (int)~crc;
		}

		private List<LayerRt> Layers()
		{
			if (m_layers == null) Build();
			return m_layers;
		}

		private Dictionary<int, Param> Params()
		{
			if (m_params == null) Build();
			return m_params;
		}

		private void Build()
		{
			List<AnimatorLayerDefinition> layerDefs = layers;
			List<AnimatorParameterDefinition> paramDefs = parameters;
			if ((layerDefs == null || layerDefs.Count == 0) && runtimeAnimatorController != null)
			{
				layerDefs = runtimeAnimatorController.layers;
				if (paramDefs == null || paramDefs.Count == 0) paramDefs = runtimeAnimatorController.parameters;
			}
			m_params = new Dictionary<int, Param>();
			if (paramDefs != null)
			{
				foreach (AnimatorParameterDefinition pd in paramDefs)
				{
					if (pd == null || string.IsNullOrEmpty(pd.name)) continue;
					Param p = new Param { name = pd.name, type = ParseType(pd.type) };
					p.defaultValue = p.value = ParseValue(pd.@default, p.type);
					m_params[StringToHash(pd.name)] = p;
				}
			}
			m_layers = new List<LayerRt>();
			if (layerDefs == null) return;
			for (int i = 0; i < layerDefs.Count; i++)
			{
				AnimatorLayerDefinition ld = layerDefs[i] ?? new AnimatorLayerDefinition();
				LayerRt l = new LayerRt();
				l.name = !string.IsNullOrEmpty(ld.name) ? ld.name : i == 0 ? "Base Layer" : "Layer " + i;
				l.weight = l.defaultWeight = ld.weight;
				Dictionary<string, StateRt> byName = new Dictionary<string, StateRt>();
				if (ld.states != null)
				{
					foreach (AnimatorStateDefinition sd in ld.states)
					{
						if (sd == null || string.IsNullOrEmpty(sd.name)) continue;
						StateRt s = new StateRt { def = sd, name = sd.name };
						s.fullPath = StringToHash(l.name + "." + sd.name);
						s.shortName = StringToHash(sd.name);
						s.tag = StringToHash(sd.tag ?? "");
						if (sd.events != null)
						{
							foreach (AnimatorEventDefinition e in sd.events)
							{
								if (e != null && !string.IsNullOrEmpty(e.function)) s.events.Add(e);
							}
							s.events.Sort((a, b) => a.time.CompareTo(b.time));
						}
						l.states.Add(s);
						byName[sd.name] = s;
					}
				}
				foreach (StateRt s in l.states)
				{
					if (string.IsNullOrEmpty(s.def.next)) continue;
					if (!byName.TryGetValue(s.def.next, out s.next)) Warn("layer '" + l.name + "': state '" + s.name + "' names an unknown next state '" + s.def.next + "'");
				}
				StateRt entry = null;
				if (!string.IsNullOrEmpty(ld.@default) && !byName.TryGetValue(ld.@default, out entry)) Warn("layer '" + l.name + "': unknown default state '" + ld.@default + "'");
				l.entry = entry ?? (l.states.Count > 0 ? l.states[0] : null);
				if (ld.transitions != null)
				{
					foreach (AnimatorTransitionDefinition td in ld.transitions)
					{
						if (td == null) continue;
						Transition t = new Transition { exitTime = td.exitTime, duration = Math.Max(0f, td.duration) };
						if (string.IsNullOrEmpty(td.to) || !byName.TryGetValue(td.to, out t.to))
						{
							Warn("layer '" + l.name + "': transition to unknown state '" + td.to + "'");
							continue;
						}
						string from = string.IsNullOrEmpty(td.from) ? "any" : td.from;
						if (!string.Equals(from, "any", StringComparison.OrdinalIgnoreCase) && !byName.TryGetValue(from, out t.from))
						{
							Warn("layer '" + l.name + "': transition from unknown state '" + from + "'");
							continue;
						}
						if (!string.IsNullOrEmpty(td.param)) t.conditions.Add(new Condition { param = StringToHash(td.param), paramName = td.param, op = td.op, value = td.value });
						if (td.conditions != null)
						{
							foreach (AnimatorConditionDefinition cd in td.conditions)
							{
								if (cd != null && !string.IsNullOrEmpty(cd.param)) t.conditions.Add(new Condition { param = StringToHash(cd.param), paramName = cd.param, op = cd.op, value = cd.value });
							}
						}
						l.transitions.Add(t);
					}
				}
				l.current = l.entry;
				m_layers.Add(l);
			}
		}

		private void Warn(string message)
		{
			Debug.LogWarning("Animator on " + name + ": " + message, this);
		}

		private static ParamType ParseType(string type)
		{
			switch ((type ?? "").Trim().ToLowerInvariant())
			{
				case "int": case "integer": return ParamType.Int;
				case "bool": case "boolean": return ParamType.Bool;
				case "trigger": return ParamType.Trigger;
				default: return ParamType.Float;
			}
		}

		private static float ParseValue(string text, ParamType type)
		{
			if (string.IsNullOrEmpty(text)) return 0f;
			string t = text.Trim().Trim('"');
			if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase)) return 1f;
			if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase)) return 0f;
			float v;
			if (!float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return 0f;
			return type == ParamType.Int ? (float)Math.Round(v) : type == ParamType.Float ? v : (v != 0f ? 1f : 0f);
		}

		// Back to the entry states and default parameters (Rebind, reactivation).
		private void ResetStates()
		{
			if (m_layers == null) return;
			foreach (LayerRt l in m_layers)
			{
				l.current = l.entry;
				l.time = 0f;
				l.next = null;
				l.weight = l.defaultWeight;
			}
			foreach (Param p in m_params.Values) p.value = p.defaultValue;
		}

		#endregion

		#region parameters

		private Param GetParam(int id, string nameForNew, ParamType type, bool create)
		{
			Dictionary<int, Param> ps = Params();
			Param p;
			if (ps.TryGetValue(id, out p)) return p;
			if (!create) return null;
			p = new Param { name = nameForNew ?? ("#" + id), type = type };
			ps[id] = p;
			return p;
		}

		public void SetFloat(string name, float value) { GetParam(StringToHash(name), name, ParamType.Float, true).value = value; }
		public void SetFloat(int id, float value) { GetParam(id, null, ParamType.Float, true).value = value; }

		// Moves toward the value as a critically damped spring over dampTime.
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			Param p = GetParam(id, null, ParamType.Float, true);
			if (dampTime <= 0f) { p.value = value; return; }
			p.value = Mathf.Lerp(p.value, value, Mathf.Clamp01(deltaTime / dampTime));
		}

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { Param p = GetParam(id, null, ParamType.Float, false); return p == null ? 0f : p.value; }

		public void SetInteger(string name, int value) { GetParam(StringToHash(name), name, ParamType.Int, true).value = value; }
		public void SetInteger(int id, int value) { GetParam(id, null, ParamType.Int, true).value = value; }

		public void SetBool(string name, bool value) { GetParam(StringToHash(name), name, ParamType.Bool, true).value = value ? 1f : 0f; }
		public void SetBool(int id, bool value) { GetParam(id, null, ParamType.Bool, true).value = value ? 1f : 0f; }

		#endregion

		#region layers and states

		private LayerRt Layer(int index, string caller)
		{
			List<LayerRt> ls = Layers();
			if (index >= 0 && index < ls.Count) return ls[index];
			if (m_warnedLayers == null) m_warnedLayers = new HashSet<int>();
			if (m_warnedLayers.Add(index)) Debug.LogWarning("Animator." + caller + ": invalid layer index " + index + " on " + name + " (" + ls.Count + " layers described)", this);
			return null;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			LayerRt l = Layer(layerIndex, "SetLayerWeight");
			if (l != null) l.weight = weight;
		}

		private static AnimatorStateInfo Info(StateRt s, float time)
		{
			AnimatorStateInfo info = default(AnimatorStateInfo);
			if (s == null) return info;
			info.m_FullPath = s.fullPath;
			info.m_ShortName = s.shortName;
			info.m_Tag = s.tag;
			info.m_Length = s.Length;
			info.m_NormalizedTime = s.Length > 0f ? time / s.Length : 1f;
			info.m_Loop = s.def.loop;
			info.m_Speed = s.def.speed;
			info.m_Name = s.name;
			return info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerRt l = Layer(layerIndex, "GetCurrentAnimatorStateInfo");
			return l == null ? default(AnimatorStateInfo) : Info(l.current, l.time);
		}

		public bool IsInTransition(int layerIndex)
		{
			LayerRt l = Layer(layerIndex, "IsInTransition");
			return l != null && l.next != null;
		}

		private StateRt FindState(LayerRt l, int hash)
		{
			foreach (StateRt s in l.states)
			{
				if (s.shortName == hash || s.fullPath == hash) return s;
			}
			return null;
		}

		// The layer (given, or the first that has the state when layer is -1) and the state, or false.
		private bool Resolve(int hash, int layer, string caller, string stateName, out LayerRt l, out StateRt s)
		{
			l = null;
			s = null;
			List<LayerRt> ls = Layers();
			if (layer < 0)
			{
				foreach (LayerRt x in ls)
				{
					s = FindState(x, hash);
					if (s != null) { l = x; return true; }
				}
			}
			else
			{
				l = Layer(layer, caller);
				if (l != null) s = FindState(l, hash);
				if (s != null) return true;
			}
			Debug.LogWarning("Animator." + caller + ": " + name + " has no state '" + (stateName ?? hash.ToString()) + "'" + (layer >= 0 ? " on layer " + layer : ""), this);
			return false;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity, stateName); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity, stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime, stateName); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity, null); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity, null); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Play(stateNameHash, layer, normalizedTime, null); }

		private void Play(int hash, int layer, float normalizedTime, string stateName)
		{
			LayerRt l;
			StateRt s;
			if (!Resolve(hash, layer, "Play", stateName, out l, out s)) return;
			l.current = s;
			l.time = float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime * s.Length;
			l.next = null;
		}

		// transitionDuration is normalized to the current state's length, as in Unity.
		private void CrossFade(int hash, float duration, int layer, float normalizedTime, string stateName)
		{
			LayerRt l;
			StateRt s;
			if (!Resolve(hash, layer, "CrossFade", stateName, out l, out s)) return;
			float start = float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime * s.Length;
			float seconds = l.current == null ? 0f : duration * l.current.Length;
			Enter(l, s, start, seconds);
		}

		// Advances this animator by deltaTime seconds at once (Unity's manual update).
		public void Update(float deltaTime)
		{
			Advance(deltaTime);
		}

		#endregion

		#region running

		private void OnEnable()
		{
			if (m_needsReset)
			{
				m_needsReset = false;
				ResetStates();
			}
		}

		private void OnDisable()
		{
			m_needsReset = true;
		}

		private static void UpdateAll()
		{
			bool dead = false;
			foreach (Animator a in s_animators.ToArray())
			{
				if (a.m_destroyed) { dead = true; continue; }
				if (!a.m_enabled || (object)a.m_gameObject == null || !a.m_gameObject.m_live || !a.m_gameObject.activeInHierarchy) continue;
				float dt = a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
				a.Advance(dt);
			}
			if (dead) s_animators.RemoveAll(x => x.m_destroyed);
		}

		private void Advance(float deltaTime)
		{
			List<LayerRt> ls = Layers();
			float dt = deltaTime * Math.Max(0f, speed);
			for (int i = 0; i < ls.Count; i++)
			{
				if (m_destroyed) return;
				LayerRt l = ls[i];
				if (l.next == null) TryTransitions(l);
				AdvanceLayer(l, dt);
			}
		}

		private void TryTransitions(LayerRt l)
		{
			foreach (Transition t in l.transitions)
			{
				if (t.from != null && t.from != l.current) continue;
				if (t.from == null && t.to == l.current) continue;
				if (t.exitTime > 0f && (l.current == null || l.current.Length <= 0f || l.time / l.current.Length < t.exitTime)) continue;
				if (t.conditions.Count == 0 && t.exitTime <= 0f) continue;
				if (!Holds(t)) continue;
				foreach (Condition c in t.conditions)
				{
					Param p = GetParam(c.param, null, ParamType.Float, false);
					if (p != null && p.type == ParamType.Trigger) p.value = 0f;
				}
				Enter(l, t.to, 0f, t.duration);
				return;
			}
		}

		private bool Holds(Transition t)
		{
			foreach (Condition c in t.conditions)
			{
				Param p = GetParam(c.param, null, ParamType.Float, false);
				ParamType type = p != null ? p.type : ParamType.Bool;
				float v = p != null ? p.value : 0f;
				string op = string.IsNullOrEmpty(c.op) ? null : c.op.Trim();
				switch (type)
				{
					case ParamType.Trigger:
						if (v == 0f) return false;
						break;
					case ParamType.Bool:
						{
							bool want = string.IsNullOrEmpty(c.value) || ParseValue(c.value, ParamType.Bool) != 0f;
							bool has = v != 0f;
							if (op == "!=" ? has == want : has != want) return false;
							break;
						}
					case ParamType.Int:
						{
							float want = ParseValue(c.value, ParamType.Int);
							int a = (int)Math.Round(v), b = (int)Math.Round(want);
							bool ok = op == "!=" ? a != b : op == ">" ? a > b : op == "<" ? a < b : a == b;
							if (!ok) return false;
							break;
						}
					default:
						{
							float want = ParseValue(c.value, ParamType.Float);
							bool ok = op == "<" ? v < want : op == "==" ? v == want : op == "!=" ? v != want : v > want;
							if (!ok) return false;
							break;
						}
				}
			}
			return true;
		}

		private void Enter(LayerRt l, StateRt s, float startTime, float fadeSeconds)
		{
			if (fadeSeconds > 0f && l.current != null)
			{
				l.next = s;
				l.nextTime = startTime;
				l.fadeElapsed = 0f;
				l.fadeDuration = fadeSeconds;
				l.fadeHash = StringToHash(l.current.name + " -> " + s.name);
				return;
			}
			l.current = s;
			l.time = startTime;
			l.next = null;
		}

		private void AdvanceLayer(LayerRt l, float dt)
		{
			if (l.current == null || dt <= 0f) return;
			if (l.next != null)
			{
				StateRt fading = l.next;
				AdvanceState(l, ref l.time, l.current, dt, false);
				if (l.next != fading) return;
				AdvanceState(l, ref l.nextTime, l.next, dt, false);
				if (l.next != fading) return;
				l.fadeElapsed += dt;
				if (l.fadeElapsed >= l.fadeDuration)
				{
					l.current = l.next;
					l.time = l.nextTime;
					l.next = null;
				}
				return;
			}
			AdvanceState(l, ref l.time, l.current, dt, true);
		}

		// Moves one state's time on, sending its events; at the end of a state that does not loop, goes to its next state
		// (when it is the layer's current state and no cross-fade runs). Stops when an event changed the layer's state.
		private void AdvanceState(LayerRt l, ref float time, StateRt s, float dt, bool mayLeave)
		{
			float d = dt * Math.Max(0f, s.def.speed);
			float prev = time;
			float now = prev + d;
			float len = s.Length;
			bool ends = !s.def.loop && now >= len;
			if (ends && mayLeave && s.next != null) now = len;
			time = now;
			if (!FireEvents(l, s, prev, now, ends && mayLeave && s.next != null)) return;
			if (ends && mayLeave && s.next != null && l.current == s && l.next == null)
			{
				float over = prev + d - len;
				l.current = s.next;
				l.time = 0f;
				if (over > 0f && s.next != s) AdvanceState(l, ref l.time, s.next, over / Math.Max(1e-6f, s.def.speed), true);
			}
		}

		// Sends the events whose time is in [prev, now) (each loop for a looping state; at the end of a state that is left,
		// the events at its very end too). False when an event changed the layer's state.
		private bool FireEvents(LayerRt l, StateRt s, float prev, float now, bool includeEnd)
		{
			if (s.events.Count == 0 || !fireEvents || l.weight <= 0f) return true;
			StateRt cur = l.current, nxt = l.next;
			float len = s.Length;
			if (s.def.loop && len > 0f)
			{
				int k0 = (int)Math.Floor(prev / len), k1 = (int)Math.Floor(now / len);
				for (int k = k0; k <= k1; k++)
				{
					foreach (AnimatorEventDefinition e in s.events)
					{
						float at = k * len + e.time;
						if (at < prev || at >= now) continue;
						Send(e);
						if (m_destroyed || l.current != cur || l.next != nxt) return false;
					}
				}
				return true;
			}
			foreach (AnimatorEventDefinition e in s.events)
			{
				if (e.time < prev || (includeEnd ? e.time > now : e.time >= now)) continue;
				Send(e);
				if (m_destroyed || l.current != cur || l.next != nxt) return false;
			}
			return true;
		}

		private void Send(AnimatorEventDefinition e)
		{
			if ((object)m_gameObject == null || !m_gameObject.IsLiveActive) return;
			object arg;
			if (e.@string != null) arg = e.@string;
			else if (e.@float.HasValue) arg = e.@float.Value;
			else arg = e.@int ?? 0;
			m_gameObject.SendMessage(e.function, arg, SendMessageOptions.DontRequireReceiver);
		}

		#endregion
	}
}
