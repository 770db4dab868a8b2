// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): playback state only; a playing
// clip advances over scaled time and stops by itself at its end unless looping. No sound is produced.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every AudioSource registers itself when constructed and is ticked at each host frame start.
    /// Playback time advances by deltaTime times the absolute pitch, so a negative pitch still
    /// plays forward here, whereas Unity plays the clip in reverse.
    /// </summary>
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Channels = 1, m_Frequency = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("AudioClip.Create: invalid arguments");
            return new AudioClip { name = name ?? "", m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        }

        public float length => (float)m_Samples / m_Frequency;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;

        bool m_Playing, m_Paused, m_WasActive;
        float m_Time, m_Delay;
        readonly List<(AudioClip clip, float t)> m_OneShots = new List<(AudioClip, float)>();

        static readonly List<AudioSource> s_All = new List<AudioSource>();
        public AudioSource() { s_All.Add(this); }

        public AudioClip clip { get => m_Clip; set { if (value != m_Clip) { m_Clip = value; m_Time = 0f; } } }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isPlaying => !m_Paused && (m_Playing || m_OneShots.Count > 0);
        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Clamp(value, 0f, m_Clip != null ? m_Clip.length : 0f);
        }
        public int timeSamples
        {
            get => m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0;
            set => time = m_Clip != null ? (float)value / m_Clip.frequency : 0f;
        }

        // Host/test read-out: the clip most recently started by Play or PlayOneShot.
        public AudioClip lastClipPlayed { get; private set; }

        bool Active => this != null && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            m_WasActive |= gameObject.activeInHierarchy;
            if (!Active) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Clip == null) return;
            if (m_Playing && !m_Paused) m_Time = 0f;
            m_Playing = true; m_Paused = false; m_Delay = 0f;
            lastClipPlayed = m_Clip;
        }

        public void PlayDelayed(float delay) { Play(); if (m_Playing) m_Delay = Mathf.Max(0f, delay); }

        /// <summary>
        /// volumeScale is ignored here, whereas Unity scales this shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !Active) return;
            m_OneShots.Add((clip, 0f));
            lastClipPlayed = clip;
        }

        public void Stop()
        {
            m_Playing = m_Paused = false;
            m_Time = 0f; m_Delay = 0f;
            m_OneShots.Clear();
        }

        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;

        void Tick(float dt)
        {
            bool active = Active;
            if (active && !m_WasActive && m_PlayOnAwake && m_Clip != null) Play();
            if (!active && (m_Playing || m_OneShots.Count > 0)) Stop();
            m_WasActive = active;
            if (!active || m_Paused || AudioListener.pause || dt <= 0f) return;
            float step = dt * Mathf.Abs(m_Pitch);
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                var o = m_OneShots[i];
                o.t += step;
                if (o.t >= o.clip.length) m_OneShots.RemoveAt(i); else m_OneShots[i] = o;
            }
            if (!m_Playing) return;
            if (m_Delay > 0f) { m_Delay -= dt; return; }
            float len = m_Clip != null ? m_Clip.length : 0f;
            m_Time += step;
            if (m_Time >= len)
            {
                if (m_Loop && len > 0f) m_Time %= len;
                else { m_Playing = false; m_Time = 0f; }
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FrameStart += () =>
            {
                s_All.RemoveAll(a => a == null);
                float dt = Time.deltaTime;
                foreach (var a in s_All.ToArray()) if (a != null) a.Tick(dt);
            };
            EngineHost.Resetting += () => { s_All.Clear(); AudioListener.volume = 1f; AudioListener.pause = false; };
        }
    }
}
