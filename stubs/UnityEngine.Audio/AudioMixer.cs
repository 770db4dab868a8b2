// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): exposed parameter overrides kept by name; no mixing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Overrides = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            m_Overrides[name] = value;
            return true;
        }

        // Without an override a parameter reads as the mixer's own value, 0 dB.
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (string.IsNullOrEmpty(name)) return false;
            if (m_Overrides.TryGetValue(name, out float v)) value = v;
            return true;
        }

        public bool ClearFloat(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            m_Overrides.Remove(name);
            return true;
        }
    }
}
