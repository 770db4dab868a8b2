// Stand-in for the Timer utility (UnityTimer-style asset): Register runs a countdown ticked each frame at
// EngineHost.AfterUpdate on scaled or real time, with onUpdate(elapsed), looping, and an owner whose destruction cancels it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Timer
{
    static readonly List<Timer> s_timers = new List<Timer>();
    static GameObject s_sceneAnchor; // a scene object, as the package's manager is: a scene load destroys it and its timers

    readonly float m_Duration;
    readonly Action m_OnComplete;
    readonly Action<float> m_OnUpdate;
    readonly bool m_Looped, m_RealTime, m_HasOwner;
    readonly MonoBehaviour m_Owner;
    readonly GameObject m_Anchor;
    float m_Elapsed;
    bool m_Done;

    Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime, MonoBehaviour owner, GameObject anchor)
    {
        m_Duration = duration; m_OnComplete = onComplete; m_OnUpdate = onUpdate; m_Looped = isLooped; m_RealTime = useRealTime;
        m_Owner = owner; m_HasOwner = !ReferenceEquals(owner, null); m_Anchor = anchor;
    }

    // cancelOnSceneLoad: true ends the timer when another scene loads (the package's behaviour); false keeps it running.
    public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false,
        bool useRealTime = false, MonoBehaviour autoDestroyOwner = null, bool cancelOnSceneLoad = true)
    {
        GameObject anchor = null;
        if (cancelOnSceneLoad)
        {
            if (s_sceneAnchor == null) s_sceneAnchor = new GameObject("TimerManager");
            anchor = s_sceneAnchor;
        }
        var t = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner, anchor);
        s_timers.Add(t);
        return t;
    }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        EngineHost.AfterUpdate += Update;
        EngineHost.Resetting += () => { s_timers.Clear(); s_sceneAnchor = null; };
    }

    static void Update()
    {
        if (s_timers.Count == 0) return;
        foreach (var t in s_timers.ToArray())
        {
            if (t.m_Done) continue;
            if ((t.m_HasOwner && t.m_Owner == null) || (!ReferenceEquals(t.m_Anchor, null) && t.m_Anchor == null)) { t.m_Done = true; continue; }
            try { t.Tick(t.m_RealTime ? Time.unscaledDeltaTime : Time.deltaTime); }
            catch (Exception e) { t.m_Done = true; Debug.LogException(e); }
        }
        s_timers.RemoveAll(t => t.m_Done);
    }

    void Tick(float dt)
    {
        m_Elapsed += dt;
        m_OnUpdate?.Invoke(Mathf.Min(m_Elapsed, m_Duration));
        if (m_Elapsed < m_Duration) return;
        if (m_Looped) m_Elapsed -= m_Duration; else m_Done = true;
        m_OnComplete?.Invoke();
    }
}
