/*
 * Drives a boss that jumps between random points on an arc around a centre and, at random
 * intervals, spawns kamikaze or drone minions up to a cap on how many are alive. Each Update first
 * reads the game manager's cloak flag. While that flag is set the boss is dazed: it skips
 * teleports and spawns and instead wanders slowly and spins. Each spawned minion gets a
 * MinionDeathTracker, whose OnDestroy reports back through NotifyMinionDeath to keep the live
 * count current.
 */
using UnityEngine;

public class Trojan : MonoBehaviour
{
    [Header("Core")]
    [Tooltip("Center point it circles around. Defaults to self if left empty.")]
    public Transform circleCenter;

    [Header("Teleport")]
    public float circleRadius = 32f;
    public float minTeleportInterval = 4.5f;
    public float maxTeleportInterval = 10f;

    [Tooltip("Offset in degrees from circleCenter's forward direction (0 = straight ahead, 180 = behind)")]
    [Range(-180f, 180f)]
    public float teleportArcRotation = 0f;

    [Tooltip("Total arc width in degrees (e.g. 120 = 60° either side of arc direction)")]
    public float teleportArcAngle = 120f;

    [Header("Spawning")]
    public GameObject kamikazePrefab;
    public GameObject dronePrefab;
    public float minSpawnInterval = 6f;
    public float maxSpawnInterval = 13f;
    public int maxMinionsAlive = 14;

    [Header("Effects")]
    public GameObject teleportOutVFX;
    public GameObject teleportInVFX;

    [Header("Dazed / Cloak")]
    [SerializeField] private float dazedSpeedMultiplier = 0.25f;
    [SerializeField] private float dazedSpinSpeed       = 95f;
    [SerializeField] private float dazedWanderRadius    = 6f;

    /// <summary>
    /// These are absolute Time.time stamps that keep advancing while the boss is dazed, so an
    /// overdue teleport or spawn fires on the first frame after the cloak ends.
    /// </summary>
    private float nextTeleportTime;
    private float nextSpawnTime;
    /// <summary>
    /// Raised on each spawn and lowered by MinionDeathTracker; spawning stops while it is at
    /// maxMinionsAlive.
    /// </summary>
    private int currentMinions;

    // Dazed state
    private bool    isDazed;
    /// <summary>
    /// Vector3.zero means no target has been chosen and forces a new pick in DazedBehaviour.
    /// </summary>
    private Vector3 dazedWanderTarget;
    private float   dazedTimer;

    void Start() { }

    void OnEnable ()
    {
        // Reset on every enable, so a re-enabled boss starts undazed with a zero minion count even
        // if earlier minions are still alive.
        isDazed        = false;
        dazedTimer     = 0f;
        dazedWanderTarget = Vector3.zero;
        currentMinions = 0;

        if (circleCenter == null)
            circleCenter = transform;

        // Teleports as soon as it is enabled; the first spawn waits 2 to 6 seconds.
        TeleportToRandomPoint();
        nextTeleportTime = Time.time + Random.Range(minTeleportInterval, maxTeleportInterval);
        nextSpawnTime = Time.time + Random.Range(2f, 6f);

        GameUISystem.ShowEnemyPrompt("Trojan");
    }

    void Update()
    {
        bool cloakActive = TowerGameManager.Instance != null && TowerGameManager.Instance.IsCloakActive;

        if (cloakActive && !isDazed)
        {
            // Zeroing the timer makes the first dazed frame pick a fresh wander target.
            isDazed    = true;
            dazedTimer = 0f;
        }
        else if (!cloakActive && isDazed)
        {
            isDazed = false;
        }

        if (isDazed)
        {
            DazedBehaviour();
            return;
        }

        if (Time.time >= nextTeleportTime)
        {
            TeleportToRandomPoint();
            nextTeleportTime = Time.time + Random.Range(minTeleportInterval, maxTeleportInterval);
        }

        if (Time.time >= nextSpawnTime && currentMinions < maxMinionsAlive)
        {
            SpawnRandomMinion();
            nextSpawnTime = Time.time + Random.Range(minSpawnInterval, maxSpawnInterval);
        }
    }

    void TeleportToRandomPoint()
    {
        if (teleportOutVFX)
            Instantiate(teleportOutVFX, transform.position, Quaternion.identity);

        // Atan2(x, z) gives compass angle in degrees; add the arc offset on top of it.
        float centerAngle  = Mathf.Atan2(circleCenter.forward.x, circleCenter.forward.z) * Mathf.Rad2Deg;
        centerAngle += teleportArcRotation;
        float halfArc      = teleportArcAngle * 0.5f;
        // Example: a centre facing +z gives 0°; with no rotation and a 120° arc the angle falls
        // between -60° and 60°, and 30° gives an offset of (0.5, 0, 0.866) × 32 ≈ (16, 0, 27.7).
        float randomAngle  = Random.Range(centerAngle - halfArc, centerAngle + halfArc) * Mathf.Deg2Rad;

        Vector3 offset = new Vector3(Mathf.Sin(randomAngle), 0f, Mathf.Cos(randomAngle)) * circleRadius;
        Vector3 teleportPos = circleCenter.position + offset;

        // Keeps the boss's current height, so only its horizontal position moves onto the circle.
        teleportPos.y = transform.position.y;

        transform.position = teleportPos;
        transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

        if (teleportInVFX)
            Instantiate(teleportInVFX, teleportPos, Quaternion.identity);
    }

    void SpawnRandomMinion()
    {
        if (kamikazePrefab == null && dronePrefab == null)
            return;

        // Picks the kamikaze on roughly half the rolls when one is assigned, otherwise the drone,
        // and falls back to the kamikaze when no drone is set.
        GameObject prefabToSpawn = (Random.value > 0.5f && kamikazePrefab != null)
            ? kamikazePrefab
            : (dronePrefab ?? kamikazePrefab);

        Vector3 spawnPos = transform.position + Random.insideUnitSphere * 3f;
        // The height is flattened to the boss's own, so minions appear within 3 units
        // horizontally.
        spawnPos.y = transform.position.y;

        GameObject spawned = Instantiate(prefabToSpawn, spawnPos, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        // Added at runtime, so destroying the minion for any reason calls NotifyMinionDeath on
        // this boss.
        MinionDeathTracker tracker = spawned.AddComponent<MinionDeathTracker>();
        tracker.spawner = this;

        currentMinions++;
    }

    void DazedBehaviour()
    {
        dazedTimer -= Time.deltaTime;

        // A new target within dazedWanderRadius is chosen every 1.2 to 3 seconds, or at once when
        // none is set.
        if (dazedTimer <= 0f || dazedWanderTarget == Vector3.zero)
        {
            Vector2 offset = Random.insideUnitCircle * dazedWanderRadius;
            dazedWanderTarget = transform.position + new Vector3(offset.x, 0f, offset.y);
            dazedTimer = Random.Range(1.2f, 3f);
        }

        Vector3 wanderDir = (dazedWanderTarget - transform.position).normalized;
        wanderDir.y = 0;
        // The normalized vector has length 1 unless the boss sits on its target, where it is zero
        // and gives LookRotation no direction.
        if (wanderDir.magnitude > 0.1f)
        {
            // slow rotation toward the wander point
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                Quaternion.LookRotation(wanderDir),
                Time.deltaTime * 3f);
            
            // Moves along its own facing at dazedSpeedMultiplier units per second, so the spin
            // below keeps bending the path.
            transform.Translate(Vector3.forward * dazedSpeedMultiplier * Time.deltaTime, Space.Self);
        }

        // slow constant spin on top
        transform.Rotate(Vector3.up, dazedSpinSpeed * Time.deltaTime, Space.World);
    }

    public void NotifyMinionDeath()
    {
        // Clamped at 0 because minions spawned before a re-enable can still report deaths after
        // the count was reset.
        currentMinions = Mathf.Max(0, currentMinions - 1);
    }

    /// <summary>
    /// In the editor this draws nothing until circleCenter is assigned, since OnEnable only
    /// defaults it at runtime.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (circleCenter == null) return;

        float centerAngle = Mathf.Atan2(circleCenter.forward.x, circleCenter.forward.z) * Mathf.Rad2Deg
                          + teleportArcRotation;
        float halfArc     = teleportArcAngle * 0.5f;
        float startAngle  = centerAngle - halfArc;
        int   segments    = 32;

        Gizmos.color = new Color(1f, 0.3f, 0.9f, 0.8f);
        Vector3 prev = circleCenter.position
            + new Vector3(Mathf.Sin(startAngle * Mathf.Deg2Rad), 0f, Mathf.Cos(startAngle * Mathf.Deg2Rad)) * circleRadius;

        for (int i = 1; i <= segments; i++)
        {
            // Each of the 32 segments spans teleportArcAngle/32 degrees, which is 3.75° for a 120°
            // arc.
            float angle   = (startAngle + (teleportArcAngle / segments) * i) * Mathf.Deg2Rad;
            Vector3 point = circleCenter.position + new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * circleRadius;
            Gizmos.DrawLine(prev, point);
            prev = point;
        }

        float startRad = startAngle * Mathf.Deg2Rad;
        float endRad   = (startAngle + teleportArcAngle) * Mathf.Deg2Rad;
        Gizmos.DrawLine(circleCenter.position,
            circleCenter.position + new Vector3(Mathf.Sin(startRad), 0f, Mathf.Cos(startRad)) * circleRadius);
        Gizmos.DrawLine(circleCenter.position,
            circleCenter.position + new Vector3(Mathf.Sin(endRad), 0f, Mathf.Cos(endRad)) * circleRadius);

        Gizmos.color = new Color(1f, 0.3f, 0.9f, 0.1f);
        Gizmos.DrawSphere(circleCenter.position, circleRadius * 0.92f);
    }
}

/// <summary>
/// Attached by Trojan to each spawned minion; on destruction it lowers the spawner's live count,
/// and the null check skips the call when the spawner is already gone.
/// </summary>
public class MinionDeathTracker : MonoBehaviour
{
    [HideInInspector]
    public Trojan spawner;

    private void OnDestroy()
    {
        if (spawner != null)
        {
            spawner.NotifyMinionDeath();
        }
    }
}
