// Stand-in for UnityEngine.MonoBehaviour (Unity engine): lifecycle messages by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnEnabled, m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        internal override void Sync()
        {
            if (m_Destroyed || EngineHost.s_Building || m_GameObject == null) return;
            if (!m_Awoken && m_GameObject.activeInHierarchy)
            {
                m_Awoken = true;
                EngineHost.Call(this, "Awake");
            }
            bool active = !m_Destroyed && m_GameObject.activeInHierarchy;
            bool want = active && m_Enabled;
            if (want && !m_OnEnabled)
            {
                m_OnEnabled = true;
                EngineHost.Call(this, "OnEnable");
                if (!m_Started) EngineHost.QueueStart(this);
            }
            else if (!want && m_OnEnabled)
            {
                m_OnEnabled = false;
                EngineHost.Call(this, "OnDisable");
            }
            if (!active) StopAllCoroutines();
        }

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        Coroutine StartCoroutine(IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, method);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && n <= 1)
                        return StartCoroutine((IEnumerator)m.Invoke(this, n == 0 ? null : new[] { value }), methodName);
                }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) CoroutineRunner.Finish(routine); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) CoroutineRunner.Finish(c); }
        public void StopCoroutine(string methodName) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Method == methodName) CoroutineRunner.Finish(c); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) CoroutineRunner.Finish(c); }

        // ---- Invoke (scaled time; runs while the object lives) ----
        public void Invoke(string methodName, float time) => CoroutineRunner.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => CoroutineRunner.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => CoroutineRunner.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => CoroutineRunner.CancelInvoke(this, methodName);
        public bool IsInvoking() => CoroutineRunner.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => CoroutineRunner.IsInvoking(this, methodName);
    }
}
