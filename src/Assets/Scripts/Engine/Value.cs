/*
 * Value pairs one stored object with a type code picked at construction from that object's runtime
 * type, and its To* accessors and implicit operators hand the object back. ValueList and
 * ValueDictionary hold Values, so they can nest. The generic helpers convert entries with
 * System.Convert.ChangeType. Lookups by name go through ToDictionary, so they only work when the
 * stored object is a ValueDictionary. Copies of a Value share the same stored object, so a list or
 * dictionary changed through one copy changes for all.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A structure used for serializing configuration data in FrameScript.
	/// </summary>
	public struct Value
	{
		/// <summary>
		/// A default Value has type 0, which is TYPE_INVALID, so new Value() and invalid both
		/// report isValid as false. TYPE_OBJECT is the fallback for any type not matched below.
		/// </summary>
		public const int TYPE_INVALID = 0;
		public const int TYPE_OBJECT = 1;
		public const int TYPE_BOOL = 2;
		public const int TYPE_INTEGER = 3;
		public const int TYPE_STRING = 4;
		public const int TYPE_FLOAT = 5;
		public const int TYPE_DICTIONARY = 6;
		public const int TYPE_ARRAY = 7;
		public const int TYPE_VECTOR2 = 8;
		public const int TYPE_VECTOR3 = 9;
		public const int TYPE_VECTOR4 = 10;
		public const int TYPE_COLOR = 11;
		public const int TYPE_CURVE = 12;
		public const int TYPE_RECT = 13;
		public const int TYPE_VECTOR2I = 14;
		public const int TYPE_UNITY_OBJECT = 15;
		public const int TYPE_BOUNDS = 16;
		
		private int m_pType;
		private object m_pData;
		
		/// <summary>
		/// Types are matched exactly with GetType(), so a subclass of ValueList or ValueDictionary
		/// is coded TYPE_OBJECT. UnityEngine.Object is the one check using is, so any of its
		/// subclasses match it. A null argument gives TYPE_INVALID, and a boxed double falls
		/// through to TYPE_OBJECT.
		/// </summary>
		public Value(object obj)
		{
			m_pData = obj;
			if(obj == null)
				m_pType = TYPE_INVALID;
			else if(obj.GetType() == typeof(int))
				m_pType = Value.TYPE_INTEGER;
			else if(obj.GetType() == typeof(float))
				m_pType = Value.TYPE_FLOAT;
			else if(obj.GetType() == typeof(bool))
				m_pType = Value.TYPE_BOOL;
			else if(obj.GetType() == typeof(Rect))
				m_pType = Value.TYPE_RECT;
			else if(obj.GetType() == typeof(AnimationCurve))
				m_pType = Value.TYPE_CURVE;
			else if(obj.GetType() == typeof(Color))
				m_pType = Value.TYPE_COLOR;
			else if(obj.GetType() == typeof(Vector3))
				m_pType = Value.TYPE_VECTOR3;
			else if(obj.GetType() == typeof(Vector4))
				m_pType = Value.TYPE_VECTOR4;
			else if(obj.GetType() == typeof(Vector2))
				m_pType = Value.TYPE_VECTOR2;
			else if(obj.GetType() == typeof(Vector2i))
				m_pType = Value.TYPE_VECTOR2I;
			else if(obj.GetType() == typeof(ValueList))
				m_pType = Value.TYPE_ARRAY;
			else if(obj.GetType() == typeof(ValueDictionary))
				m_pType = Value.TYPE_DICTIONARY;
			else if(obj.GetType() == typeof(string))
				m_pType = Value.TYPE_STRING;
			else if(obj is UnityEngine.Object)
				m_pType = Value.TYPE_UNITY_OBJECT;
			else if(obj.GetType() == typeof(Bounds))
				m_pType = Value.TYPE_BOUNDS;
			else
				m_pType = Value.TYPE_OBJECT;
		}
		
		/// <summary>
		/// The value-type accessors unbox with a direct cast, which needs the exact stored type: an
		/// int stored as 3 makes ToFloat throw InvalidCastException rather than return 3f. A null
		/// payload makes them throw as well.
		/// </summary>
		public bool ToBool()
		{
			return (bool)m_pData;
		}
		
		public int ToInt()
		{
			return (int)m_pData;
		}
		
		/// <summary>
		/// Uses as, so any non-string payload gives null, not a type name.
		/// </summary>
		public override string ToString()
		{
			return m_pData as string;
		}
		
		public float ToFloat()
		{
			return (float)m_pData;
		}
		
		/// <summary>
		/// The reference-type accessors use as and return null on a type mismatch instead of
		/// throwing.
		/// </summary>
		public ValueDictionary ToDictionary()
		{
			return m_pData as ValueDictionary;
		}
		
		public ValueList ToList()
		{
			return m_pData as ValueList;
		}
		
		/// <summary>
		/// If the payload is not a ValueList, ToList() yields null and the foreach in the static
		/// ToList throws.
		/// </summary>
		public List<T> ToList<T>()
		{
			return ToList<T>(this.ToList());
		}
		
		public T[] ToArray<T>()
		{
			return this.ToList<T>().ToArray();
		}
		
		public Vector2 ToVector2()
		{
			return (Vector2)m_pData;
		}
		
		public Vector2i ToVector2i()
		{
			return (Vector2i)m_pData;
		}
		
		public Vector3 ToVector3()
		{
			return (Vector3)m_pData;
		}
		
		public Vector4 ToVector4()
		{
			return (Vector4)m_pData;
		}
		
		public Color ToColor()
		{
			return (Color)m_pData;
		}
		
		public AnimationCurve ToCurve()
		{
			return m_pData as AnimationCurve;
		}
		
		public Rect ToRect()
		{
			return (Rect)m_pData;
		}
		
		public Bounds ToBounds()
		{
			return (Bounds)m_pData;
		}
		
		public object ToObject()
		{
			return m_pData;
		}
		
		public UnityEngine.Object ToUnityObject()
		{
			return m_pData as UnityEngine.Object;
		}
		
		/// <summary>
		/// Only the type code is checked, so a Value built from null is also invalid.
		/// </summary>
		public bool isValid{get{return(m_pType != Value.TYPE_INVALID);}}
		public int type{get{return m_pType;}}
		public static Value invalid{get{return new Value();}}
		
		public bool Contains(string name)
		{
			return Contains(this.ToDictionary(), name);
		}
		
		/// <summary>
		/// Returns d both when this Value holds no dictionary and when the key is missing.
		/// </summary>
		public T GetValue<T>(string name, T d)
		{
			ValueDictionary dict = this.ToDictionary();
			
			if(dict == null)
				return d;
			
			return dict.GetValue<T>(name, d);
		}
		
		/// <summary>
		/// On false, value keeps whatever the caller passed in.
		/// </summary>
		public bool TryGetValue<T>(string name, ref T value)
		{
			ValueDictionary dict = this.ToDictionary();
			
			if(dict == null)
				return false;
			
			Value val;
			
			if(dict.TryGetValue(name, out val))
			{
				value = (T)System.Convert.ChangeType(val.ToObject(), typeof(T));
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Each element goes through ChangeType, so a list holding int 3 read as float gives 3f. An
		/// element that cannot be converted throws and stops the whole conversion.
		/// </summary>
		public static List<T> ToList<T>(IEnumerable<Value> d)
		{
			List<T> ret = new List<T>();
			
			foreach(Value v in d)
				ret.Add((T)System.Convert.ChangeType(v.ToObject(), typeof(T)));
			
			return ret; 
		}
		
		public static HashSet<T> ToHashSet<T>(IEnumerable<Value> d)
		{
			HashSet<T> ret = new HashSet<T>();
			
			foreach(Value v in d)
				ret.Add((T)System.Convert.ChangeType(v.ToObject(), typeof(T)));
			
			return ret;
		}
		
		/// <summary>
		/// Each element is boxed and wrapped, so the Value constructor gives it a type code from
		/// its runtime type.
		/// </summary>
		public static ValueList ToValueList<T>(IEnumerable<T> d)
		{
			ValueList ret = new ValueList();
			
			foreach(T v in d)
				ret.Add(new Value(System.Convert.ChangeType(v, typeof(T))));
			
			return ret;
		}
		
		/// <summary>
		/// Unlike the static GetValue and TryGetValue, this tolerates a null dict and returns
		/// false.
		/// </summary>
		public static bool Contains(ValueDictionary dict, string name)
		{
			if(dict != null && dict.ContainsKey(name))
				return true;
			
			return false;
		}
		
		/// <summary>
		/// dict must not be null, because TryGetValue is called on it directly. On a missing key, d
		/// comes back unchanged.
		/// </summary>
		public static T GetValue<T>(ValueDictionary dict, string name, T d)
		{
			Value val;
			
			if(dict.TryGetValue(name, out val))
				d = (T)System.Convert.ChangeType(val.ToObject(), typeof(T));
			
			return d;
		}
		
		public static bool TryGetValue<T>(ValueDictionary dict, string name, ref T value)
		{
			Value val;
			
			if(dict.TryGetValue(name, out val))
			{
				value = (T)System.Convert.ChangeType(val.ToObject(), typeof(T));
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// The getter uses the Dictionary indexer, so a missing key throws KeyNotFoundException.
		/// The setter adds or replaces the entry in the stored dictionary itself. Both need the
		/// payload to be a ValueDictionary.
		/// </summary>
		public Value this[string key]
		{
			get{return ToDictionary()[key];}
			set{ToDictionary()[key] = value;}
		}
		
		/// <summary>
		/// Outgoing conversions follow the accessor rules above. The value types throw on a
		/// mismatch, and the rest return null.
		/// </summary>
		public static implicit operator bool(Value v){return v.ToBool();}
		public static implicit operator int(Value v){return v.ToInt();}
		public static implicit operator string(Value v){return v.ToString();}
		public static implicit operator float(Value v){return v.ToFloat();}
		public static implicit operator ValueDictionary(Value v){return v.ToDictionary();}
		public static implicit operator ValueList(Value v){return v.ToList();}
		public static implicit operator Vector2(Value v){return v.ToVector2();}
		public static implicit operator Vector2i(Value v){return v.ToVector2i();}
		public static implicit operator Vector3(Value v){return v.ToVector3();}
		public static implicit operator Vector4(Value v){return v.ToVector4();}
		public static implicit operator Color(Value v){return v.ToColor();}
		public static implicit operator AnimationCurve(Value v){return v.ToCurve();}
		public static implicit operator Rect(Value v){return v.ToRect();}
		public static implicit operator Bounds(Value v){return v.ToBounds();}
		public static implicit operator UnityEngine.Object(Value v){return v.ToUnityObject();}
		
		/// <summary>
		/// Incoming conversions all go through the constructor, so the type code comes from the
		/// runtime type of v.
		/// </summary>
		public static implicit operator Value(bool v){return new Value(v);}
		public static implicit operator Value(int v){return new Value(v);}
		public static implicit operator Value(string v){return new Value(v);}
		public static implicit operator Value(float v){return new Value(v);}
		public static implicit operator Value(ValueDictionary v){return new Value(v);}
		public static implicit operator Value(ValueList v){return new Value(v);}
		public static implicit operator Value(Vector2 v){return new Value(v);}
		public static implicit operator Value(Vector2i v){return new Value(v);}
		public static implicit operator Value(Vector3 v){return new Value(v);}
		public static implicit operator Value(Vector4 v){return new Value(v);}
		public static implicit operator Value(Color v){return new Value(v);}
		public static implicit operator Value(AnimationCurve v){return new Value(v);}
		public static implicit operator Value(Rect v){return new Value(v);}
		public static implicit operator Value(Bounds v){return new Value(v);}
		public static implicit operator Value(UnityEngine.Object v){return new Value(v);}
	}

	public class ValueList : List<Value> 
	{
		/// <summary>
		/// The list wraps itself and is not copied, so later edits to it show through the returned
		/// Value.
		/// </summary>
		public Value ToValue()
		{
			return new Value(this);
		}

		public List<T> ToList<T>()
		{
			return Value.ToList<T>(this);
		}
	}
	
	public class ValueDictionary : Dictionary<string, Value>
	{
		public T GetValue<T>(string name, T d)
		{
			return Value.GetValue<T>(this, name, d);
		}
		
		public Value ToValue()
		{
			return new Value(this);
		}

		/// <summary>
		/// Builds a new dictionary with every value passed through ChangeType. A single value that
		/// cannot be converted throws and no dictionary is returned.
		/// </summary>
		public Dictionary<string,T> ToDictionary<T>(){
			Dictionary<string,T> dictionary = new Dictionary<string, T>();

			foreach(string key in Keys){
				dictionary[key] = (T)System.Convert.ChangeType(this[key].ToObject(), typeof (T));
			}

			return dictionary;
		}
	}
}
