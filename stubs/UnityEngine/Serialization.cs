// Stand-in for Unity's serializer as Instantiate and AddComponent see it (Unity engine): serialized-field defaults and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Nesting is cut off after 7 levels here, while Unity's serializer goes to a depth of 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize: public or [SerializeField], instance, not readonly/[NonSerialized], of a serializable type.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))
                        && IsSerializable(f.FieldType)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static Type ListElement(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = ListElement(t);
                return e != null && ListElement(e) == null && IsSerializable(e);
            }
            // Abstract and interface types are refused even for [SerializeReference] fields, which
            // Unity serializes polymorphically, so such fields are neither copied nor given
            // defaults here.
            if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.ContainsGenericParameters) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        // A class or struct whose own fields get serialized (not a primitive, string, Object, list or array).
        static bool IsComposite(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ListElement(t) == null
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static bool IsEngineStruct(Type t) => t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // What Unity's serializer gives null serialized fields: "" for strings, empty lists/arrays, new [Serializable] instances.
        internal static void FillDefaults(object obj, int depth)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft)) continue;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    v = Default(ft, depth);
                    if (v == null) continue;
                    f.SetValue(obj, v);
                }
                if (FillInside(v, ft, depth) && ft.IsValueType) f.SetValue(obj, v);
            }
        }

        static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (ListElement(t) != null) return Activator.CreateInstance(t);
            // A null [SerializeReference] field of a class type also gets a new instance here;
            // Unity leaves such fields null.
            if (!t.IsValueType && IsComposite(t) && depth < MaxDepth) return New(t);
            return null;
        }

        // Fills defaults inside a list or composite value; true when it may have changed (boxed structs must be written back).
        static bool FillInside(object v, Type t, int depth)
        {
            if (depth >= MaxDepth) return false;
            var et = ListElement(t);
            if (et != null)
            {
                if (typeof(Object).IsAssignableFrom(et) || et.IsPrimitive || et.IsEnum) return false;
                var list = (IList)v;
                for (int i = 0; i < list.Count; i++)
                {
                    var e = list[i] ?? Default(et, depth + 1);
                    if (e == null) continue;
                    FillInside(e, et, depth + 1);
                    list[i] = e;
                }
                return false;
            }
            if (!IsComposite(t) || IsEngineStruct(t)) return false;
            FillDefaults(v, depth + 1);
            return true;
        }

        // Copy of a serialized value: lists, arrays and [Serializable] classes deep, Object references remapped through map.
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth >= MaxDepth || IsEngineStruct(t)) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (ListElement(t) != null)
            {
                var src = (IList)v;
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in src) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            if (!IsSerializable(t)) return v;
            var r = t.IsValueType ? v : New(t);
            CopyFields(v, r, map, depth + 1);
            return r;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!parent) parent = null;
            if (original is GameObject go) return Clone(go, parent, worldStays, hasPose, pos, rot, out _);
            if (original is Component c)
            {
                Clone(c.gameObject, parent, worldStays, hasPose, pos, rot, out var map);
                return map[c];
            }
            var copy = (Object)Serialization.New(original.GetType());
            Serialization.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                EngineHost.s_Assets.Add(so);
                EngineHost.Call(so, "Awake");
                EngineHost.Call(so, "OnEnable");
            }
            return copy;
        }

        static GameObject Clone(GameObject src, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(src, null, map, pairs);
            root.m_Active = false;
            foreach (var p in pairs) Serialization.CopyFields(p.Key, p.Value, map, 0);
            foreach (var p in pairs) Serialization.FillDefaults(p.Value, 0);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.m_Transform;
            var st = src.m_Transform;
            if (parent == null || worldStays)
            {
                t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale;
                if (parent != null) t.SetParent(parent, true);
            }
            else t.SetParent(parent, false);
            if (hasPose) { t.position = pos; t.rotation = rot; }
            root.m_Active = src.m_IsPrefab || src.m_Active;
            root.SyncTree();
            return root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.m_Name);
            go.m_Active = parent == null ? false : src.m_Active;
            var t = Transform.Replace(go, src.m_Transform.GetType());
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            var st = src.m_Transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[st] = t;
            pairs.Add(new KeyValuePair<Component, Component>(st, t));
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = Component.Create(c.GetType(), go);
                go.m_Components.Add(n);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var ch in st.m_Children.ToArray())
                if (!ch.m_Destroyed) CloneTree(ch.gameObject, t, map, pairs);
            return go;
        }
    }
}
