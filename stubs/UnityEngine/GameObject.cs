// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags/layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, m_IsPrefab, m_DontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            EngineHost.s_Objects.Add(this);
            Transform.Replace(this, typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer here; Unity logs an error for a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is kept as the tag, and null or empty becomes Untagged; Unity
        /// throws a UnityException when the tag is not defined in the Tag Manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
        public Scene scene => transform.root.gameObject.m_DontDestroy ? new Scene("DontDestroyOnLoad", -1) : SceneManager.GetActiveScene();
        internal bool InPrefab => transform.root.gameObject.m_IsPrefab;

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            m_Active = value;
            SyncTree();
        }

        // Brings every component below to its lifecycle state (Awake/OnEnable/OnDisable); nothing while a scene builder runs.
        internal void SyncTree()
        {
            if (EngineHost.s_Building || m_Destroyed) return;
            foreach (var c in m_Components.ToArray()) c.Sync();
            foreach (var ch in m_Transform.m_Children.ToArray()) ch.gameObject.SyncTree();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(componentType)) return Transform.Replace(this, componentType);
            foreach (var rc in componentType.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = Component.Create(componentType, this);
            Serialization.FillDefaults(c, 0);
            m_Components.Add(c);
            c.Sync();
            return c;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(m_Components.OfType<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.m_Components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.m_Components.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var r = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.m_Components.OfType<T>());
            return r.ToArray();
        }

        IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (includeInactive || activeInHierarchy) yield return this;
            foreach (var ch in m_Transform.m_Children.ToArray())
                foreach (var g in ch.gameObject.Walk(includeInactive)) yield return g;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string p = name.TrimStart('/');
                int i = p.IndexOf('/');
                string head = i < 0 ? p : p.Substring(0, i);
                foreach (var go in EngineHost.AllGameObjects(false))
                {
                    if (go.m_Transform.m_Parent != null || go.name != head) continue;
                    var t = i < 0 ? go.transform : go.transform.Find(p.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineHost.AllGameObjects(false).FirstOrDefault(g => g.name == name);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that no object carries gives null here; Unity throws for a tag not defined in the
        /// Tag Manager and returns null only for a defined tag with no match.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.AllGameObjects(false).FirstOrDefault(g => g.m_Tag == tag);
        /// <summary>
        /// An undefined tag gives an empty array here instead of the exception Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.AllGameObjects(false).Where(g => g.m_Tag == tag).ToArray();

        // ---- messages (to every MonoBehaviour of the object, as Unity does for trigger/collision messages) ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var m = FindReceiver(c.GetType(), methodName, value);
                if (m == null) continue;
                found = true;
                try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo FindReceiver(Type type, string name, object value)
        {
            MethodInfo none = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (ps.Length == 0 && none == null) none = m;
                }
            return none;
        }
    }
}
