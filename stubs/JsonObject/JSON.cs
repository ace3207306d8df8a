// Stand-in for the JsonObject JSON library (class JsonObject.JSON): real JSON through System.Text.Json,
// with only the members the game calls.
// Parsed values in `fields`: objects → JSON, strings → string, numbers → int (integral, in range),
// else long, else double; true/false → bool; null → null; arrays → object[] of the same.
// Serialised values may be null, string, bool, any number (floats in invariant, round-trip form),
// enums (as numbers), JSON, and arrays or lists of any of these.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonObject
{
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON() { }

        /// Parses a JSON object text; invalid text throws, as the game expects.
        public JSON(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
                fields = ((JSON)FromElement(doc.RootElement)).fields;
        }

        public string serialized { get { return Print(this); } }

        public int ToInt(string key) { return (int)AsLong(Get(key)); }
        public long ToLong(string key) { return AsLong(Get(key)); }
        public float ToFloat(string key) { return (float)AsDouble(Get(key)); }
        public bool ToBoolean(string key) { return AsBool(Get(key)); }
        /// A string as is; any other value as its JSON text (a number gives its digits); absent → null.
        public string ToString(string key) { return AsText(Get(key)); }
        public JSON ToJSON(string key) { return Get(key) as JSON; }

        /// The array under key with each element converted to T; absent or not an array → null.
        public T[] ToArray<T>(string key)
        {
            object value = Get(key);
            if (value == null || value is string || value is JSON || !(value is IEnumerable))
                return null;
            var result = new List<T>();
            foreach (object item in (IEnumerable)value)
                result.Add((T)Convert(item, typeof(T)));
            return result.ToArray();
        }

        private object Get(string key)
        {
            object value;
            return fields.TryGetValue(key, out value) ? value : null;
        }

        private static object Convert(object v, Type t)
        {
            if (t == typeof(JSON)) return v as JSON;
            if (t == typeof(string)) return AsText(v);
            if (t == typeof(int)) return (int)AsLong(v);
            if (t == typeof(long)) return AsLong(v);
            if (t == typeof(float)) return (float)AsDouble(v);
            if (t == typeof(double)) return AsDouble(v);
            if (t == typeof(bool)) return AsBool(v);
            return v;
        }

        private static long AsLong(object v)
        {
            if (v is int) return (int)v;
            if (v is long) return (long)v;
            if (v is bool) return (bool)v ? 1 : 0;
            long l;
            if (v is string && long.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            return (long)AsDouble(v);
        }

        private static double AsDouble(object v)
        {
            if (v == null || v is JSON) return 0;
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string)
            {
                double d;
                return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            if (v is IConvertible) return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
            return 0;
        }

        private static bool AsBool(object v)
        {
            if (v is bool) return (bool)v;
            if (v is string)
            {
                bool b;
                return bool.TryParse((string)v, out b) ? b : (string)v == "1";
            }
            return AsDouble(v) != 0;
        }

        private static string AsText(object v)
        {
            if (v == null || v is string) return (string)v;
            return Print(v);
        }

        private static string Print(object v)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteValue(writer, v);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var json = new JSON();
                    foreach (JsonProperty p in e.EnumerateObject())
                        json.fields[p.Name] = FromElement(p.Value);
                    return json;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(FromElement(item));
                    return list.ToArray();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i)) return i;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        private static void Write(Utf8JsonWriter w, JSON json)
        {
            w.WriteStartObject();
            foreach (KeyValuePair<string, object> pair in json.fields)
            {
                w.WritePropertyName(pair.Key);
                WriteValue(w, pair.Value);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v)
        {
            if (v == null) w.WriteNullValue();
            else if (v is string) w.WriteStringValue((string)v);
            else if (v is bool) w.WriteBooleanValue((bool)v);
            else if (v is JSON) Write(w, (JSON)v);
            else if (v is float) w.WriteNumberValue((float)v);
            else if (v is double) w.WriteNumberValue((double)v);
            else if (v is decimal) w.WriteNumberValue((decimal)v);
            else if (v is IConvertible && v is ValueType && !(v is char) && !(v is DateTime))
                w.WriteNumberValue(System.Convert.ToDecimal(v, CultureInfo.InvariantCulture)); // integers, enums
            else if (v is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)v)
                    WriteValue(w, item);
                w.WriteEndArray();
            }
            else w.WriteStringValue(System.Convert.ToString(v, CultureInfo.InvariantCulture));
        }
    }
}
