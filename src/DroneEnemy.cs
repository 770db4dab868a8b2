using System.Linq;
using NaughtyAttributes;
using UnityEngine;    

/// <summary>
/// Hovering enemy locked to a fixed height. It orbits the nearest tower or player inside
/// detectionRange and fires at a fixed rate. While the cloak is active it drops its target and
/// drifts aimlessly.
/// </summary>
public class DroneEnemy : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField] private float moveSpeed = 3f;
    [SerializeField] private float minFollowDistance = 5f;  // Minimum distance from target
    [SerializeField] private float maxFollowDistance = 8f;  // Maximum distance from target
    [SerializeField] private float hoverRadius = 2f;        // Radius for circular hover pattern
    [SerializeField] private float hoverSpeed = 2f;         // Speed of circular hover motion
    [SerializeField] private float colliderBuffer = 1f;     // Extra buffer beyond collider radius (minimum offset distance from collider edge to minFollowDistance)
    [SerializeField] private float yAxisPosition = 1f;
    
    [Header("Combat Settings")]
    [SerializeField] private float fireRate = 1f;           // Shots per second
    [SerializeField] private float projectileSpeed = 10f;   // Speed of projectiles
    [SerializeField] private float detectionRange = 15f;    // Max range to detect targets
    
    [Header("Target Priority")]
    [SerializeField] private float targetUpdateInterval = 0.5f;  // How often to check for new targets
    [Header("References")]
    [SerializeField] private Transform currentTarget;

    [Header("Dazed Settings")]
    [Tooltip("Speed multiplier applied while dazed (0–1). Lower = more sluggish.")]
    [SerializeField] private float dazedSpeedMultiplier = 0.3f;
    [Tooltip("How fast the drone spins aimlessly while dazed (degrees per second)")]
    [SerializeField] private float dazedSpinSpeed = 90f;
    [Tooltip("How far the drone wanders randomly while dazed")]
    [SerializeField] private float dazedWanderRadius = 3f;

    // Dazed internals
    private bool _wasDazed = false;
    private Vector3 _dazedWanderTarget;
    private float _dazedWanderTimer = 0f;
    
    [SerializeField] private Transform firePoint;
    
    private float followDistance; // Actual follow distance (random between min and max)
    private Vector3 targetPosition;
    private float hoverOffset;
    private float hoverTime;
    private float nextFireTime;
    private float nextTargetUpdateTime;
    private float currentTargetRadius; // Cached radius value
    private Vector3 _previousPosition;  // For velocity calculation
    public float _currentTilt = 0f;     // Current banking angle
    public int bullet;
    public EpicToonFX.ETFXFireProjectile fireScript;
    public Damage droneDamage;
    public bool prompter = false;
    private bool _wasPaused = false;

    private void Start()
    {
        // Throws if no object tagged "ETFX" exists, or if that object lacks the projectile
        // component.
        fireScript  = GameObject.FindGameObjectWithTag("ETFX").GetComponent<EpicToonFX.ETFXFireProjectile>(); 
        
        // Set fixed Y position
        Vector3 pos = transform.position;
        pos.y = yAxisPosition;
        transform.position = pos;
        
        // Each drone gets its own follow distance and hover phase, so several drones chasing one
        // target spread out instead of stacking on the same spot.
        followDistance = Random.Range(minFollowDistance, maxFollowDistance);
        hoverOffset = Random.Range(-hoverRadius, hoverRadius);
        hoverTime = Random.Range(0f, 100f);
        
        // Create fire point if not assigned
        if (firePoint == null)
        {
            GameObject fp = new GameObject("FirePoint");
            fp.transform.SetParent(transform);
            fp.transform.localPosition = Vector3.zero;
            firePoint = fp.transform;
        }
        
        // Initialize previous position for velocity calculation
        _previousPosition = transform.position;
        
        UpdateTarget();
    }
    
    private void Update()
    {
        // Full pause freeze — don't touch timers or state so they resume cleanly
        if (Time.timeScale == 0f)
        {
            _wasPaused = true;
            return;
        }

        // Coming out of resume pause — reset all timers to now so nothing
        // accumulated during the pause fires at once, and prevents spawn panic.
        if (_wasPaused)
        {
            _wasPaused = false;
            _previousPosition   = transform.position;
            // After a pause the first shot waits a full interval, for example 1 s when fireRate is
            // 1, so the drone does not fire the instant play resumes. The resume frame does
            // nothing else.
            nextFireTime        = Time.time + 1f / fireRate;
            nextTargetUpdateTime = Time.time + targetUpdateInterval;
            // A timer of zero makes the next dazed frame choose a fresh wander point.
            _dazedWanderTimer   = 0f;
            return;
        }

        // Dazed state: clear target and wander randomly
        if (TowerGameManager.Instance != null && TowerGameManager.Instance.IsCloakActive)
        {
            DazedBehaviour();
            return;
        }

        // Just recovered from dazed — reset to a clean state
        if (_wasDazed)
        {
            _wasDazed = false;
            // The cleared target is picked up again at the next scheduled UpdateTarget, which can
            // be up to targetUpdateInterval later.
            currentTarget = null;
        }

        // Periodically update target based on priority
        if (Time.time >= nextTargetUpdateTime)
        {
            UpdateTarget();
            nextTargetUpdateTime = Time.time + targetUpdateInterval;
        }
        
        if (currentTarget == null)
            return;
        
        float distance = Vector3.Distance(transform.position, currentTarget.position);
        
        // A target can drift out of range between retargets; the drone then freezes in place
        // rather than chasing.
        if (distance <= detectionRange)
        {
            MoveDrone();
            TryShoot();
            if (prompter == true)
            {
                prompter = false;
                GameUISystem.ShowEnemyPrompt("Drone");
            }
        }
    }

    /// <summary>
    /// Dazed behaviour: drifts in a random erratic direction, spins in place,
    /// and releases target lock so the drone doesn't chase or shoot.
    /// </summary>
    private void DazedBehaviour()
    {
        _wasDazed = true;
        currentTarget = null;

        // Pick a new random wander target periodically
        _dazedWanderTimer -= Time.deltaTime;
        // A zero wander point is treated as unset, which covers the first dazed frame.
        if (_dazedWanderTimer <= 0f || _dazedWanderTarget == Vector3.zero)
        {
            Vector2 randomCircle = Random.insideUnitCircle * dazedWanderRadius;
            _dazedWanderTarget = new Vector3(
                transform.position.x + randomCircle.x,
                yAxisPosition,
                transform.position.z + randomCircle.y
            );
            _dazedWanderTimer = Random.Range(1f, 2.5f);
        }

        // Drift toward the random wander point at reduced speed
        Vector3 newPos = Vector3.MoveTowards(
            transform.position,
            _dazedWanderTarget,
            moveSpeed * dazedSpeedMultiplier * Time.deltaTime
        );
        newPos.y = yAxisPosition;
        transform.position = newPos;

        // Spin in place to show the dazed state
        float spin = Mathf.Sin(Time.time * dazedSpinSpeed * Mathf.Deg2Rad) * 15f; // gentle roll
        transform.localRotation = Quaternion.Euler(
            0f,
            transform.localEulerAngles.y,
            spin
        );
    }

    private void UpdateTarget()
    {
        // Find all potential targets
        Transform bestTarget = null;
        // Towers and the player are compared on plain distance, so the nearest one in range wins.
        // On an exact tie a tower already chosen is kept, because the player check uses a strict
        // less-than.
        float bestDistance = float.MaxValue;
        
        // Check all towers
        GameObject[] towers = GameObject.FindGameObjectsWithTag("Tower");
        foreach (GameObject tower in towers)
        {
            float dist = Vector3.Distance(transform.position, tower.transform.position);
            if (dist <= detectionRange && dist < bestDistance)
            {
                bestTarget = tower.transform;
                bestDistance = dist;
            }
        }
        
        // Check player (only if no towers are in range or player is closer)
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            float playerDist = Vector3.Distance(transform.position, player.transform.position);
            if (playerDist <= detectionRange && playerDist < bestDistance)
            {
                bestTarget = player.transform;
                bestDistance = playerDist;
            }
        }
        
        currentTarget = bestTarget;
        
        // Cache the target radius when we acquire a new target
        if (currentTarget != null)
        {
            // The radius is cached so MoveDrone does not look up the collider every frame; it is
            // refreshed each retarget.
            currentTargetRadius = GetTargetRadius(currentTarget.gameObject);
        }
    }
    
    private float GetTargetRadius(GameObject target)
    {
        Collider collider = target.GetComponent<Collider>();
        if (collider != null)
        {
            Bounds bounds = collider.bounds;
            // Use horizontal extent (X and Z) for circular motion, not vertical (Y)
            return Mathf.Max(bounds.extents.x, bounds.extents.z);
        }
        return 1f; // Default radius if no collider
    }
    
    private void MoveDrone()
    {
        // Always use fixed Y position (not target's Y)
        Vector3 targetFlatPos = new Vector3(currentTarget.position.x, yAxisPosition, currentTarget.position.z);
        Vector3 dronePlanarPos = new Vector3(transform.position.x, yAxisPosition, transform.position.z);
        Vector3 directionToTarget = (targetFlatPos - dronePlanarPos).normalized;
        
        // Calculate orbit radius: collider radius + buffer + follow distance
        // This ensures the drone is ALWAYS outside the collider
        float orbitRadius = currentTargetRadius + colliderBuffer + followDistance;
        
        // Calculate base position at orbit distance from target
        Vector3 basePosition = targetFlatPos - (directionToTarget * orbitRadius);
        
        // Add circular hover motion around the orbit point (but keep it outside the collider)
        hoverTime += Time.deltaTime * hoverSpeed;
        // The hover is a side-to-side sway of plus or minus hoverRadius along the perpendicular,
        // not a full circle.
        float hoverX = Mathf.Sin(hoverTime) * hoverRadius;
        
        // Create perpendicular vector for circular motion around the orbit point
        Vector3 perpendicular = new Vector3(-directionToTarget.z, 0f, directionToTarget.x);
        targetPosition = basePosition + (perpendicular * hoverX);
        targetPosition.y = yAxisPosition;
        
        // Move drone on XZ plane only
        Vector3 newPosition = Vector3.MoveTowards(
            transform.position, 
            targetPosition, 
            moveSpeed * Time.deltaTime
        );
        newPosition.y = yAxisPosition;
        transform.position = newPosition;
        
        // Calculate velocity
        Vector3 velocity = (transform.position - _previousPosition) / Time.deltaTime;
        _previousPosition = transform.position;
        
        // Always face the target on XZ plane
        Vector3 lookDirection = targetFlatPos - dronePlanarPos;
        if (lookDirection != Vector3.zero)
        {
            lookDirection.y = 0f; // Keep rotation flat
            Quaternion targetRotation = Quaternion.LookRotation(lookDirection);
            
            // Calculate banking tilt (but don't apply it yet)
            float lateralSpeed = -Vector3.Dot(velocity, transform.right);
            // Sideways speed is scaled by 4 and then clamped to 65 degrees, so 5 units per second
            // of lateral motion gives a 20 degree bank.
            float targetTilt = Mathf.Clamp(lateralSpeed * 4f, -65f, 65f);
            
            // Smoothly interpolate the tilt
            _currentTilt = Mathf.Lerp(_currentTilt, targetTilt, Time.deltaTime * 8f);
            
            // Apply rotation and tilt together in one go
            transform.rotation = targetRotation * Quaternion.Euler(0f, 0f, _currentTilt);
        }
    }
    
    private void TryShoot()
    {
        if (Time.time >= nextFireTime)
        {
            Shoot();
            // At a fireRate of 2 the shots are spaced 0.5 s apart; a fireRate of zero would push
            // the next shot to infinity.
            nextFireTime = Time.time + 1f / fireRate;
        }
    }
    
    private void Shoot()
    {
        if (currentTarget == null)
            return;
        
        // Calculate direction to target
        Vector3 direction = (currentTarget.position - firePoint.position).normalized;
        // Flattening the direction after normalizing leaves it shorter than unit length. It is not
        // used by the fire call below, which takes firePoint.rotation.
        direction.y = 0; // Keep projectile planar
        
        // Overwrites the shared damage value on every shot.
        droneDamage.DamagePower = 10;
        // Spawn and configure projectile
        fireScript.FireProjectile(bullet, firePoint.position, firePoint.rotation, projectileSpeed, droneDamage);
    }
    
    // Visualize the drone's ranges in editor
    private void OnDrawGizmosSelected()
    {
        // Detection range
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, detectionRange);
        
        if (currentTarget != null)
        {
            float radius = currentTargetRadius;
            float buffer = colliderBuffer;
            float currentFollowDist = followDistance;
            
            // Draw minimum orbit distance
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(currentTarget.position, radius + buffer + minFollowDistance);
            
            // Draw maximum orbit distance
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(currentTarget.position, radius + buffer + maxFollowDistance);
            
            // Draw target's collider radius
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(currentTarget.position, radius);
            
            // Line to target
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, currentTarget.position);
        }
        
        // Hover radius
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, hoverRadius);
    }
}
