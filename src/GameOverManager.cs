using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that owns the game-over state.
///
/// GameUISystem is the primary game-over UI — it shows the StatsPanel and
/// handles the Restart button directly.
///
/// GameOverManager's job:
///   1. Guard against double-triggers (coroutine state machine).
///   2. Provide a single import point: OnGameOver event.
///   3. Expose Restart() so GameUISystem calls one location.
///
/// The legacy LegacyGameOverScreen field is kept for projects that still wire a
/// separate UI Canvas here. Leave it null when using GameUISystem.
/// </summary>
public class GameOverManager : MonoBehaviour
{
    // -------------------------------------------------------------------------
    // Singleton
    // -------------------------------------------------------------------------
    public static GameOverManager Instance { get; private set; }

    // -------------------------------------------------------------------------
    // Events
    // -------------------------------------------------------------------------

    /// <summary>Fired once when the game transitions to the ended state.</summary>
    public event Action OnGameOver;

    // -------------------------------------------------------------------------
    // Inspector
    // -------------------------------------------------------------------------
    [Header("Settings")]
    [Tooltip("Seconds to wait before showing the game over screen (allows death effects to play)")]
    public float Delay = 1f;

    [Header("Legacy UI (optional — leave null when using GameUISystem)")]
    [Tooltip("Assign only if you have a separate, non-GameUISystem game over canvas.")]
    public GameObject LegacyGameOverScreen;

    [Tooltip("Optional legacy Text component for the game over message.")]
    public Text LegacyMessageText;

    [Tooltip("Message text passed to the legacy UI label.")]
    public string GameOverMessage = "A tower has fallen. Game Over.";

    [Tooltip("Reload the active scene automatically after this many seconds. 0 = disabled.")]
    public float AutoReloadAfter = 0f;

    // -------------------------------------------------------------------------
    // State
    // -------------------------------------------------------------------------
    private bool _triggered;   // guard against double-calls

    // -------------------------------------------------------------------------
    // Lifecycle
    // -------------------------------------------------------------------------
    private void Awake()
    {
        // Keeps the first instance. A duplicate destroys itself before touching any screen.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance  = this;
        _triggered = false;

        // Hide legacy screen at startup
        if (LegacyGameOverScreen != null)
            LegacyGameOverScreen.SetActive(false);
    }

    private void OnDestroy()
    {
        // Cleared only by the owning instance, so the manager in a reloaded scene can claim the
        // slot.
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Subscribing in Start means GameUISystem's Awake has already run. If its Instance is still
    /// null here, that UI never receives OnGameOver.
    /// </summary>
    private void Start()
    {
        // Subscribe GameUISystem to the event — it shows StatsPanel + handles Restart
        if (GameUISystem.Instance != null)
            OnGameOver += GameUISystem.Instance.ShowGameOverVisual;
    }

    // -------------------------------------------------------------------------
    // Public entry-point
    // -------------------------------------------------------------------------

    /// <summary>Call this from TowerHealth (or anywhere) to end the game.</summary>
    public void TriggerGameOver()
    {
        TriggerGameOver(null);
    }

    public void TriggerGameOver(string message)
    {
        // Later calls, including ones with a different message, are dropped until Restart clears
        // the flag.
        if (_triggered) return;   // guard
        _triggered = true;

        // A null or empty message keeps the inspector text.
        if (!string.IsNullOrEmpty(message))
            GameOverMessage = message;

        StartCoroutine(GameOverSequence());
    }

    // -------------------------------------------------------------------------
    // Restart
    // -------------------------------------------------------------------------

    /// <summary>
    /// Reloads the current scene from clean state.
    ///
    /// Deliberately does NOT call DestroyImmediate or Destroy on any manager
    /// before the reload — PlayerHitPoint.Awake() on the fresh scene already
    /// destroys stale duplicate instances, and DroneSpawnSystem.EnsureExists()
    /// handles its own no-duplicate case.
    /// </summary>
    public void Restart()
    {
        Time.timeScale = 1f;   // safety net — GameUISystem already does this

        // Read before DeleteAll wipes it. Every other saved key is cleared on restart.
        string userName = PlayerPrefs.GetString("PlayerName", string.Empty);

        // Preserve the player's chosen name across the reload
        PlayerPrefs.DeleteAll();

        if (!string.IsNullOrEmpty(userName))
        {
            PlayerPrefs.SetString("PlayerName", userName);
        }

        PlayerPrefs.Save();

        // Reset one-shot guard so GameOverManager works correctly in the new run
        _triggered = false;

        // Reset singletons with living static state
        PlayerHitPoint.Instance._isDead = false;
        // Static counters outlive a scene load, so they are reset here before reloading.
        AssetUsagePoint.ResetGlobalAssetCount();
        if (ProgressFactorSystem.Instance != null)
            ProgressFactorSystem.Instance.ProgressFactor = 0;

        // Reloads by build index, so the active scene must be listed in the build settings.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>Loads a scene by name.</summary>
    public void LoadScene(string sceneName)
    {
        // timeScale is global and survives scene loads, so it is restored before leaving the
        // frozen end screen.
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneName);
    }

    // -------------------------------------------------------------------------
    // Internal sequence
    // -------------------------------------------------------------------------
    private IEnumerator GameOverSequence()
    {
        // Brief delay so death effects / audio finish before the screen appears
        if (Delay > 0f)
            yield return new WaitForSeconds(Delay);

        // Freeze the game
        Time.timeScale = 0f;

        // Fire event — GameUISystem subscribes and shows StatsPanel
        OnGameOver?.Invoke();

        // Optional legacy canvas path (non-GameUISystem projects)
        if (LegacyGameOverScreen != null)
        {
            // Runs after time is frozen and OnGameOver has fired, so this canvas appears alongside
            // GameUISystem's panel when both are wired.
            LegacyGameOverScreen.SetActive(true);

            if (LegacyMessageText != null)
                LegacyMessageText.text = GameOverMessage;
        }

        // Optional auto-reload for testing
        if (AutoReloadAfter > 0f)
        {
            // Realtime wait, because timeScale is 0 here and a scaled wait would never end.
            yield return new WaitForSecondsRealtime(AutoReloadAfter);
            Restart();
        }
    }
}
