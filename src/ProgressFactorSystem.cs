using UnityEngine;

/// <summary>
/// Scene singleton holding the run's progress factor. GameOverManager.Restart sets it back to 0.
/// </summary>
public class ProgressFactorSystem : MonoBehaviour
{
    public static ProgressFactorSystem Instance { get; private set; }

    public float ProgressFactor;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
