// Stands in for WyrmTale.JSON, the small JSON object class the game reads and writes its levels, packs,
// language tables and saves with. Written from the callers in src/: an object of named fields that parses
// and writes JSON text; the To* readers give the type's empty value for a missing or unfit field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace WyrmTale
{
	public class JSON
	{
		// Parsed values: string, bool, int/long/double, JSON for objects, List<object> for arrays, null.
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public object this[string key]
		{
			get { object v; return fields.TryGetValue(key, out v) ? v : null; }
			set { fields[key] = value; }
		}

		public string serialized
		{
			get { StringBuilder sb = new StringBuilder(); Write(sb, this); return sb.ToString(); }
			set
			{
				try
				{
					using (JsonDocument doc = JsonDocument.Parse(value, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
					{
						JSON parsed = Read(doc.RootElement) as JSON;
						if (parsed == null)
							throw new FormatException("JSON text is not an object");
						fields = parsed.fields;
					}
				}
				catch (JsonException e)
				{
					throw new FormatException(e.Message, e);
				}
			}
		}

		public override string ToString() { return serialized; }

		public string ToString(string key) { return (string)As(this[key], typeof(string)); }
		public int ToInt(string key) { return (int)As(this[key], typeof(int)); }
		public float ToFloat(string key) { return (float)As(this[key], typeof(float)); }
		public bool ToBoolean(string key) { return (bool)As(this[key], typeof(bool)); }
		public JSON ToJSON(string key) { return (JSON)As(this[key], typeof(JSON)); }

		public T[] ToArray<T>(string key)
		{
			List<T> list = new List<T>();
			IEnumerable items = this[key] as IEnumerable;
			if (items != null && !(items is string))
				foreach (object item in items)
					list.Add((T)As(item, typeof(T)));
			return list.ToArray();
		}

		public static explicit operator JSON(Vector3 v)
		{
			JSON j = new JSON();
			j["x"] = v.x; j["y"] = v.y; j["z"] = v.z;
			return j;
		}

		public static explicit operator Vector3(JSON j) { return new Vector3(j.ToFloat("x"), j.ToFloat("y"), j.ToFloat("z")); }

		public static explicit operator JSON(Quaternion q)
		{
			JSON j = new JSON();
			j["x"] = q.x; j["y"] = q.y; j["z"] = q.z; j["w"] = q.w;
			return j;
		}

		public static explicit operator Quaternion(JSON j) { return new Quaternion(j.ToFloat("x"), j.ToFloat("y"), j.ToFloat("z"), j.ToFloat("w")); }

		// Converts a stored value to the asked type; what doesn't fit gives the type's empty value.
		static object As(object v, Type t)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (t == typeof(JSON))
				return v as JSON ?? new JSON();
			if (t == typeof(string))
			{
				if (v == null) return string.Empty;
				if (v is string || v is JSON) return v.ToString();
				if (v is bool) return (bool)v ? "true" : "false";
				if (v is IConvertible) return Convert.ToString(v, inv);
				return v.ToString();
			}
			if (t.IsInstanceOfType(v))
				return v;
			object empty = t.IsValueType ? Activator.CreateInstance(t) : null;
			try
			{
				if (t == typeof(bool))
				{
					if (v is string) { bool b; return bool.TryParse(((string)v).Trim(), out b) && b; }
					return v is IConvertible && Convert.ToDouble(v, inv) != 0;
				}
				if (v is string)
				{
					double d;
					if (!double.TryParse((string)v, NumberStyles.Float, inv, out d)) return empty;
					v = d;
				}
				if (v is IConvertible && !(v is bool) && t.IsPrimitive)
					return Convert.ChangeType(v, t, inv);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
			}
			return empty;
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSON j = new JSON();
					foreach (JsonProperty p in e.EnumerateObject())
						j.fields[p.Name] = Read(p.Value);
					return j;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Read(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					int i; long l;
					if (e.TryGetInt32(out i)) return i;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				default: return null;
			}
		}

		static void Write(StringBuilder sb, object v)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (v == null) sb.Append("null");
			else if (v is string || v is Enum || v is char) WriteString(sb, v.ToString());
			else if (v is bool) sb.Append((bool)v ? "true" : "false");
			else if (v is float) sb.Append(((float)v).ToString("R", inv));
			else if (v is double) sb.Append(((double)v).ToString("R", inv));
			else if (IsNumber(v)) sb.Append(Convert.ToString(v, inv));
			else if (v is JSON)
			{
				sb.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, object> f in ((JSON)v).fields)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, f.Key);
					sb.Append(':');
					Write(sb, f.Value);
				}
				sb.Append('}');
			}
			else if (v is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)v)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else WriteString(sb, v.ToString());
		}

		static bool IsNumber(object v)
		{
			TypeCode c = Convert.GetTypeCode(v);
			return c >= TypeCode.SByte && c <= TypeCode.Decimal;
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c == '\n') sb.Append("\\n");
				else if (c == '\r') sb.Append("\\r");
				else if (c == '\t') sb.Append("\\t");
				else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			sb.Append('"');
		}
	}
}
