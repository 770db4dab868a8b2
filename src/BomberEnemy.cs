/*
 * Flies an enemy between usage points taken from the asset controller. It stays flightHeight above
 * each point and bombs a point that holds a placed asset once it passes close enough. Update
 * drives patrol movement and projects the reticle onto the ground each frame, while a polling
 * coroutine started by ActivateBomber looks for targets and launches BombingSequence. The
 * isBombing flag is the state they share: it stops patrol and suppresses new scans until a
 * sequence ends. A sequence blinks the reticle, then either spawns the bomb prefab or, if there is
 * none, runs an area check that logs hits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy bomber that patrols around AssetUsagePoint targets and drops bombs
/// on usage points that hold an asset after a reticle warning.
/// </summary>
public class BomberEnemy : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float moveSpeed = 5f;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the Slerp fraction per frame, so higher values turn
    /// faster; at 3 and 60 fps each frame closes about 5% of the remaining yaw.
    /// </summary>
    [SerializeField] private float rotationSpeed = 3f;
    /// <summary>
    /// Compared against the 3D distance to the raised target point; at speed 5 and 60 fps a step is
    /// about 0.08 units, well inside this 2-unit sphere, so arrival is not skipped.
    /// </summary>
    [SerializeField] private float targetReachedDistance = 2f;
    [SerializeField] private float flightHeight = 15f;

    /// <summary>
    /// Only sizes the downward reticle raycast (twice this value) and the fallback reticle depth;
    /// patrol altitude comes from flightHeight instead.
    /// </summary>
    [SerializeField] private float bombingHeight = 10f;
    /// <summary>
    /// Seconds the polling coroutine sleeps between target scans.
    /// </summary>
    [SerializeField] private float bombCheckInterval = 0.5f;
    /// <summary>
    /// Measured in the XZ plane only, so the bomber's altitude does not count against it.
    /// </summary>
    [SerializeField] private float detectionRadius = 3f;
    [Header("Bombing")]
    [SerializeField] private GameObject bombPrefab;
    /// <summary>
    /// Optional; when unset, bombs spawn at the bomber's own position.
    /// </summary>
    [SerializeField] private Transform bombDropPoint;
    [SerializeField] private float bombDamage = 50f;
    [SerializeField] private float explosionRadius = 5f;

    [Header("Reticle")]
    [SerializeField] private ParticleSystem reticleParticleSystem;
    [SerializeField] private float reticleBlinkDuration = 2f;
    [SerializeField] private float blinkSpeed = 0.2f;

    [Header("References")]
    [SerializeField] private AssetController assetController;

    /// <summary>
    /// Index into patrolTargets of the current destination; ActivateBomber also uses it to choose
    /// the spawn point.
    /// </summary>
    private int currentTargetIndex = 0;
    /// <summary>
    /// True from the start of a bombing sequence until one second after the drop; it freezes patrol
    /// and makes scans skip.
    /// </summary>
    private bool isBombing = false;
    private bool isActive = false;
    /// <summary>
    /// Cached only when a reticle particle system is assigned; while null, reticle tracking is
    /// skipped.
    /// </summary>
    private Transform reticleTransform;
    private List<AssetUsagePoint> patrolTargets = new List<AssetUsagePoint>();

    private void Start()
    {
        if (reticleParticleSystem != null)
        {
            reticleTransform = reticleParticleSystem.transform;
            reticleParticleSystem.Stop();
        }

        // Hide at start
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Activates the bomber above a random AssetUsagePoint.
    /// </summary>
    public void ActivateBomber()
    {
        if (assetController == null)
        {
            Debug.LogError("AssetController not assigned to BomberEnemy!");
            return;
        }

        // Uses the controller's list as returned, with no local copy made here; the count check
        // below runs on it.
        patrolTargets = assetController.AssetUsagePoints;

        // With fewer than three points the method returns early, so the bomber stays hidden and
        // isActive stays false.
        if (patrolTargets.Count < 3)
        {
            Debug.LogError("BomberEnemy needs at least 3 AssetUsagePoints!");
            return;
        }

        // Select random starting point
        currentTargetIndex = Random.Range(0, patrolTargets.Count);
        Vector3 startPos = patrolTargets[currentTargetIndex].transform.position;
        // Example: a point at y = 0 with flightHeight 15 places the bomber at y = 15.
        startPos.y += flightHeight;
        transform.position = startPos;

        gameObject.SetActive(true);
        // isActive gates both Update and the polling loop below.
        isActive = true;

        // Start bomb check coroutine
        StartCoroutine(CheckForVulnerableTargets());
        
        Debug.Log($"BomberEnemy activated at height: {flightHeight}");
    }

    private void Update()
    {
        if (!isActive) return;

        // While a sequence runs the bomber stops moving and hovers where the scan found the
        // target.
        if (!isBombing)
        {
            Patrol();
        }

        UpdateReticlePosition();
    }

    private void Patrol()
    {
        if (patrolTargets.Count == 0) return;

        // Read every frame, so a usage point that moves is still followed.
        Vector3 targetPos = patrolTargets[currentTargetIndex].transform.position;
        targetPos.y += flightHeight;

        // Movement
        Vector3 direction = (targetPos - transform.position).normalized;
        // Example: speed 5 with deltaTime 0.02 moves 0.1 units along the normalized direction.
        transform.position += direction * moveSpeed * Time.deltaTime;

        // Smooth rotation to face movement direction
        if (direction != Vector3.zero)
        {
            Vector3 lookDir = direction;
            // Dropping the vertical part keeps rotation to yaw only; a purely vertical direction
            // leaves a zero vector, and the turn is skipped.
            lookDir.y = 0;
            if (lookDir != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(lookDir);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, rotationSpeed * Time.deltaTime);
            }
        }

        // Check if reached current target
        if (Vector3.Distance(transform.position, targetPos) < targetReachedDistance)
        {
            // The new destination is chosen only after arrival, so the bomber travels in straight
            // legs between random points.
            SelectRandomTarget();
        }
    }

    private void SelectRandomTarget()
    {
        // The do-while redraws until the index differs from this one; with a single point the
        // Count > 1 test ends it after one draw.
        int previousIndex = currentTargetIndex;
        do
        {
            currentTargetIndex = Random.Range(0, patrolTargets.Count);
        }
        while (currentTargetIndex == previousIndex && patrolTargets.Count > 1);
    }

    private void UpdateReticlePosition()
    {
        if (reticleTransform == null) return;

        // Raycast from bomber down to ground
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, bombingHeight * 2f))
        {
            // Lifts the reticle 0.1 units above the hit surface.
            reticleTransform.position = hit.point + Vector3.up * 0.1f;
        }
        else
        {
            // If no ground hit, project directly below bomber
            reticleTransform.position = transform.position - Vector3.up * bombingHeight;
        }
    }

    private IEnumerator CheckForVulnerableTargets()
    {
        // The loop sleeps first, so the first scan happens bombCheckInterval after activation.
        while (isActive)
        {
            yield return new WaitForSeconds(bombCheckInterval);

            if (isBombing) continue;

            foreach (var target in patrolTargets)
            {
                if (target.PlacedAssetObject != null)
                {
                    // Both points are flattened to y = 0, so a bomber flying 15 units above a
                    // point still counts as over it.
                    float distance = Vector3.Distance(
                        new Vector3(transform.position.x, 0, transform.position.z),
                        new Vector3(target.transform.position.x, 0, target.transform.position.z)
                    );

                    if (distance <= detectionRadius)
                    {
                        // BombingSequence sets isBombing before its first yield, so the next scan
                        // already skips.
                        StartCoroutine(BombingSequence(target.transform.position));
                        // At most one target is chosen per scan: the first match in list order.
                        break;
                    }
                }
            }
        }
    }

    private IEnumerator BombingSequence(Vector3 targetPosition)
    {
        isBombing = true;

        // Position reticle on target
        if (reticleTransform != null)
        {
            reticleTransform.position = targetPosition + Vector3.up * 0.1f;
        }

        // Start blinking reticle
        if (reticleParticleSystem != null)
        {
            reticleParticleSystem.Play();
            // BlinkReticle runs alongside this sequence, while this coroutine waits the same
            // reticleBlinkDuration.
            StartCoroutine(BlinkReticle());
        }

        // Wait for reticle blink duration
        yield return new WaitForSeconds(reticleBlinkDuration);

        // Drop bomb
        DropBomb(targetPosition);

        // Stop reticle
        if (reticleParticleSystem != null)
        {
            reticleParticleSystem.Stop();
            // Cancels any pending scale tweens so that one still running cannot overwrite the
            // scale reset on the next line.
            LeanTween.cancel(reticleParticleSystem.gameObject);
            reticleParticleSystem.transform.localScale = Vector3.one;
        }

        // Small delay before resuming patrol
        yield return new WaitForSeconds(1f);
        // Patrol resumes about reticleBlinkDuration + 1 seconds after the sequence began, 3
        // seconds with the defaults.
        isBombing = false;
    }

    private IEnumerator BlinkReticle()
    {
        if (reticleParticleSystem == null) yield break;

        float elapsed = 0f;

        // elapsed adds up the nominal wait times; with the defaults, 2 / (0.2 × 2) gives 5
        // grow-shrink cycles between 1.3 and 0.7 scale.
        while (elapsed < reticleBlinkDuration)
        {
            // Scale up using LeanTween
            LeanTween.scale(reticleParticleSystem.gameObject, Vector3.one * 1.3f, blinkSpeed)
                .setEase(LeanTweenType.easeInOutSine);

            yield return new WaitForSeconds(blinkSpeed);

            // Scale down
            LeanTween.scale(reticleParticleSystem.gameObject, Vector3.one * 0.7f, blinkSpeed)
                .setEase(LeanTweenType.easeInOutSine);

            yield return new WaitForSeconds(blinkSpeed);

            elapsed += blinkSpeed * 2f;
        }
    }

    private void DropBomb(Vector3 targetPosition)
    {
        // Drop point falls back to the bomber's transform when no drop point is assigned.
        Vector3 dropPos = bombDropPoint != null ? bombDropPoint.position : transform.position;

        if (bombPrefab != null)
        {
            // With a prefab, this method calls no damage code; whatever the spawned object does is
            // left to it.
            Instantiate(bombPrefab, dropPos, Quaternion.identity);
        }
        else
        {
            // No prefab, just deal damage directly
            DealExplosionDamage(targetPosition);
        }

        Debug.Log($"Bomb dropped at: {targetPosition}");
    }

    /// <summary>
    /// Only logs each point that holds an asset within explosionRadius; unlike the scan, it uses
    /// full 3D distance.
    /// </summary>
    private void DealExplosionDamage(Vector3 explosionCenter)
    {
        // Find all targets within explosion radius
        foreach (var target in patrolTargets)
        {
            float distance = Vector3.Distance(explosionCenter, target.transform.position);
            
            if (distance <= explosionRadius && target.PlacedAssetObject != null)
            {
                Debug.Log($"Damaged asset at {target.name} with {bombDamage} damage");
            }
        }
    }

    // Debug visualization
    private void OnDrawGizmosSelected()
    {
        // Draw detection radius
        Gizmos.color = Color.red;
        // Red sphere shows detectionRadius centered on the bomber; the scan measures it in XZ
        // only.
        Gizmos.DrawWireSphere(transform.position, detectionRadius);

        // Draw reticle position
        if (reticleTransform != null)
        {
            Gizmos.color = Color.yellow;
            // Yellow sphere at the reticle shows explosionRadius.
            Gizmos.DrawWireSphere(reticleTransform.position, explosionRadius);
        }
        
        // Draw patrol paths
        if (patrolTargets != null && patrolTargets.Count > 0)
        {
            Gizmos.color = Color.cyan;
            foreach (var target in patrolTargets)
            {
                if (target != null)
                {
                    // Each patrol point is drawn at flight height, with a sphere of
                    // targetReachedDistance and lines to the bomber and down to the ground.
                    Vector3 targetPos = target.transform.position + Vector3.up * flightHeight;
                    Gizmos.DrawLine(transform.position, targetPos);
                    Gizmos.DrawWireSphere(targetPos, targetReachedDistance);
                    
                    // Draw line to ground
                    Gizmos.color = Color.gray;
                    Gizmos.DrawLine(target.transform.position, targetPos);
                }
            }
        }
    }
}
