using UnityEngine;
using UnityEngine.Audio;

namespace Audio
{
    /// <summary>
    /// Mute switches for the audio mixer groups. Each group's volume is an exposed mixer parameter;
    /// the mixer index passed to ToggleMixer picks its name from exposedVolumes.
    /// </summary>
    [CreateAssetMenu(fileName = "SoundSettings", menuName = "Managers/Sound Settings")]
    public class SoundSettings : ScriptableObject
    {
        public AudioMixer audioMixer;
        [Tooltip("Exposed volume parameter of each mixer group, by mixer index.")]
        public string[] exposedVolumes = { "MasterVolume", "MusicVolume", "SFXVolume", "VoiceVolume" };
        [Tooltip("Volume in dB that counts as silent.")]
        public float mutedVolume = -80f;

        public void ToggleMixer(int mixer, bool isMuted)
        {
            if (audioMixer == null || mixer < 0 || mixer >= exposedVolumes.Length)
            {
                Debug.LogWarning($"SoundSettings: no mixer group {mixer} to toggle.");
                return;
            }

            // Unmuting clears the override, which puts the parameter back to the mixer's own value.
            if (isMuted)
                audioMixer.SetFloat(exposedVolumes[mixer], mutedVolume);
            else
                audioMixer.ClearFloat(exposedVolumes[mixer]);
        }
    }
}
