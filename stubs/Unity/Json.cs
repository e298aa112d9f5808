// Stand-in for UnityEngine.JsonUtility on System.Text.Json: public and [SerializeField] fields only
// (never properties), enums as numbers, nested [Serializable] classes, lists and arrays; prettyPrint
// indents by four spaces; FromJson runs the type's constructor first, so absent fields keep their
// defaults, and text that is not a JSON object gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in Serialization.Fields(obj.GetType()))
                {
                    if (!Supported(f.FieldType)) continue;
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth);
                }
            w.WriteEndObject();
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Fields holding UnityEngine.Object references are left out of the output in this
            // stub, while Unity's JsonUtility writes them as instance IDs.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object)) return false;
            Type e = Element(t);
            if (e != null) return Supported(e);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            Type e = Element(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, e, item, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? Activator.CreateInstance(t), depth + 1);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException) { return null; }
            using (doc)
            {
                // A root that is not a JSON object also gives null here, while Unity throws an
                // ArgumentException for it.
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
                return ReadObject(doc.RootElement, type);
            }
        }

        static object ReadObject(JsonElement el, Type t)
        {
            object obj = Activator.CreateInstance(t, true);
            foreach (var f in Serialization.Fields(t))
            {
                if (!Supported(f.FieldType) || !el.TryGetProperty(f.Name, out var prop)) continue;
                if (TryRead(prop, f.FieldType, out object v)) f.SetValue(obj, v);
            }
            return obj;
        }

        static bool TryRead(JsonElement el, Type t, out object v)
        {
            v = null;
            try
            {
                if (t == typeof(string)) { if (el.ValueKind != JsonValueKind.String) return false; v = el.GetString(); return true; }
                if (t == typeof(bool)) { if (el.ValueKind != JsonValueKind.True && el.ValueKind != JsonValueKind.False) return false; v = el.GetBoolean(); return true; }
                if (t.IsEnum) { if (el.ValueKind != JsonValueKind.Number) return false; v = Enum.ToObject(t, el.GetInt64()); return true; }
                if (t.IsPrimitive)
                {
                    if (el.ValueKind != JsonValueKind.Number) return false;
                    v = t == typeof(float) || t == typeof(double) ? Convert.ChangeType(el.GetDouble(), t) : Convert.ChangeType(el.GetDecimal(), t);
                    return true;
                }
                Type e = Element(t);
                if (e != null)
                {
                    if (el.ValueKind != JsonValueKind.Array) return false;
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                    foreach (var item in el.EnumerateArray())
                        if (TryRead(item, e, out object iv)) list.Add(iv);
                    if (t.IsArray) { var arr = Array.CreateInstance(e, list.Count); list.CopyTo(arr, 0); v = arr; }
                    else v = list;
                    return true;
                }
                if (el.ValueKind != JsonValueKind.Object) return false;
                v = ReadObject(el, t);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
