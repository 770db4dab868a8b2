using UnityEngine;

/// <summary>
/// Mobile background music player.
/// Plays a shuffled/sequential playlist with cross-fade transitions.
///
/// SETUP:
///   1. Attach to a persistent "Audio" GameObject in every scene.
///   2. Assign AudioClips to the Playlist array (drag them in order).
///   3. Optionally enable Shuffle.
///   4. Volume slider in Settings panel can call MusicPlayer.Instance.SetVolume().
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicPlayer: MonoBehaviour
{
    [Header("Playlist")]
    [Tooltip("AudioClips to play in sequence. Drag them in the order you want.")]
    public AudioClip[] Playlist;

    [Tooltip("Randomise playback order. Reshuffles after every complete cycle.")]
    public bool Shuffle = false;

    [Header("Settings")]
    [Range(0f, 1f)]
    [Tooltip("Overall music volume.")]
    public float Volume = 0.35f;

    [Tooltip("Seconds to cross-fade between tracks. Set to 0 for an instant cut.")]
    [Range(0f, 4f)]
    public float FadeDuration = 1.5f;

    [Tooltip("Start playing automatically when the scene loads.")]
    public bool PlayOnStart = true;

    // ----------------------------------------------------------------
    // STATIC INSTANCE
    // ----------------------------------------------------------------

    public static MusicPlayer Instance { get; private set; }

    // ----------------------------------------------------------------
    // PRIVATE STATE
    // ----------------------------------------------------------------

    private AudioSource _src;
    private AudioSource _fadeSrc;   // second source used during cross-fade

    private int _trackIndex = 0;
    private int[] _order;           // playlist indices in play order
    private bool _playing = false;

    private float _fadeTimer = 0f;
    private bool _fading = false;

    // ----------------------------------------------------------------
    // LIFECYCLE
    // ----------------------------------------------------------------

    void Awake()
    {
        // Singleton that survives scene loads
        if (Instance != null && Instance != this)
        {
            // The later copy is destroyed along with its own Playlist and settings, so the first
            // instance's values win.
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        _src = GetComponent<AudioSource>();
        // Looping stays off because Update advances the playlist when the source stops playing.
        _src.loop = false;
        _src.playOnAwake = false;
        _src.volume = Volume;

        // Second source for cross-fade
        _fadeSrc = gameObject.AddComponent<AudioSource>();
        _fadeSrc.loop = false;
        _fadeSrc.playOnAwake = false;
        _fadeSrc.volume = 0f;

        // The order is built once from the Playlist length at Awake; resizing Playlist later
        // leaves it out of step.
        BuildOrder();
    }

    void Start()
    {
        if (PlayOnStart && Playlist != null && Playlist.Length > 0)
            Play();
    }

    void Update()
    {
        if (!_playing || Playlist == null || Playlist.Length == 0) return;

        if (_fading)
        {
            _fadeTimer += Time.unscaledDeltaTime;
            // A fade only starts when FadeDuration > 0, so this never divides by zero. Unscaled
            // time keeps the fade running while timeScale is 0.
            float t = Mathf.Clamp01(_fadeTimer / FadeDuration);

            // The two volumes always sum to Volume; at t = 0.5 with Volume 0.35 each source plays
            // at 0.175.
            _src.volume = Mathf.Lerp(0f, Volume, t);
            _fadeSrc.volume = Mathf.Lerp(Volume, 0f, t);

            if (t >= 1f)
            {
                _fadeSrc.Stop();
                _fadeSrc.clip = null;
                _fadeSrc.volume = 0f;
                _fading = false;
            }
            // Returning here skips the end-of-track check until the fade is over.
            return;
        }

        // Advance to next track when current one ends
        if (!_src.isPlaying)
            PlayNextTrack();
    }

    // ----------------------------------------------------------------
    // PUBLIC API
    // ----------------------------------------------------------------

    /// <summary>Start or resume playback from the beginning of the current cursor position.</summary>
    public void Play()
    {
        if (Playlist == null || Playlist.Length == 0) return;
        _playing = true;
        // Restarts the current track from its beginning rather than resuming.
        PlayTrack(_order[_trackIndex]);
    }

    /// <summary>Pause playback (music can be resumed with Play or TogglePlayPause).</summary>
    public void Pause()
    {
        _playing = false;
        _src.Pause();
        _fadeSrc.Pause();
    }

    /// <summary>Stop playback and reset to the first track.</summary>
    public void Stop()
    {
        _playing   = false;
        _fading    = false;
        _trackIndex = 0;
        _src.Stop();
        _fadeSrc.Stop();
    }

    /// <summary>Skip to the next track immediately.</summary>
    public void Next()
    {
        AdvanceIndex();
        if (_playing)
            PlayTrack(_order[_trackIndex]);
    }

    /// <summary>Go back to the previous track immediately.</summary>
    public void Previous()
    {
        if (_order.Length == 0) return;
        // Wraps backwards: from index 0 with 5 tracks, (0 - 1 + 5) % 5 = 4.
        _trackIndex = (_trackIndex - 1 + _order.Length) % _order.Length;
        if (_playing)
            PlayTrack(_order[_trackIndex]);
    }

    /// <summary>Toggle between play and pause.</summary>
    public void TogglePlayPause()
    {
        if (_playing) Pause(); else { _playing = true; _src.UnPause(); _fadeSrc.UnPause(); }
    }

    /// <summary>Set volume at runtime (wire a UI slider's OnValueChanged to this).</summary>
    public void SetVolume(float v)
    {
        Volume = Mathf.Clamp01(v);
        // During a fade Update keeps setting both volumes from Volume, so the new value takes
        // effect there.
        if (!_fading)
            _src.volume = Volume;
    }

    /// <summary>Currently playing track name, for UI display.</summary>
    public string CurrentTrackName => _src != null && _src.clip != null ? _src.clip.name : "—";

    /// <summary>True if music is currently playing.</summary>
    public bool IsPlaying => _playing && _src != null && _src.isPlaying;

    // ----------------------------------------------------------------
    // INTERNAL
    // ----------------------------------------------------------------

    private void PlayTrack(int clipIndex)
    {
        if (clipIndex < 0 || clipIndex >= Playlist.Length) return;
        AudioClip clip = Playlist[clipIndex];
        // A null entry is skipped by moving on to the next track; with no clip in any slot there is
        // nothing to move on to.
        if (clip == null) { if (System.Array.Exists(Playlist, c => c != null)) PlayNextTrack(); return; }

        // Cross-fade: move outgoing clip onto _fadeSrc, load new clip on _src
        if (FadeDuration > 0f && _src.isPlaying)
        {
            _fadeSrc.clip   = _src.clip;
            // The outgoing track carries on from the same sample on the second source instead of
            // restarting.
            _fadeSrc.timeSamples = _src.timeSamples;
            _fadeSrc.volume = Volume;
            _fadeSrc.Play();

            _src.clip   = clip;
            _src.volume = 0f;
            _src.Play();

            _fadeTimer = 0f;
            _fading    = true;
            return;
        }

        // Immediate switch
        _fading = false;
        _fadeSrc.Stop();
        _src.clip   = clip;
        _src.volume = Volume;
        _src.Play();
    }

    private void PlayNextTrack()
    {
        AdvanceIndex();
        PlayTrack(_order[_trackIndex]);
    }

    private void AdvanceIndex()
    {
        _trackIndex++;
        if (_trackIndex >= _order.Length)
        {
            _trackIndex = 0;
            // Reshuffling only on wrap means every track plays once per cycle.
            if (Shuffle) ShuffleOrder();
        }
    }

    private void BuildOrder()
    {
        int count = Playlist != null ? Playlist.Length : 0;
        _order = new int[count];
        for (int i = 0; i < count; i++) _order[i] = i;
        if (Shuffle) ShuffleOrder();
    }

    private void ShuffleOrder()
    {
        // Fisher-Yates shuffle
        for (int i = _order.Length - 1; i > 0; i--)
        {
            // The int overload of Random.Range excludes its max, so i + 1 lets j equal i.
            int j = Random.Range(0, i + 1);
            (_order[i], _order[j]) = (_order[j], _order[i]);
        }
    }
}
