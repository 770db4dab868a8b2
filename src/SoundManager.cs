/*
 * Plays sound effects and voice lines looked up by ID in an inspector list, and starts the looping
 * background music. Awake keeps the first instance as the static Instance and destroys the game
 * object of any later one. Start applies the source volumes, then plays the first "BG" entry that
 * has a clip from a random offset and fades it in. DOTween moves the music pitch up and back, and
 * mixer muting is passed to SoundSettings.
 */
using System.Collections.Generic;
using Audio;
using NaughtyAttributes;
using NWH.SB3;
using UnityEngine;
using DG.Tweening;
using Unity.VisualScripting;

public interface ISoundService
{
    public void PlaySound(string _ID, bool isVoice = false);
    void PlaySoundClip(AudioClip clip);
    void SetMusicPitchHigh(float duration);
    void RestoreMusicPitch(float duration);
    public void StopSound(bool isVoice = false);
}

public class SoundManager : MonoBehaviour, ISoundService
{
    [SerializeField] private SoundSettings settings;
    public AudioSource sfxPlayer, voiceSource;

    public AudioSource musicPlayer;
    [BoxGroup("Default Source Box Volume Config")]
    public float musicVol, sfxVol, voiceVol;
    public List<SoundData> soundDataList = new List<SoundData>();

    // Create a static reference to the Singleton instance
    public static SoundManager Instance;

    // Ensure only one instance exists in the scene
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void PlaySound(string _ID, bool isVoice = false)
    {
        var t_source = isVoice ? voiceSource : sfxPlayer;
        // The first entry with a matching ID wins, so with duplicate IDs only the first clip
        // plays; an unknown ID plays nothing.
        foreach (SoundData data in soundDataList)
        {
            if (data.sound_ID == _ID)
            {
                // PlayOneShot layers over whatever the source is already playing instead of
                // replacing its clip.
                t_source.PlayOneShot(data.clip);
                return;
            }
        }
    }
    public void StopSound(bool isVoice = false)
    {
        var t_source = isVoice ? voiceSource : sfxPlayer;
        if (t_source.isPlaying)
        {
            t_source.Stop();
        }
    }

    /// <summary>
    /// Usually play a clip that is found, otherwise nothing will play.
    /// </summary>
    /// <param name="_ID"></param>
    public void PlaySound(string _ID)
    {
        // A call with only an ID binds to this overload rather than the one with the optional
        // flag, so it always uses the sfx source.
        foreach (SoundData data in soundDataList)
        {
            if (data.sound_ID == _ID)
            {
                sfxPlayer.PlayOneShot(data.clip);
                return;
            }
        }
    }

    public void PlaySoundClip(AudioClip clip)
    {
        // Unlike PlaySound, this replaces any voice line that is still playing.
        voiceSource.Stop();
        voiceSource.clip = clip;
        voiceSource.Play();
    }

    public void Start()
    {
        sfxPlayer.volume = sfxVol;
        voiceSource.volume = voiceVol;

        foreach (SoundData data in soundDataList)
        {
            if (data.sound_ID == "BG")
            {
                if (data.clip != null)
                {
                    musicPlayer.clip = data.clip;
                    // Calculate random start position (ensure there's at least 60 seconds remaining)
                    float randomStartTime = Random.Range(0, Mathf.Max(0, musicPlayer.clip.length - 60));
                    musicPlayer.time = randomStartTime;
                    musicPlayer.Play();

                    // Volume drops to 0 after Play, and DOFade raises it to musicVol over 5 s.
                    musicPlayer.volume = 0f; // Start from 0
                    musicPlayer.DOFade(musicVol, 5f);
                    musicPlayer.loop = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A call with no arguments binds here rather than to the overload with the optional flag.
    /// </summary>
    public void StopSound()
    {
        if (sfxPlayer.isPlaying)
        {
            sfxPlayer.Stop();
        }
    }

    public void StopSound(string _ID)
    {
        foreach (SoundData data in soundDataList)
        {
            if (data.sound_ID == _ID)
            {
                // The sfx source stops as soon as any entry has this ID, whichever clip is
                // actually playing.
                sfxPlayer.Stop();
                return;
            }
        }
    }

    public void SetMusicPitchHigh(float duration)
    {
        musicPlayer.DOPitch(1.25f, duration);
    }

    public void RestoreMusicPitch(float duration)
    {
        // Restore to 1f
        musicPlayer.DOPitch(1f, duration);
    }

    public void TriggerToggle(int mixer, bool isMuted) { settings.ToggleMixer(mixer, isMuted); }

    [System.Serializable]
    public class SoundData
    {
        public string sound_ID;
        public AudioClip clip;

        public SoundData(string _ID, AudioClip _clip)
        {
            sound_ID = _ID;
            clip = _clip;
        }
    }
}
