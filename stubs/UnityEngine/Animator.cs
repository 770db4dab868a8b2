// Stand-in for UnityEngine.Animator (Unity engine): parameters kept and readable, no state machine runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;

        /// <summary>
        /// Any parameter name can be set here without a controller. Unity warns about and ignores
        /// parameters the controller lacks. In Unity a transition also consumes a trigger, while
        /// here a trigger stays set until ResetTrigger.
        /// </summary>
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly List<string> m_TriggerLog = new List<string>();
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char ch in name ?? "") h = (h ^ ch) * 16777619;
                lock (s_Names) s_Names[h] = name ?? "";
                return h;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { m_Triggers.Add(id); m_TriggerLog.Add(s_Names.TryGetValue(id, out var n) ? n : id.ToString()); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);

        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Triggers.Contains(id) || (m_Params.TryGetValue(id, out var o) && o is bool b && b);

        public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Params.TryGetValue(id, out var o) && o is int i ? i : 0;

        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var o) && o is float f ? f : 0f;

        /// <summary>
        /// Only records the state name. The layer and time arguments are ignored and no state
        /// changes.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => currentStateName = stateName;

        // Host/test read-outs: whether a trigger is set (until ResetTrigger), every trigger set in order, the last Play state.
        public bool IsTriggerSet(string name) => m_Triggers.Contains(StringToHash(name));
        public IReadOnlyList<string> TriggerHistory => m_TriggerLog;
        public string currentStateName { get; private set; } = "";
    }
}
