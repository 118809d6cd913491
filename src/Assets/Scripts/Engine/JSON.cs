/*
 * Converts between Value trees and JSON text through System.Text.Json. Parse builds a JsonDocument
 * and Read walks it recursively into Values, while Save has Write append tab-indented text to a
 * StringBuilder. Numbers are told apart by their written form, so Number always gives a float a
 * decimal point or an exponent, and it reads back as a float. Load and LoadResource log an error
 * and return Value.invalid when the file or resource is missing.
 */
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Reads and writes Values as JSON. Integers come back as int, reals as float; vectors, colours, curves,
	/// rects, bounds and Vector2i are written as an object with one key naming the type:
	/// {"#vector3": [x, y, z]}, {"#vector2": [x, y]}, {"#vector4": [x, y, z, w]}, {"#vector2i": [x, y]},
	/// {"#color": [r, g, b, a]}, {"#rect": [x, y, width, height]}, {"#bounds": [cx, cy, cz, sx, sy, sz]},
	/// {"#curve": [[time, value, inTangent, outTangent], ...]}.
	/// </summary>
	public static class JSON
	{
		// Public methods
		public static Value LoadResource(string name)
		{
			TextAsset asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Log.Error("JSON resource not found: " + name);
				return Value.invalid;
			}

			return Parse(asset.text);
		}

		public static Value Load(string path)
		{
			if (!File.Exists(path))
			{
				Log.Error("JSON file not found: " + path);
				return Value.invalid;
			}

			return Parse(File.ReadAllText(path));
		}

		public static bool Save(string path, Value value)
		{
			StringBuilder text = new StringBuilder();
			Write(text, value, 0);
			File.WriteAllText(path, text.ToString());
			// Returns true once written; a write failure surfaces as an exception from
			// File.WriteAllText.
			return true;
		}

		public static Value Parse(string text)
		{
			JsonDocumentOptions options = new JsonDocumentOptions();
			// Comments are skipped and trailing commas allowed; text that is still not valid JSON
			// throws from JsonDocument.Parse.
			options.CommentHandling = JsonCommentHandling.Skip;
			options.AllowTrailingCommas = true;

			// The document is disposed before return, after Read has copied everything into
			// Values.
			using (JsonDocument document = JsonDocument.Parse(text, options))
			{
				return Read(document.RootElement);
			}
		}

		// Private methods
		private static Value Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.True:
				return new Value(true);
			case JsonValueKind.False:
				return new Value(false);
			case JsonValueKind.String:
				return new Value(e.GetString());
			case JsonValueKind.Number:
				string raw = e.GetRawText();
				int i;
				// Raw text without '.', 'e' or 'E' that fits an int becomes an int: "42" gives 42,
				// while "42.0", "4e1" and "3000000000" (too big for int) become floats.
				if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return new Value(i);
				return new Value(e.GetSingle());
			case JsonValueKind.Array:
				ValueList list = new ValueList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Read(item));
				return new Value(list);
			case JsonValueKind.Object:
				ValueDictionary dict = new ValueDictionary();
				foreach (JsonProperty property in e.EnumerateObject())
				{
					// The first key starting with '#' decides the whole object: it is read by
					// ReadTyped, and any other keys, read or not, are dropped.
					if (property.Name.StartsWith("#"))
						return ReadTyped(property.Name, property.Value);

					dict[property.Name] = Read(property.Value);
				}
				return new Value(dict);
			}

			// JSON null, and any other kind not handled above, reads as Value.invalid.
			return Value.invalid;
		}

		private static float[] Floats(JsonElement e)
		{
			// Every element must be a number; GetSingle throws otherwise.
			float[] result = new float[e.GetArrayLength()];
			int i = 0;
			foreach (JsonElement item in e.EnumerateArray())
				result[i++] = item.GetSingle();
			return result;
		}

		private static Value ReadTyped(string type, JsonElement e)
		{
			switch (type)
			{
			case "#vector2":
				float[] v2 = Floats(e);
				return new Value(new Vector2(v2[0], v2[1]));
			case "#vector3":
				float[] v3 = Floats(e);
				return new Value(new Vector3(v3[0], v3[1], v3[2]));
			case "#vector4":
				float[] v4 = Floats(e);
				return new Value(new Vector4(v4[0], v4[1], v4[2], v4[3]));
			case "#vector2i":
				float[] vi = Floats(e);
				// Read as floats and truncated by the cast, so 2.7 gives 2.
				return new Value(new Vector2i((int)vi[0], (int)vi[1]));
			case "#color":
				float[] c = Floats(e);
				// Alpha defaults to 1 when only r, g and b are given.
				return new Value(new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1.0f));
			case "#rect":
				float[] r = Floats(e);
				return new Value(new Rect(r[0], r[1], r[2], r[3]));
			case "#bounds":
				float[] b = Floats(e);
				return new Value(new Bounds(new Vector3(b[0], b[1], b[2]), new Vector3(b[3], b[4], b[5])));
			case "#curve":
				AnimationCurve curve = new AnimationCurve();
				foreach (JsonElement key in e.EnumerateArray())
				{
					float[] k = Floats(key);
					// Each key needs time and value; the tangents default to 0 when left out.
					curve.AddKey(new Keyframe(k[0], k[1], k.Length > 2 ? k[2] : 0.0f, k.Length > 3 ? k[3] : 0.0f));
				}
				return new Value(curve);
			}

			Log.Error("JSON: unknown type " + type);
			return Value.invalid;
		}

		private static string Number(float f)
		{
			// The "R" format gives text that parses back to the same float in the invariant
			// culture.
			string s = f.ToString("R", CultureInfo.InvariantCulture);
			// A whole value such as 3 prints as "3", so ".0" is added to keep it a float on
			// reading. NaN and infinity text, which holds 'N' or 'I', is left as it is.
			if (s.IndexOfAny(new char[] { '.', 'E', 'N', 'I' }) < 0)
				s += ".0";
			return s;
		}

		private static void WriteTyped(StringBuilder text, string type, params float[] values)
		{
			text.Append("{\"").Append(type).Append("\": [");
			for (int i = 0; i < values.Length; ++i)
				text.Append(i > 0 ? ", " : "").Append(Number(values[i]));
			text.Append("]}");
		}

		private static void Write(StringBuilder text, Value value, int depth)
		{
			// Children are indented one tab deeper than depth; closing brackets go back to depth
			// tabs.
			string indent = new string('\t', depth + 1);

			switch (value.type)
			{
			case Value.TYPE_BOOL:
				text.Append(value.ToBool() ? "true" : "false");
				break;
			case Value.TYPE_INTEGER:
				text.Append(value.ToInt().ToString(CultureInfo.InvariantCulture));
				break;
			case Value.TYPE_FLOAT:
				text.Append(Number(value.ToFloat()));
				break;
			case Value.TYPE_STRING:
				// JsonSerializer.Serialize quotes and escapes the string, so it reads back
				// unchanged.
				text.Append(JsonSerializer.Serialize(value.ToString()));
				break;
			case Value.TYPE_VECTOR2:
				Vector2 v2 = value.ToVector2();
				WriteTyped(text, "#vector2", v2.x, v2.y);
				break;
			case Value.TYPE_VECTOR3:
				Vector3 v3 = value.ToVector3();
				WriteTyped(text, "#vector3", v3.x, v3.y, v3.z);
				break;
			case Value.TYPE_VECTOR4:
				Vector4 v4 = value.ToVector4();
				WriteTyped(text, "#vector4", v4.x, v4.y, v4.z, v4.w);
				break;
			case Value.TYPE_VECTOR2I:
				Vector2i vi = value.ToVector2i();
				// Written as whole numbers rather than through Number, since the components are
				// ints.
				text.Append("{\"#vector2i\": [").Append(vi.x).Append(", ").Append(vi.y).Append("]}");
				break;
			case Value.TYPE_COLOR:
				Color c = value.ToColor();
				WriteTyped(text, "#color", c.r, c.g, c.b, c.a);
				break;
			case Value.TYPE_RECT:
				Rect r = value.ToRect();
				WriteTyped(text, "#rect", r.x, r.y, r.width, r.height);
				break;
			case Value.TYPE_BOUNDS:
				Bounds b = value.ToBounds();
				WriteTyped(text, "#bounds", b.center.x, b.center.y, b.center.z, b.size.x, b.size.y, b.size.z);
				break;
			case Value.TYPE_CURVE:
				text.Append("{\"#curve\": [");
				Keyframe[] keys = value.ToCurve().keys;
				for (int i = 0; i < keys.Length; ++i)
					text.Append(i > 0 ? ", [" : "[").Append(Number(keys[i].time)).Append(", ").Append(Number(keys[i].value)).Append(", ")
						.Append(Number(keys[i].inTangent)).Append(", ").Append(Number(keys[i].outTangent)).Append("]");
				text.Append("]}");
				break;
			case Value.TYPE_ARRAY:
				ValueList list = value.ToList();
				text.Append("[");
				for (int i = 0; i < list.Count; ++i)
				{
					text.Append(i > 0 ? ",\n" : "\n").Append(indent);
					Write(text, list[i], depth + 1);
				}
				// An empty list stays "[]" on one line; otherwise the bracket goes on its own line
				// at the parent's indent.
				text.Append(list.Count > 0 ? "\n" + new string('\t', depth) + "]" : "]");
				break;
			case Value.TYPE_DICTIONARY:
				ValueDictionary dict = value.ToDictionary();
				text.Append("{");
				bool first = true;
				foreach (System.Collections.Generic.KeyValuePair<string, Value> pair in dict)
				{
					text.Append(first ? "\n" : ",\n").Append(indent).Append(JsonSerializer.Serialize(pair.Key)).Append(": ");
					Write(text, pair.Value, depth + 1);
					first = false;
				}
				text.Append(dict.Count > 0 ? "\n" + new string('\t', depth) + "}" : "}");
				break;
			// Any other Value type is written as null, which reads back as Value.invalid.
			default:
				text.Append("null");
				break;
			}
		}
	}
}
