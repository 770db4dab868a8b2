/*
 * Enemy AI that picks a target by tag priority, steers toward it on a fixed-height XZ plane while
 * blending flocking forces from nearby colliders, and self-destructs on reaching it, dealing
 * damage chosen by the target's tag. A flocker goes from Idle to Chasing when its target comes
 * within detectionRange or when a neighbour's alert reaches it, and the first flocker to start
 * chasing on its own alerts idle flockers within alertRadius. While the TowerGameManager cloak is
 * active, every flocker switches to Dazed and wanders while spinning. When the cloak ends, it
 * restores its earlier state and picks a target again.
 */
using UnityEngine;

public class KamikazeFlocker : MonoBehaviour
{
    public enum EnemyState { Idle, Chasing, Dazed }
    [Header("State")]
    public EnemyState currentState = EnemyState.Idle;

    [Header("Movement")]
    [SerializeField] private float yAxisPosition = 0.5f;
    /// <summary>
    /// Added to the target radius so steering aims at a point this far outside the target's bounds
    /// rather than at its centre.
    /// </summary>
    [SerializeField] private float colliderBuffer = 0.5f;
    public Transform currentTarget;
    public float speed = 5f;
    public float neighborRadius = 3f;
    public LayerMask enemyLayer;

    [Header("Ranges")]
    public float detectionRange = 10f;
    public float explodeDistance = 1.5f;

    [Header("Effects")]
    public GameObject explosionEffect;

    [Header("Target Priority")]
    [SerializeField] private float targetUpdateInterval = 0.5f;

    [Header("Alert System")]
    public float alertRadius = 20f;

    [Header("Dazed Settings")]
    [SerializeField] private float dazedSpeedMultiplier = 0.25f;
    [SerializeField] private float dazedSpinSpeed = 120f;
    [SerializeField] private float dazedWanderRadius = 4f;

    /// <summary>
    /// Stored once when the cloak starts and restored when it ends.
    /// </summary>
    private EnemyState _stateBeforeDaze;
    private Vector3 _dazedWanderTarget;
    /// <summary>
    /// Seconds left before a new wander point is rolled.
    /// </summary>
    private float _dazedWanderTimer;

    private float nextTargetUpdateTime;
    /// <summary>
    /// Larger of the target collider's X and Z extents, or 1 without a collider; it is subtracted
    /// from the centre distance in the explode check.
    /// </summary>
    private float currentTargetRadius;
    /// <summary>
    /// Set after broadcasting or receiving an alert, so each flocker broadcasts at most once, even
    /// after Dazed returns it to Idle.
    /// </summary>
    public bool _hasAlerted = false;

    /// <summary>
    /// When true, Explode shows the "LogicBomb" enemy prompt through GameUISystem before the object
    /// is destroyed.
    /// </summary>
    public bool kprompter;

    void Start()
    {
        // Snaps to the fixed height and picks a target at once. Because nextTargetUpdateTime
        // starts at 0, Update also rescans on its first frame.
        Vector3 pos = transform.position;
        pos.y = yAxisPosition;
        transform.position = pos;
        UpdateTarget();
    }

    void Update()
    {
        // Check cloak via tower singleton
        if (TowerGameManager.Instance != null && TowerGameManager.Instance.IsCloakActive)
        {
            // The earlier state is saved only on the first cloaked frame, so staying Dazed over
            // many frames never overwrites it with Dazed.
            if (currentState != EnemyState.Dazed) { _stateBeforeDaze = currentState; currentState = EnemyState.Dazed; currentTarget = null; }
            DazedBehaviour();
            return;
        }
        // On the first frame after the cloak ends, the saved state comes back and the target is
        // chosen fresh. A flocker restored to Chasing with nothing in range keeps a null target,
        // so it stands still until UpdateTarget finds something.
        if (currentState == EnemyState.Dazed) { currentState = _stateBeforeDaze; currentTarget = null; UpdateTarget(); }

        // Update target periodically
        if (Time.time >= nextTargetUpdateTime)
        {
            UpdateTarget();
            nextTargetUpdateTime = Time.time + targetUpdateInterval;
        }

        // With no target the flocker stands still, whatever its state.
        if (currentTarget == null) return;

        // 所有距離計算都忽略 Y 軸
        Vector3 targetPos = new Vector3(currentTarget.position.x, yAxisPosition, currentTarget.position.z);
        // Distance is measured in the XZ plane only; for example, a target 8 units away
        // horizontally counts as 8 whatever its height.
        float distToTarget = Vector3.Distance(new Vector3(transform.position.x, yAxisPosition, transform.position.z), targetPos);

        // UpdateTarget only picks targets inside detectionRange, but the target may have moved
        // since the last rescan, so the range is checked again here.
        if (currentState == EnemyState.Idle && distToTarget <= detectionRange)
        {
            currentState = EnemyState.Chasing;
            if (!_hasAlerted)
            {
                _hasAlerted = true;
                AlertNearby(currentTarget);
            }
        }

        if (currentState == EnemyState.Chasing)
        {
            // 撞碎判斷也用 XZ 平面，並扣掉目標半徑
            if (distToTarget - currentTargetRadius <= explodeDistance)
            {
                Explode();
                return;
            }
            MoveAsSwarm();
        }
    }

    void DazedBehaviour()
    {
        currentTarget = null;
        _dazedWanderTimer -= Time.deltaTime;
        // The zero-vector test makes a wander point get rolled on the first dazed frame, because
        // the field starts at Vector3.zero.
        if (_dazedWanderTimer <= 0f || _dazedWanderTarget == Vector3.zero)
        {
            // Picks a random point up to dazedWanderRadius away in XZ and keeps it for 0.8 to 2
            // seconds.
            Vector2 rand = UnityEngine.Random.insideUnitCircle * dazedWanderRadius;
            _dazedWanderTarget = new Vector3(transform.position.x + rand.x, yAxisPosition, transform.position.z + rand.y);
            _dazedWanderTimer = UnityEngine.Random.Range(0.8f, 2f);
        }
        Vector3 dir = _dazedWanderTarget - transform.position; dir.y = 0f;
        // Turning toward the wander point at rate 2 competes with the constant world-space spin
        // below, so the heading keeps drifting instead of settling on the point.
        if (dir.magnitude > 0.1f) transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir.normalized), Time.deltaTime * 2f);
        transform.Translate(Vector3.forward * speed * dazedSpeedMultiplier * Time.deltaTime, Space.Self);
        transform.Rotate(Vector3.up, dazedSpinSpeed * Time.deltaTime, Space.World);
        Vector3 pos = transform.position; pos.y = yAxisPosition; transform.position = pos;
    }

    // 發出警報喚醒附近待機中的 Flocker
    void AlertNearby(Transform spottedTarget)
    {
        // Only idle flockers on enemyLayer are woken, and each one gets this flocker's target
        // however far from it they stand. ReceiveAlert never calls AlertNearby, so alerts do not
        // chain.
        Collider[] nearby = Physics.OverlapSphere(transform.position, alertRadius, enemyLayer);
        foreach (var col in nearby)
        {
            if (col.gameObject == gameObject) continue;
            KamikazeFlocker other = col.GetComponent<KamikazeFlocker>();
            if (other != null && other.currentState == EnemyState.Idle)
            {
                other.ReceiveAlert(spottedTarget);
            }
        }
    }

    // 被警報喚醒
    public void ReceiveAlert(Transform spottedTarget)
    {
        // The Idle guard keeps an alert from repointing a flocker that is already chasing or
        // dazed.
        if (currentState != EnemyState.Idle) return;
        currentTarget = spottedTarget;
        currentTargetRadius = GetTargetRadius(spottedTarget.gameObject);
        currentState = EnemyState.Chasing;
        _hasAlerted = true;
    }

    // 優先判定順序 Shield > Player > Tower
    void UpdateTarget()
    {
        Transform bestTarget = null;
        float bestDist = float.MaxValue;

        // 優先 1：Shield
        GameObject[] shields = GameObject.FindGameObjectsWithTag("Shield");
        foreach (GameObject shield in shields)
        {
            if (shield == null) continue;
            float dist = Vector3.Distance(transform.position, shield.transform.position);
            if (dist <= detectionRange && dist < bestDist)
            {
                bestTarget = shield.transform;
                bestDist = dist;
            }
        }

        // 優先 2：Player
        if (bestTarget == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                float dist = Vector3.Distance(transform.position, player.transform.position);
                if (dist <= detectionRange && dist < bestDist)
                {
                    bestTarget = player.transform;
                    bestDist = dist;
                }
            }

            // 優先 3：Tower
            GameObject[] towers = GameObject.FindGameObjectsWithTag("Tower");
            foreach (GameObject tower in towers)
            {
                float dist = Vector3.Distance(transform.position, tower.transform.position);
                if (dist <= detectionRange && dist < bestDist && (bestTarget == null || bestTarget.CompareTag("Tower")))
                {
                    bestTarget = tower.transform;
                    bestDist = dist;
                }
            }
        }

        // A chasing flocker with nothing in its own range keeps the target it chases, such as one
        // an alert gave it from farther away.
        if (bestTarget == null && currentState == EnemyState.Chasing) return;
        // An idle flocker with nothing in range drops to a null target here and waits.
        currentTarget = bestTarget;
        if (currentTarget != null)
            currentTargetRadius = GetTargetRadius(currentTarget.gameObject);
    }

    float GetTargetRadius(GameObject target)
    {
        // Collider bounds are a world-space axis-aligned box, so a rotated target can report
        // larger extents; for example, extents of x 1.5 and z 0.5 give a radius of 1.5.
        Collider col = target.GetComponent<Collider>();
        if (col != null)
            return Mathf.Max(col.bounds.extents.x, col.bounds.extents.z);
        return 1f;
    }

    void MoveAsSwarm()
    {
        if (currentTarget == null) return;

        // Every collider on enemyLayer counts as a neighbour, not only KamikazeFlocker objects.
        Collider[] neighbors = Physics.OverlapSphere(transform.position, neighborRadius, enemyLayer);
        Vector3 separation = Vector3.zero;
        Vector3 alignment = Vector3.zero;
        Vector3 cohesion = Vector3.zero;
        int count = 0;

        foreach (Collider col in neighbors)
        {
            if (col.gameObject == gameObject) continue;
            count++;
            alignment += col.transform.forward;
            cohesion += col.transform.position;
            float dist = Vector3.Distance(transform.position, col.transform.position);
            // Dividing the offset by its own length yields a unit vector, so each neighbour closer
            // than 1.5 pushes away with equal strength whatever its distance.
            if (dist < 1.5f)
                separation += (transform.position - col.transform.position) / dist;
        }

        // 朝向目標撞擊，但 Y 軸鎖定在 yAxisPosition
        Vector3 targetPos = new Vector3(currentTarget.position.x, yAxisPosition, currentTarget.position.z);
        Vector3 myPos = new Vector3(transform.position.x, yAxisPosition, transform.position.z);
        Vector3 dirToTarget = (targetPos - myPos).normalized;

        float collisionRadius = currentTargetRadius + colliderBuffer;
        // Aims short of the centre along the line to it; for example, radius 1 plus buffer 0.5
        // puts the aim point 1.5 units before the target's centre.
        Vector3 surfacePoint = targetPos - dirToTarget * collisionRadius;
        surfacePoint.y = yAxisPosition;
        Vector3 directDir = (surfacePoint - myPos).normalized;

        Vector3 finalDir = directDir;

        if (count > 0)
        {
            alignment = (alignment / count).normalized;
            alignment.y = 0f;
            cohesion = ((cohesion / count) - transform.position).normalized;
            cohesion.y = 0f;
            separation.y = 0f;
            // The direct, alignment and cohesion terms are each about unit length, while
            // separation is a sum of unit pushes doubled, so two very close neighbours can
            // outweigh the pull toward the target.
            finalDir = (directDir + alignment + cohesion + separation * 2f).normalized;
        }

        finalDir.y = 0f;

        // LookRotation needs a non-zero direction, so a perfectly cancelled blend leaves the
        // rotation unchanged for this frame.
        if (finalDir != Vector3.zero)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(finalDir), Time.deltaTime * 5f);

        // Movement follows the current facing, not finalDir, so the path curves as the Slerp
        // catches up.
        transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);

        Vector3 pos = transform.position;
        pos.y = yAxisPosition;
        transform.position = pos;
    }

    void Explode()
    {
        if (explosionEffect != null)
            Instantiate(explosionEffect, transform.position, Quaternion.identity);

        // Damage depends on the tag: shields take 999, the player takes 5, and any other target is
        // treated as a tower and takes 20. The object is destroyed even when no matching hit-point
        // component is found.
        if (currentTarget != null)
        {
            GameObject target = currentTarget.gameObject;
            if (target.CompareTag("Shield"))
            {
                HitPoint shield = target.GetComponent<HitPoint>();
                if (shield != null)
                    shield.ApplyDamage(999f);
            }
            else if (target.CompareTag("Player"))
            {
                PlayerHitPoint playerHP = target.GetComponent<PlayerHitPoint>();
                if (playerHP != null) playerHP.ApplyDamage(5f);
            }
            else
            {
                TowerHitPoint towerHP = target.GetComponent<TowerHitPoint>();
                if (towerHP != null)
                    towerHP.ApplyDamage(20f);
            }
        }

        if (kprompter)
            GameUISystem.ShowEnemyPrompt("LogicBomb");

        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Shield")) { /* hit shield */ }
    }

    void OnDrawGizmosSelected()
    {
        // Cyan shows the detection range, red the explode distance, white the target radius and
        // magenta the line to the target.
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, detectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explodeDistance);
        if (currentTarget != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(currentTarget.position, currentTargetRadius);
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, currentTarget.position);
        }
    }
}
