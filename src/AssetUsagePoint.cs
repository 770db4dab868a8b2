using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Defines locations where assets can be placed/used by the player
/// Attach this to locations in the scene where players can interact with assets
/// </summary>
public class AssetUsagePoint : MonoBehaviour
{
    [Header("Accepted Asset Types")]
    [Tooltip("List of asset types this point accepts")]
    public List<Asset.AssetType> AcceptedAssetTypes = new List<Asset.AssetType>();
    public List<Asset> AcceptedAssets = new List<Asset>();
    public Asset.AssetType TowerAssetType;

    [Header("Usage Point Settings")]
    [Tooltip("Position where the asset will be placed")]
    public Transform PlacementPosition;

    [Tooltip("Interaction radius")]
    public float InteractionRadius = 2f;

    [Tooltip("UI prompt shown to player")]
    public string UsagePrompt = " ";

    [Header("Current State")]
    [Tooltip("Does this point currently have an asset placed?")]
    public bool HasAsset = false;

    [Tooltip("Currently placed asset reference")]
    public GameObject PlacedAssetObject;

    [Header("Visual Feedback")]
    public GameObject AvailableIndicator;   // Shows when empty
    public GameObject OccupiedIndicator;    // Shows when has asset

    public ParticleSystem placementEffect;
    public Gradient placementEffectGradientB, placementEffectGradientR;

    [Header("Wave System")]
    [Tooltip("Radius around usage point where enemies spawn")]
    public float SpawnRadius = 15f;

    [Tooltip("Height offset for spawn position (useful for flying drones)")]
    public float SpawnHeightOffset = 0.5f;

    [Tooltip("Enemy prefabs")]
    public GameObject LogicBombPrefab;
    public GameObject DronePrefab;
    public GameObject shield;
    public GameObject cloak;
    
    [Tooltip("Base number of enemies in the first wave. Increases by 1 per subsequent wave after all towers are built, up to MaxConsecutiveWaves.")]
    public int EnemiesPerWave = 10;

    [Tooltip("Maximum number of consecutive waves triggered by a single asset placement once all towers are built")]
    public int MaxConsecutiveWaves = 3;

    [Tooltip("Time between enemy spawns in a wave")]
    public float SpawnInterval = 1f;

    [Tooltip("Countdown duration before wave starts")]
    public float CountdownDuration = 3f;

    [Tooltip("This tower's health/hit-point component. Assign directly in the Inspector — avoids relying on hierarchy search to find it.")]
    public TowerHitPoint hitPoint;

    [Tooltip("Arc angle for spawn (120 degrees)")]
    public float SpawnArcAngle = 120f;
    
    [Tooltip("Rotation offset for spawn arc direction (0 = forward, 90 = right, 180 = back, -90 = left)")]
    [Range(-180f, 180f)]
    public float SpawnArcRotation = 0f;

    [Tooltip("Total number of assets that must be placed across all towers to trigger the win condition (includes the first 3 tower-build placements).")]
    public int TotalAssetsToWin = 12;

    private bool _waveInProgress;
    private int _currentWaveNumber;
    public int TotalWavesFaced => _currentWaveNumber;
    private bool _countdownInProgress;
    private int _consecutiveWavesRemaining;
    List<GameObject> _currentWaveEnemies = new List<GameObject>();
    /// <summary>
    /// Static, so the count is shared by every usage point in the scene. The win threshold counts
    /// placements across all towers, not per point.
    /// </summary>
    static private int _globalAssetsPlaced = 0;
    /// <summary>
    /// Also static, so whichever point's sequence next runs out of waves triggers the win, not
    /// necessarily the point that received the final asset.
    /// </summary>
    static private bool _winPending = false;

    /// <summary>
    /// Clears the statics on play-mode entry, so the counters start from zero even when domain
    /// reload is disabled in the editor.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStaticsOnLoad()
    {
        _globalAssetsPlaced = 0;
        _winPending = false;
    }

    [Header("Events")]
    public UnityEvent<Asset> OnAssetPlaced;
    public UnityEvent<Asset> OnAssetRemoved;
    public UnityEvent<Asset> OnAssetInTower;
    public UnityEvent<int> OnWaveStarted;
    public UnityEvent<int> OnWaveCompleted;

    private Asset _currentAsset;
    private float _currentAssetDurability = 0f;
    private bool _playerInRange = false;
    private AssetController _playerAssetController;
    private AssetController _assetControllerForWave;

    public Text UInotification;

    [Header("Trojan Boss")]
    [Tooltip("The Trojan enemy (disabled by default; activated once per wave after all towers are built)")]
    public GameObject TrojanEnemy;

    private void Start()
    {
        UpdateIndicators();

        if (PlacementPosition == null)
        {
            PlacementPosition = transform;
        }

        if (LogicBombPrefab == null || DronePrefab == null)
        {
            Debug.LogWarning("Enemy prefabs not assigned on " + gameObject.name);
        }
    }

    private void Update()
    {
        if (_playerInRange && _playerAssetController != null)
        {
            UpdateUsagePrompt();
        }

        if (_waveInProgress)
        {
            CheckWaveCompletion();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _playerAssetController = other.GetComponent<AssetController>();

            if (_playerAssetController != null)
            {
                _playerInRange = true;

                _playerAssetController.SetNearbyUsagePoint(this);

                ShowUsageUI(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _playerInRange = false;

            if (_playerAssetController != null)
            {
                ShowUsageUI(false);
                MobileInteractionButton.Hide();
                _playerAssetController.ClearNearbyUsagePoint();
                // A placement already under way still reaches PlaceAsset, which needs the controller.
                if (!_playerAssetController.PlayerIsUsingAsset()) _playerAssetController = null;
            }
        }
    }

    public bool AcceptsAssetType(Asset.AssetType assetType)
    {
        return AcceptedAssetTypes.Contains(assetType);
    }
    /// <summary>
    /// Records the asset, places its visual and decides between a tower build (the first 3) and a
    /// reinforcement. It then counts toward the win and starts the wave countdown.
    /// </summary>
    public void PlaceAsset(Asset asset, float durability)
    {
        // Captured here because _playerAssetController becomes null when the player leaves the
        // trigger, while the wave chain still has to notify this controller when it finishes.
        _assetControllerForWave = _playerAssetController;

        // Assumes the player is in range, or left it during the placement delay (OnTriggerExit then
        // keeps the controller): _playerAssetController is dereferenced without a null check
        // throughout this method.
        _playerAssetController.hasTAsset = false;

        // Store asset info
        _currentAsset = asset;
        _currentAssetDurability = durability;
        AcceptedAssets.Add(asset);

        // Spawn the asset visual if prefab exists
        if (asset.ItemPrefab != null)
        {
            placementEffect.Play();

            PlacedAssetObject = Instantiate(
                asset.ItemPrefab,
                PlacementPosition.position,
                PlacementPosition.rotation,
                PlacementPosition
            );

            // Disable rigidbody physics if present
            Rigidbody rb = PlacedAssetObject.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.isKinematic = true;
            }
        }

        // Reset player state
        _playerAssetController.AssetHolder.OnAssetUsedAtTower();

        UpdateIndicators();
        Debug.Log($"{asset.ItemName} placed at usage point");

        // First three placements build survivable towers;
        // all subsequent placements reinforce (fire a wave without building a new tower)
        if (_playerAssetController.towersBuilt < 3)
        {
            Debug.Log($"[AssetUsagePoint] First 3 towers: towersBuilt={_playerAssetController.towersBuilt}, firing OnAssetPlaced for {asset.ItemName}");
            OnAssetPlaced?.Invoke(asset);
            placementEffect.Play();
            _playerAssetController.towersBuilt++;
            _playerAssetController.ActivateTower();

            if (_playerAssetController.towersBuilt == 1)
            {
                Camera.main.GetComponent<TopDownCamera>().EnableZoomTrigger(0, true);
            }

            if (_playerAssetController.towersBuilt == 3)
            {
                _playerAssetController.acceptance();
            }

            _consecutiveWavesRemaining = 1;
        }
        else
        {
            Debug.Log($"[AssetUsagePoint] After 3 towers: towersBuilt={_playerAssetController.towersBuilt}, firing OnAssetInTower for {asset.ItemName}");
            OnAssetInTower?.Invoke(asset);
            placementEffect.Play();

            // Trigger a wave equal to the number of fully built towers.
            // First3Towers=3 → 1 wave, FirstExtra(4th)=4 → 2 waves, SecondExtra(5th)=5 → 3 waves, then capped.
            int waveCount = _playerAssetController.towersBuilt - 2;
            // Index 0 (towersBuilt 3) gives 1 wave, 4 gives 2, 5 gives 3; with MaxConsecutiveWaves
            // = 3 every later placement stays at 3, and the floor of 1 keeps at least one wave
            // queued.
            _consecutiveWavesRemaining = Mathf.Clamp(waveCount, 1, MaxConsecutiveWaves);
            _playerAssetController.towersBuilt++;
        }

        // Increment global placement counter and flag win after the final wave clears
        _globalAssetsPlaced++;
        Debug.Log($"[Win] Assets placed: {_globalAssetsPlaced} / {TotalAssetsToWin}");
        // Uses >= so any placement at or past the threshold still sets the flag.
        if (_globalAssetsPlaced >= TotalAssetsToWin)
        {
            _winPending = true;
            Debug.Log("[Win] Final asset placed — win will trigger after these waves clear.");
        }

        // Wave always starts after the first placement or any reinforcement placement
        StartCoroutine(CountdownBeforeWave());
    }
    public void AcceptAll()
    {
        TowerGameManager.Instance.AllTowersAvailable = true;
        AcceptedAssetTypes = new List<Asset.AssetType>(){ Asset.AssetType.Intergrity, Asset.AssetType.Confidentiality, Asset.AssetType.Availability };
    }

    IEnumerator CountdownBeforeWave()
    {
        // Show countdown
        _countdownInProgress = true;
        float timeRemaining = CountdownDuration;

        // The loop ticks once per whole second, so a fractional CountdownDuration such as 2.5
        // waits 3 seconds and shows "3" and then "1".
        while (timeRemaining > 0)
        {
            if (UInotification != null)
            {
                UInotification.text = $"Wave incoming in {Mathf.Ceil(timeRemaining)}...";
            }

            yield return new WaitForSeconds(1f);
            timeRemaining--;
        }

        // Clear countdown message before spawning begins
        if (UInotification != null)
            UInotification.text = "";

        _countdownInProgress = false;

        // Start spawning wave
        StartEnemyWave();
    }

    public void SetAcceptFX(bool correct)
    {
        var col = placementEffect.colorOverLifetime;
        col.enabled = true;
        col.color = correct ? placementEffectGradientB : placementEffectGradientR;
    }

    void StartEnemyWave()
    {
        // Prevents overlapping waves on the same point. Without it, _currentWaveEnemies would be
        // cleared while live enemies from the earlier wave were still in it.
        if (_waveInProgress)
        {
            Debug.LogWarning("Wave already in progress!");
            return;
        }

        _currentWaveNumber++;
        _waveInProgress = true;
        _currentWaveEnemies.Clear();
        OnWaveStarted?.Invoke(_currentWaveNumber);

        // Activate the Trojan boss once per wave (after all towers are built)
        if (TrojanEnemy != null && !TrojanEnemy.activeSelf && TowerGameManager.Instance.AllTowersAvailable)
        {
            TrojanEnemy.SetActive(true);
            TrojanEnemy.GetComponent<HitPoint>().ResetHealth();
            Debug.Log("Trojan activated for this wave.");
        }

        Debug.Log($"Starting Wave {_currentWaveNumber} ({_consecutiveWavesRemaining} remaining in sequence)");

        if (UInotification != null)
        {
            UInotification.text = $"Wave {_currentWaveNumber} Started!";
            StartCoroutine(ClearWaveStartMessage());
        }

        // Enemy count ramps up with each consecutive wave:
        // wave 1 = EnemiesPerWave, wave 2 = +1, wave 3 = +2, etc., capped at +(MaxConsecutiveWaves - 1)
        int wavesCompleted = MaxConsecutiveWaves - _consecutiveWavesRemaining;
        // A tower-build placement sets the remaining count to 1, so its single wave already gets
        // +(MaxConsecutiveWaves - 1) enemies, e.g. 10 + 2 = 12.
        int scaledEnemies = EnemiesPerWave + wavesCompleted;

        StartCoroutine(SpawnWave(scaledEnemies));
    }

    IEnumerator ClearWaveStartMessage()
    {
        yield return new WaitForSeconds(2f);
        // Only clear if the wave is still running (no new countdown started)
        if (UInotification != null && _waveInProgress)
        {
            UInotification.text = "";
        }
    }

    IEnumerator SpawnWave(int totalEnemies)
    {
        // Calculate drone count (1 in 5 enemies are drones) and logic bombs (rest)
        int droneCount = totalEnemies / 5;
        int logicBombCount = totalEnemies - droneCount;

        // Create shuffled spawn list
        List<GameObject> enemiesToSpawn = new List<GameObject>();

        // Add LogicBombs
        for (int i = 0; i < logicBombCount; i++)
        {
            enemiesToSpawn.Add(LogicBombPrefab);
        }

        // Add Drones
        for (int i = 0; i < droneCount; i++)
        {
            enemiesToSpawn.Add(DronePrefab);
        }

        // Shuffle the spawn order using Fisher-Yates algorithm
        ShuffleList(enemiesToSpawn);

        // Get forward direction with rotation offset
        Vector3 forwardDirection = transform.forward;
        // Atan2(x, z) measures yaw from +Z toward +X, which matches the Sin/Cos(x, z) order used
        // in SpawnEnemyAtAngle.
        float startAngle = Mathf.Atan2(forwardDirection.x, forwardDirection.z) * Mathf.Rad2Deg;
        startAngle += SpawnArcRotation;
        float arcStart = startAngle - (SpawnArcAngle / 2f);

        // Spawn enemies in a semicircle arc in front of the usage point
        float angleStep = enemiesToSpawn.Count > 1 ? SpawnArcAngle / (enemiesToSpawn.Count - 1) : 0f;
        
        // With a single enemy the step is 0, so it is moved from the arc edge to the arc centre.
        if (enemiesToSpawn.Count == 1)
        {
            // Single enemy spawns at the center of the arc
            arcStart = startAngle;
        }
        
        float currentAngle = arcStart;

        foreach (GameObject enemyPrefab in enemiesToSpawn)
        {
            SpawnEnemyAtAngle(enemyPrefab, currentAngle);
            currentAngle += angleStep;
            yield return new WaitForSeconds(SpawnInterval);
        }

        Debug.Log($"Wave {_currentWaveNumber} spawning complete. {logicBombCount} LogicBombs, {droneCount} Drones");
    }

    void SpawnEnemyAtAngle(GameObject enemyPrefab, float angleDegrees)
    {
        // Convert angle to radians for calculations
        float angleRadians = angleDegrees * Mathf.Deg2Rad;

        // Calculate position at specified angle and distance
        Vector3 offset = new Vector3(
            Mathf.Sin(angleRadians) * SpawnRadius,
            SpawnHeightOffset,
            Mathf.Cos(angleRadians) * SpawnRadius
        );

        Vector3 spawnPosition = transform.position + offset;

        // Look toward the usage point
        Quaternion lookRotation = Quaternion.LookRotation((transform.position - spawnPosition).normalized);

        // Instantiate enemy
        GameObject enemy = Instantiate(enemyPrefab, spawnPosition, lookRotation);
        _currentWaveEnemies.Add(enemy);
    }

    void CheckWaveCompletion()
    {
        // Remove null references (destroyed enemies)
        _currentWaveEnemies.RemoveAll(enemy => enemy == null);

        // Wave is complete when all enemies are destroyed
        // Drone Waves include the Trojan
        bool trojanAlive = TrojanEnemy != null && TrojanEnemy.activeSelf;
        // The wave also waits for an active Trojan. An active Trojan on its own keeps the wave
        // open even when the spawned list is empty.
        if (_currentWaveEnemies.Count == 0 && !trojanAlive)
        {
            _waveInProgress = false;
            OnWaveCompleted?.Invoke(_currentWaveNumber);
            Debug.Log($"Wave {_currentWaveNumber} completed!");

            // Decremented only after a wave clears. The sequence ends when the count reaches zero,
            // which is the point where the win check runs.
            _consecutiveWavesRemaining--;

            if (_consecutiveWavesRemaining > 0)
            {
                // More consecutive waves to come — brief pause then start next
                Debug.Log($"Consecutive wave queued. {_consecutiveWavesRemaining} remaining.");
                StartCoroutine(CountdownBeforeWave());
            }
            else
            {
                // If this was the final asset for the win condition, the wave clear IS the victory moment
                if (_winPending)
                {
                    _winPending = false;
                    Debug.Log("[Win] All 12 assets placed and all waves cleared — triggering win!");
                    GameUISystem.TriggerWin();
                    // Returns before notifying the AssetController and before showing the
                    // "Cleared" message, so on a win the controller never receives OnWaveComplete.
                    return;
                }

                // No more waves for this placement — notify AssetController
                if (_assetControllerForWave != null)
                {
                    Debug.Log("Notifying AssetController – all waves complete.");
                    _assetControllerForWave.OnWaveComplete();
                }
                else
                {
                    Debug.LogWarning("AssetController reference is null – cannot notify wave completion.");
                }

                if (UInotification != null)
                {
                    UInotification.text = $"Wave {_currentWaveNumber} Cleared!";
                    StartCoroutine(ClearWaveCompleteMessage());
                }
            }
        }
    }

    IEnumerator ClearWaveCompleteMessage()
    {
        yield return new WaitForSeconds(3f);
        // Only clear if no new wave or countdown has started in the meantime
        if (UInotification != null && !_waveInProgress && !_countdownInProgress)
        {
            UInotification.text = (_playerInRange && _playerAssetController != null && _playerAssetController.hasTAsset) 
                ? UsagePrompt 
                : "";
        }
    }

    /// <summary>
    /// Remove the currently placed asset
    /// </summary>
    public Asset RemoveAsset()
    {
        if (!HasAsset)
        {
            Debug.LogWarning("No asset to remove!");
            return null;
        }

        Asset retrievedAsset = _currentAsset;

        // Clear state
        _currentAsset = null;
        _currentAssetDurability = 0f;
        HasAsset = false;

        // Destroy the visual representation
        if (PlacedAssetObject != null)
        {
            Destroy(PlacedAssetObject);
        }

        UpdateIndicators();

        OnAssetRemoved?.Invoke(retrievedAsset);

        return retrievedAsset;
    }

    /// <summary>
    /// Damage the placed asset (for enemies attacking integrity, availability tests)
    /// </summary>
    public void DamageAsset(float damage)
    {
        if (!HasAsset)
        {
            Debug.Log("No asset to damage at this point");
            return;
        }



        // Apply damage
        _currentAssetDurability -= damage;

        // Durability is clamped at zero. The asset reference stays in _currentAsset, but HasAsset
        // is cleared.
        if (_currentAssetDurability <= 0f)
        {
            // Asset destroyed
            _currentAssetDurability = 0f;
            Debug.Log($"Asset destroyed at {gameObject.name}!");

            // Remove the broken asset
            if (PlacedAssetObject != null)
            {
                Destroy(PlacedAssetObject);
                PlacedAssetObject = null;
            }

            HasAsset = false;
        }
        else
        {
            Debug.Log($"Asset at {gameObject.name} took {damage} damage. Remaining: {_currentAssetDurability}");
        }
    }

    /// <summary>
    /// Get the durability of the currently placed asset
    /// </summary>
    public float GetPlacedAssetDurability()
    {
        return _currentAssetDurability;
    }

    /// <summary>
    /// Get the asset that can be used for a specific control
    /// Used by game systems to check if any placed asset can perform a specific test
    /// </summary>
    public Asset GetPlacedAsset()
    {
        return _currentAsset;
    }

    public static void ResetGlobalAssetCount()
    {
        _globalAssetsPlaced = 0;
        _winPending = false;
        Debug.Log("[Win] Global asset count reset.");
    }
    private void UpdateIndicators()
    {
        if (AvailableIndicator != null)
        {
            AvailableIndicator.SetActive(!HasAsset);
        }

        if (OccupiedIndicator != null)
        {
            OccupiedIndicator.SetActive(HasAsset);
        }
    }

    private void UpdateUsagePrompt()
    {
        if (_playerAssetController.IsCarryingAsset && !HasAsset)
        {
            bool canUse = AcceptsAssetType(_playerAssetController.CurrentAssetClass);
        }
    }

    private void ShowUsageUI(bool show)
    {
        if (UInotification == null)
            return;

        // Clear UI if hiding
        if (!show)
        {
            UInotification.text = "";
            return;
        }

        // Don't overwrite wave/countdown messages while a wave is running
        if (_countdownInProgress || _waveInProgress)
            return;

        // Only show prompt if wave is not in progress and player has asset
        if (_playerAssetController != null && _playerAssetController.hasTAsset)
        {
            UInotification.text = UsagePrompt;
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle. Random.Range with int arguments excludes the upper bound, so i + 1
    /// allows index i, and every ordering is equally likely.
    /// </summary>
    private void ShuffleList<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int randomIndex = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    private void OnDrawGizmos()
    {
        // Interaction radius
        Gizmos.color = HasAsset ? Color.red : Color.green;
        Gizmos.DrawWireSphere(transform.position, InteractionRadius);

        // Placement position
        if (PlacementPosition != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(PlacementPosition.position, Vector3.one * 0.5f);
        }

        // Spawn arc visualization in front of usage point
        Gizmos.color = Color.red;
        DrawArc(transform.position, transform.forward, SpawnRadius, SpawnArcAngle, SpawnArcRotation, 32);
    }

    private void OnDrawGizmosSelected()
    {
        // Draw line to placement position
        if (PlacementPosition != null)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position, PlacementPosition.position);
        }

        // Visualize actual spawn positions in the arc
        Gizmos.color = Color.magenta;
        // The preview uses the base EnemiesPerWave, so it differs from actual spawns whenever the
        // scaled count is larger.
        int previewCount = EnemiesPerWave;
        Vector3 forwardDir = transform.forward;
        float startAngle = Mathf.Atan2(forwardDir.x, forwardDir.z) * Mathf.Rad2Deg + SpawnArcRotation;
        float arcStart = startAngle - (SpawnArcAngle / 2f);
        float angleStep = previewCount > 1 ? SpawnArcAngle / (previewCount - 1) : 0f;

        for (int i = 0; i < previewCount; i++)
        {
            float currentAngle = arcStart + (i * angleStep);
            float angleRadians = currentAngle * Mathf.Deg2Rad;
            
            Vector3 offset = new Vector3(
                Mathf.Sin(angleRadians) * SpawnRadius,
                SpawnHeightOffset,
                Mathf.Cos(angleRadians) * SpawnRadius
            );
            
            Vector3 spawnPos = transform.position + offset;
            Gizmos.DrawWireSphere(spawnPos, 0.5f);
            Gizmos.DrawLine(transform.position, spawnPos);
        }

        // Draw center direction line
        Gizmos.color = Color.blue;
        float centerAngle = (Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg + SpawnArcRotation) * Mathf.Deg2Rad;
        Vector3 centerOffset = new Vector3(
            Mathf.Sin(centerAngle) * SpawnRadius,
            0,
            Mathf.Cos(centerAngle) * SpawnRadius
        );
        Gizmos.DrawRay(transform.position, centerOffset);
    }

    /// <summary>
    /// Draws an arc for visualization
    /// </summary>
    private void DrawArc(Vector3 center, Vector3 forward, float radius, float arcAngle, float rotationOffset, int segments)
    {
        float startAngle = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg + rotationOffset;
        float arcStartAngle = startAngle - (arcAngle / 2f);
        float segmentAngle = arcAngle / segments;

        Vector3 previousPoint = center + new Vector3(
            Mathf.Sin(arcStartAngle * Mathf.Deg2Rad) * radius,
            0,
            Mathf.Cos(arcStartAngle * Mathf.Deg2Rad) * radius
        );

        for (int i = 1; i <= segments; i++)
        {
            float currentAngle = arcStartAngle + (i * segmentAngle);
            float angleRadians = currentAngle * Mathf.Deg2Rad;

            Vector3 point = center + new Vector3(
                Mathf.Sin(angleRadians) * radius,
                0,
                Mathf.Cos(angleRadians) * radius
            );

            Gizmos.DrawLine(previousPoint, point);
            previousPoint = point;
        }

        // Draw lines from center to arc ends
        Gizmos.DrawLine(center, center + new Vector3(
            Mathf.Sin(arcStartAngle * Mathf.Deg2Rad) * radius,
            0,
            Mathf.Cos(arcStartAngle * Mathf.Deg2Rad) * radius
        ));

        float arcEndAngle = arcStartAngle + arcAngle;
        Gizmos.DrawLine(center, center + new Vector3(
            Mathf.Sin(arcEndAngle * Mathf.Deg2Rad) * radius,
            0,
            Mathf.Cos(arcEndAngle * Mathf.Deg2Rad) * radius
        ));
    }
}
