// Stand-in for Unity's player loop (Unity engine): object registry, frame order, destroys and scene loading for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_Assets = new List<ScriptableObject>();
        internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> s_Loads = new List<KeyValuePair<int, AsyncOperation>>();
        static readonly Dictionary<Assembly, List<MethodInfo>> s_InitMethods = new Dictionary<Assembly, List<MethodInfo>>();
        internal static bool s_Building, s_InStep, s_EndOfFrame, s_Dirty;
        static bool s_Loading, s_InitDone;
        static double s_FixedAcc;
        internal static int s_ActiveScene = -1;

        public static bool QuitRequested;
        public static event Action FrameStart;
        public static event Action PhysicsStep;
        public static event Action AfterUpdate;
        public static event Action FrameEnd;
        public static event Action Resetting;

        public static void RegisterScene(string name, Action build) => s_Scenes.Add(new KeyValuePair<string, Action>(name, build));

        // A prefab: kept inactive, hidden from Find*/FindObjectsOfType, kept across scene loads; Instantiate gives an active copy.
        public static GameObject Prefab(GameObject go)
        {
            go.m_IsPrefab = true;
            go.SetActive(false);
            return go;
        }

        public static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            Compact();
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.InPrefab && (includeInactive || go.activeInHierarchy)) yield return go;
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 3 && s_Objects.Count > 0; pass++)
                foreach (var go in s_Objects.ToArray()) if (go.transform == null || go.transform.m_Parent == null) DestroyNow(go);
            foreach (var so in s_Assets.ToArray()) DestroyNow(so);
            foreach (var go in s_Objects) go.m_Destroyed = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_Assets.Clear(); s_StartQueue.Clear(); s_Destroys.Clear();
            s_Scenes.Clear(); s_Loads.Clear(); CoroutineRunner.Clear();
            s_Building = s_InStep = s_EndOfFrame = s_Loading = s_InitDone = s_Dirty = false;
            s_ActiveScene = -1; s_FixedAcc = 0; QuitRequested = false;
            Time.Reset();
            SceneManager.ClearEvents();
            Raise(Resetting);
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (double t = 0; t < seconds - 1e-6 && !QuitRequested; t += dt) Step(dt);
        }

        public static void Step(float dt = 1f / 60f)
        {
            if (s_InStep) throw new InvalidOperationException("EngineHost.Step called inside a frame");
            s_InStep = true;
            try
            {
                Time.Advance(dt);
                Raise(FrameStart);
                RunStarts();
                float frameDelta = Time.deltaTime;
                s_FixedAcc += frameDelta;
                while (Time.fixedDeltaTime > 0 && s_FixedAcc >= Time.fixedDeltaTime - 1e-6)
                {
                    s_FixedAcc -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    Raise(PhysicsStep);
                }
                Time.deltaTime = frameDelta;
                RunStarts();
                CallAll("Update");
                CoroutineRunner.Tick(false);
                CoroutineRunner.TickInvokes();
                Raise(AfterUpdate);
                CallAll("LateUpdate");
                s_EndOfFrame = true;
                CoroutineRunner.Tick(true);
                ProcessDestroys();
                ProcessLoads();
                Raise(FrameEnd);
            }
            finally { s_InStep = false; s_EndOfFrame = false; }
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // A parameterless instance method of that name, private ones and those of base classes included.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = m;
        }

        internal static object Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); } catch (Exception e) { LogException(e); return null; }
        }

        static void CallAll(string name)
        {
            Compact();
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed) Call(b, name);
        }

        internal static void QueueStart(MonoBehaviour b) => s_StartQueue.Add(b);

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var b in batch)
                {
                    if (b.m_Started || !b.m_OnEnabled || b.m_Destroyed || DestroyedThisFrame(b)) continue;
                    b.m_Started = true;
                    if (Call(b, "Start") is System.Collections.IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        internal static void Compact()
        {
            if (!s_Dirty) return;
            s_Dirty = false;
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay) =>
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));

        // As in Unity, a behaviour whose object was destroyed before its first frame (a duplicate singleton
        // destroying itself in Awake) never gets Start or Update.
        static bool DestroyedThisFrame(MonoBehaviour b) =>
            s_Destroys.Any(d => d.Value <= Time.s_Time + 1e-6 && (ReferenceEquals(d.Key, b) || ReferenceEquals(d.Key, b.m_GameObject)));

        static void ProcessDestroys()
        {
            if (s_Destroys.Count == 0) return;
            var due = s_Destroys.Where(d => d.Value <= Time.s_Time + 1e-6).ToList();
            s_Destroys.RemoveAll(d => d.Value <= Time.s_Time + 1e-6);
            foreach (var d in due) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyTree(go); break;
                case Transform t: if (t.gameObject.m_Transform == t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'."); else t.m_Destroyed = true; break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
                        mb.StopAllCoroutines();
                        if (mb.m_Awoken) Call(mb, "OnDestroy");
                        s_Dirty = true;
                    }
                    c.m_Destroyed = true;
                    c.gameObject?.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable"); Call(so, "OnDestroy");
                    so.m_Destroyed = true; s_Assets.Remove(so);
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyTree(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy"); }
            var t = root.m_Transform;
            if (t != null && t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            foreach (var g in all)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
            }
            s_Dirty = true;
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            if (go.m_Destroyed) return;
            into.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Collect(ch.gameObject, into);
        }

        // ---- scenes ----
        internal static int SceneCount => s_Scenes.Count;
        internal static string SceneName(int index) => index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Key : "";
        internal static int SceneIndex(string name)
        {
            for (int i = 0; i < s_Scenes.Count; i++)
                if (s_Scenes[i].Key == name || s_Scenes[i].Key.EndsWith("/" + name)) return i;
            return -1;
        }

        internal static AsyncOperation RequestLoad(int index, bool async)
        {
            if (index < 0 || index >= s_Scenes.Count)
            {
                if (index != int.MinValue) Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = async ? new AsyncOperation() : null;
            // Called outside a frame, a non-async load builds the scene at once before returning.
            // Unity instead always completes LoadScene in the next frame.
            if (!async && !s_InStep && !s_Loading) { DoLoad(index, null); ProcessLoads(); return null; }
            s_Loads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
            return op;
        }

        static void ProcessLoads()
        {
            while (!s_Loading && s_Loads.Count > 0)
            {
                var l = s_Loads[0];
                if (l.Value != null && !l.Value.allowSceneActivation) { l.Value.progress = 0.9f; return; }
                s_Loads.RemoveAt(0);
                DoLoad(l.Key, l.Value);
            }
        }

        static void DoLoad(int index, AsyncOperation op)
        {
            s_Loading = true;
            try
            {
                bool first = !s_InitDone;
                if (first) RunInitMethods(false);
                foreach (var go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy && !go.m_IsPrefab) DestroyNow(go);
                Compact();
                s_ActiveScene = index;
                s_Building = true;
                try { s_Scenes[index].Value(); }
                catch (Exception e) { LogException(e); }
                finally { s_Building = false; }
                foreach (var go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null) go.SyncTree();
                if (first) { s_InitDone = true; RunInitMethods(true); }
                if (op != null) op.isDone = true;
                SceneManager.RaiseLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
            }
            finally { s_Loading = false; }
        }

        // Static methods with [RuntimeInitializeOnLoadMethod]: AfterSceneLoad ones after the first scene, the others before it.
        static void RunInitMethods(bool afterLoad)
        {
            var asms = new HashSet<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var s in s_Scenes)
            {
                var a = s.Value.Method.Module.Assembly;
                asms.Add(a);
                foreach (var r in a.GetReferencedAssemblies())
                    try { asms.Add(Assembly.Load(r)); } catch { }
            }
            foreach (var a in asms)
            {
                if (a.IsDynamic) continue;
                string n = a.GetName().Name;
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "netstandard" || n == "mscorlib") continue;
                if (!s_InitMethods.TryGetValue(a, out var list))
                {
                    list = new List<MethodInfo>();
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (t.ContainsGenericParameters) continue;
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.GetParameters().Length == 0 && m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) list.Add(m);
                    }
                    s_InitMethods[a] = list;
                }
                foreach (var m in list)
                {
                    // Every load type other than AfterSceneLoad runs together in this one pass
                    // before the first scene is built, with no order between those types. Unity
                    // calls SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen and
                    // BeforeSceneLoad methods at separate points, in that sequence.
                    bool after = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == RuntimeInitializeLoadType.AfterSceneLoad;
                    if (after != afterLoad) continue;
                    try { m.Invoke(null, null); } catch (Exception e) { LogException(e); }
                }
            }
        }
    }
}
