// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON for public/[SerializeField] fields of plain and [Serializable] types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (IsLeaf(t) || IsList(t)) throw new ArgumentException("JsonUtility.ToJson does not support engine types or primitives at the top level.");
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            // A type derived from UnityEngine.Object passes this check and is built by New;
            // Unity's FromJson rejects such types, for example a MonoBehaviour, and
            // FromJsonOverwrite must be used for them instead.
            if (IsLeaf(type) || IsList(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = New(type);
            FromJsonOverwrite(json, ref obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            FromJsonOverwrite(json, ref objectToOverwrite);
        }

        static void FromJsonOverwrite(string json, ref object obj)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                obj = ReadInto(doc.RootElement, obj, 0);
            }
        }

        // Fields Unity serializes: public or [SerializeField], instance, not [NonSerialized], not readonly; base class first.
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> Fields(Type t)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(t, out var list)) return list;
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
                list = new List<FieldInfo>();
                foreach (var c in chain)
                    foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!Supported(f.FieldType)) continue;
                        list.Add(f);
                    }
                s_Fields[t] = list;
                return list;
            }
        }

        static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool Supported(Type t)
        {
            if (IsLeaf(t)) return true;
            if (IsList(t)) { var e = ElementType(t); return !IsList(e) && (t.IsArray ? t.GetArrayRank() == 1 : true) && Supported(e); }
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(IEnumerable).IsAssignableFrom(t)) return false;
            if (t.IsInterface || t.IsAbstract || t.IsPointer || t.IsGenericTypeDefinition) return false;
            return t.IsSerializable && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        static object New(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return Activator.CreateInstance(t, true);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { float f = (float)v; if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNumberValue(0); return; }
            if (t == typeof(double)) { double d = (double)v; if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNumberValue(0); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (IsList(t))
            {
                w.WriteStartArray();
                var et = ElementType(t);
                if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? New(t), depth + 1);
        }

        static object ReadInto(JsonElement el, object obj, int depth)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (!el.TryGetProperty(f.Name, out var p)) continue;
                if (depth >= MaxDepth && !IsLeaf(f.FieldType)) continue;
                if (TryRead(p, f.FieldType, f.GetValue(obj), depth, out var v)) f.SetValue(obj, v);
            }
            return obj;
        }

        static bool TryRead(JsonElement p, Type t, object current, int depth, out object value)
        {
            value = null;
            var k = p.ValueKind;
            if (t == typeof(string))
            {
                if (k == JsonValueKind.String) value = p.GetString();
                else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False) value = p.GetRawText();
                else if (k == JsonValueKind.Null) value = null;
                else return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) { value = k == JsonValueKind.True; return true; }
                if (k == JsonValueKind.Number && p.TryGetDouble(out var bd)) { value = bd != 0; return true; }
                return false;
            }
            if (t.IsEnum || t.IsPrimitive || t == typeof(decimal))
            {
                double d;
                if (k == JsonValueKind.Number) d = p.GetDouble();
                else if (k == JsonValueKind.String && double.TryParse(p.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var sd)) d = sd;
                else return false;
                if (t.IsEnum) { value = Enum.ToObject(t, (long)d); return true; }
                if (t == typeof(float)) value = (float)d;
                else if (t == typeof(double)) value = d;
                else if (t == typeof(decimal)) value = (decimal)d;
                else if (t == typeof(char)) value = (char)(long)d;
                else value = Convert.ChangeType((long)Math.Truncate(d), t);
                return true;
            }
            if (IsList(t))
            {
                if (k != JsonValueKind.Array) return false;
                var et = ElementType(t);
                var items = new List<object>();
                foreach (var e in p.EnumerateArray())
                    items.Add(TryRead(e, et, null, depth + 1, out var ev) ? ev : (et.IsValueType ? Activator.CreateInstance(et) : (IsLeaf(et) ? null : New(et))));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    value = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var it in items) list.Add(it);
                    value = list;
                }
                return true;
            }
            if (k != JsonValueKind.Object) return false;
            value = ReadInto(p, current ?? New(t), depth + 1);
            return true;
        }
    }
}
