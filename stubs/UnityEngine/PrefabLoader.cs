// Stand-in for Unity's prefab assets: reads a prefab from its plain JSON description into a GameObject template that is
// not in the scene (it never receives messages; Instantiate makes the live copy).
//
// File: Resources/<path>.prefab.json, loaded as Resources.Load("<path>") (GameObject, Transform or a component type).
// Format (every key optional except "name"; comments and trailing commas allowed):
//
//   { "name": "Door", "layer": "Default", "tag": "Untagged", "active": true, "static": false,
//     "position": [0,0,0], "rotation": [0,90,0], "scale": [1,1,1],
//     "components": [
//       { "type": "alrato.HingedDoor", "enabled": true, "fields": {
//           "m_speed": 2.5, "m_name": "x", "m_flag": true, "m_offset": [0,1,0], "m_color": [1,0,0,1],
//           "m_pivot": {"ref": "Body/Pivot"}, "m_self": {"ref": ""}, "m_collider": {"ref": "Body", "type": "BoxCollider"},
//           "m_prefab": {"asset": "items/knife"}, "m_list": [ {"ref": "A"}, {"ref": "B"} ],
//           "m_data": { "speed": 1, "name": "nested serializable class or struct" },
//           "m_curve": {"keys": [[0,0],[1,1]]} } },
//       { "type": "BoxCollider", "fields": { "center": [0,1,0], "size": [1,2,1], "isTrigger": false } } ],
//     "children": [ { "name": "Body", ... } ] }
//
// - position/rotation/scale are local to the parent; rotation is euler degrees [x,y,z] or a quaternion [x,y,z,w].
// - layer is a layer name (ProjectSettings/TagManager.json) or a number.
// - "type" is a full or short class name, searched in every loaded assembly (Assembly-CSharp, the stand-ins; namespaces
//   UnityEngine, alrato or none). A prefab's components are created in the listed order; the Transform is implicit.
// - "fields" names C# fields or properties of the component, public or private, up the class chain (properties through
//   their setter). Values convert by the member's type: numbers to int/float/double/…; enums from a number or a name;
//   [x,y], [x,y,z], [x,y,z,w] to Vector2/3/4; Quaternion from euler [x,y,z] or [x,y,z,w]; Color [r,g,b(,a)] in 0..1;
//   Color32 [r,g,b,a] in 0..255; Rect [x,y,w,h]; Bounds {"center":[..],"size":[..]}; LayerMask from a number (the mask),
//   a layer name or a list of layer names; AnimationCurve {"keys": [[time,value(,inTangent,outTangent)], …]};
//   arrays and List<T> element by element; a JSON object into a nested serializable class or struct (member by member).
// - {"ref": "A/B"} is the object at that path below the prefab root ("" is the root itself): the GameObject, its Transform,
//   or its component of the member's type, or of "type" when given (for a Component/Behaviour/Collider/interface member).
// - {"asset": "path"} is Resources.Load("path", member type): another prefab, a TextAsset, a placeholder texture/clip/….
// - An unknown member or type is reported with Debug.LogWarning and skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		private const BindingFlags C_MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private class Pending
		{
			public object target;
			public JsonElement fields;
		}

		internal static GameObject Load(string file, string assetPath)
		{
			try
			{
				JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
				{
					List<Pending> pending = new List<Pending>();
					GameObject root = Build(doc.RootElement, null, pending, assetPath);
					foreach (Pending p in pending)
					{
						foreach (JsonProperty f in p.fields.EnumerateObject()) SetMember(p.target, f.Name, f.Value, root, assetPath);
					}
					return root;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Prefab " + assetPath + " could not be read: " + e.Message);
				return null;
			}
		}

		private static GameObject Build(JsonElement e, Transform parent, List<Pending> pending, string assetPath)
		{
			GameObject go = GameObject.CreateTemplate(Str(e, "name") ?? "GameObject");
			Transform t = go.transform;
			if ((object)parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			JsonElement v;
			if (e.TryGetProperty("layer", out v))
			{
				if (v.ValueKind == JsonValueKind.Number) go.layer = v.GetInt32();
				else
				{
					int layer = LayerMask.NameToLayer(v.GetString());
					if (layer < 0) Debug.LogWarning("Prefab " + assetPath + ": unknown layer '" + v.GetString() + "'");
					else go.layer = layer;
				}
			}
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.GetBoolean();
			if (e.TryGetProperty("static", out v)) go.isStatic = v.GetBoolean();
			if (e.TryGetProperty("position", out v)) t.m_localPosition = (Vector3)Convert(v, typeof(Vector3), go, assetPath);
			if (e.TryGetProperty("rotation", out v)) t.m_localRotation = (Quaternion)Convert(v, typeof(Quaternion), go, assetPath);
			if (e.TryGetProperty("scale", out v)) t.m_localScale = (Vector3)Convert(v, typeof(Vector3), go, assetPath);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement ce in v.EnumerateArray())
				{
					string typeName = Str(ce, "type");
					Type type = TypeNames.Resolve(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
					{
						Debug.LogWarning("Prefab " + assetPath + ": unknown component type '" + typeName + "'");
						continue;
					}
					Component c;
					if (type == typeof(Transform)) c = t;
					else
					{
						c = GameObject.CreateComponent(type);
						go.Attach(c);
					}
					JsonElement x;
					if (ce.TryGetProperty("enabled", out x)) c.m_enabled = x.GetBoolean();
					if (ce.TryGetProperty("fields", out x) && x.ValueKind == JsonValueKind.Object)
					{
						pending.Add(new Pending { target = c, fields = x.Clone() });
					}
				}
			}
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement child in v.EnumerateArray()) Build(child, t, pending, assetPath);
			}
			return go;
		}

		private static string Str(JsonElement e, string name)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		#region members

		// Sets a field or property (public or not, up the class chain) from a JSON value.
		internal static void SetMember(object target, string name, JsonElement value, GameObject root, string assetPath)
		{
			Type type = target.GetType();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, C_MEMBERS);
				if (f != null && !f.IsLiteral)
				{
					object v;
					if (TryConvert(value, f.FieldType, root, assetPath, name, out v)) f.SetValue(target, v);
					return;
				}
				PropertyInfo p = t.GetProperty(name, C_MEMBERS);
				if (p != null && p.GetIndexParameters().Length == 0)
				{
					MethodInfo setter = p.GetSetMethod(true);
					if (setter == null) break;
					object v;
					if (TryConvert(value, p.PropertyType, root, assetPath, name, out v)) setter.Invoke(target, new object[] { v });
					return;
				}
			}
			Debug.LogWarning("Prefab " + assetPath + ": " + type.Name + " has no settable member '" + name + "'");
		}

		private static bool TryConvert(JsonElement value, Type type, GameObject root, string assetPath, string member, out object result)
		{
			try
			{
				result = Convert(value, type, root, assetPath);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Prefab " + assetPath + ": value of '" + member + "' does not fit " + type.Name + " (" + e.Message + ")");
				result = null;
				return false;
			}
		}

		private static float F(JsonElement e, int i)
		{
			return e.GetArrayLength() > i ? (float)e[i].GetDouble() : 0f;
		}

		internal static object Convert(JsonElement v, Type type, GameObject root, string assetPath)
		{
			if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (v.ValueKind == JsonValueKind.Object && (v.TryGetProperty("ref", out _) || v.TryGetProperty("asset", out _)))
			{
				return Reference(v, type, root, assetPath);
			}
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null) type = nullable;

			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			if (type.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String) return Enum.Parse(type, v.GetString(), true);
				return Enum.ToObject(type, (long)v.GetDouble());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
				if (type == typeof(float)) return (float)d;
				if (type == typeof(double)) return d;
				if (type == typeof(char)) return v.ValueKind == JsonValueKind.String && v.GetString().Length == 1 ? v.GetString()[0] : (char)(int)d;
				return System.Convert.ChangeType(type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) ? Math.Round(d) : d, type, CultureInfo.InvariantCulture);
			}
			if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
			if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
			if (type == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (type == typeof(Quaternion))
			{
				if (v.GetArrayLength() >= 4) return new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
				return Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
			}
			if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
			if (type == typeof(Color32)) return new Color32((byte)F(v, 0), (byte)F(v, 1), (byte)F(v, 2), v.GetArrayLength() > 3 ? (byte)F(v, 3) : (byte)255);
			if (type == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (type == typeof(Bounds))
			{
				JsonElement c, s;
				Vector3 center = v.TryGetProperty("center", out c) ? (Vector3)Convert(c, typeof(Vector3), root, assetPath) : Vector3.zero;
				Vector3 size = v.TryGetProperty("size", out s) ? (Vector3)Convert(s, typeof(Vector3), root, assetPath) : Vector3.zero;
				return new Bounds(center, size);
			}
			if (type == typeof(LayerMask))
			{
				if (v.ValueKind == JsonValueKind.Number) return (LayerMask)v.GetInt32();
				if (v.ValueKind == JsonValueKind.String) return (LayerMask)LayerMask.GetMask(v.GetString());
				List<string> names = new List<string>();
				foreach (JsonElement n in v.EnumerateArray()) names.Add(n.GetString());
				return (LayerMask)LayerMask.GetMask(names.ToArray());
			}
			if (type == typeof(AnimationCurve))
			{
				JsonElement keys = v;
				if (v.ValueKind == JsonValueKind.Object && !v.TryGetProperty("keys", out keys)) return new AnimationCurve();
				List<Keyframe> frames = new List<Keyframe>();
				foreach (JsonElement k in keys.EnumerateArray())
				{
					frames.Add(k.GetArrayLength() >= 4 ? new Keyframe(F(k, 0), F(k, 1), F(k, 2), F(k, 3)) : new Keyframe(F(k, 0), F(k, 1)));
				}
				return new AnimationCurve(frames.ToArray());
			}
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array a = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement x in v.EnumerateArray()) a.SetValue(Convert(x, et, root, assetPath), i++);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, et, root, assetPath));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
			{
				if (!type.IsValueType && !ObjectCloner.IsSerializable(type))
				{
					Debug.LogWarning("Prefab " + assetPath + ": " + type.Name + " is not [Serializable]; its values are not copied by Instantiate");
				}
				object o;
				try { o = Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
				foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root, assetPath);
				return o;
			}
			throw new FormatException("cannot read " + v.ValueKind + " as " + type.Name);
		}

		// {"ref": path [, "type": T]} or {"asset": path}.
		private static object Reference(JsonElement v, Type type, GameObject root, string assetPath)
		{
			JsonElement x;
			if (v.TryGetProperty("asset", out x))
			{
				Type want = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
				Object asset = Resources.Load(x.GetString(), want);
				if ((object)asset == null) Debug.LogWarning("Prefab " + assetPath + ": asset '" + x.GetString() + "' not found");
				return asset;
			}
			string path = v.GetProperty("ref").GetString() ?? "";
			Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if ((object)t == null)
			{
				Debug.LogWarning("Prefab " + assetPath + ": no object at '" + path + "'");
				return null;
			}
			Type refType = type;
			string typeName = v.TryGetProperty("type", out x) ? x.GetString() : null;
			if (typeName != null)
			{
				refType = TypeNames.Resolve(typeName);
				if (refType == null)
				{
					Debug.LogWarning("Prefab " + assetPath + ": unknown type '" + typeName + "'");
					return null;
				}
			}
			if (refType == typeof(GameObject) || refType == typeof(Object) || refType == typeof(object)) return t.gameObject;
			Component c = t.gameObject.GetComponent(refType);
			if ((object)c == null) Debug.LogWarning("Prefab " + assetPath + ": no " + refType.Name + " on '" + path + "'");
			return c;
		}

		#endregion
	}

	// Finds a type by full or short name in every loaded assembly (the game's Assembly-CSharp included).
	internal static class TypeNames
	{
		private static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();
		private static bool s_gameLoaded;

		internal static Type Resolve(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_cache)
			{
				Type found;
				if (s_cache.TryGetValue(name, out found)) return found;
				if (!s_gameLoaded)
				{
					s_gameLoaded = true;
					try { System.Reflection.Assembly.Load("Assembly-CSharp"); }
					catch (Exception) { }
				}
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				string[] names = { name, "UnityEngine." + name, "alrato." + name };
				foreach (string n in names)
				{
					foreach (Assembly a in assemblies)
					{
						Type t = a.GetType(n, false);
						if (t != null) { found = t; break; }
					}
					if (found != null) break;
				}
				if (found == null)
				{
					foreach (Assembly a in assemblies)
					{
						if (a.IsDynamic) continue;
						Type[] types;
						try { types = a.GetTypes(); }
						catch (ReflectionTypeLoadException e) { types = e.Types; }
						foreach (Type t in types)
						{
							if (t == null || t.Name != name) continue;
							if (found == null || (typeof(Component).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(found))) found = t;
						}
					}
				}
				if (found != null) s_cache[name] = found;
				return found;
			}
		}
	}
}
