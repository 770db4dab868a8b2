using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the arrow indicator that points to the target:
/// - Points to crate when scanning for assets
/// - Points to tower (AssetPosition) after finding an asset
/// </summary>
public class AssetNavigationSystem : MonoBehaviour
{
    [Header("References")]
    [Tooltip("The arrow UI image that will rotate to point at the target")]
    public Image arrowImage;
    [Tooltip("Reference to the player transform")]
    public Transform player;
    [Tooltip("The crate opener object")]
    public CrateOpener crateOpener;
    [Tooltip("The tower position where assets are used")]
    public Transform towerPosition;
    [Tooltip("Optional: Text component to show distance")]
    public Text distanceText;

    [Header("Settings")]
    [Tooltip("Rotation smoothing speed")]
    public float rotationSpeed = 5f;
    [Tooltip("Show distance text")]
    public bool showDistance = true;

    private bool pointingToCrate = true; // true = pointing to crate, false = pointing to tower
    public Transform currentTarget;
    private float targetAngle;
    private float currentAngle;

    private void Start()
    {
        if (arrowImage == null)
        {
            Debug.LogError("AssetNavigationSystem: Arrow Image is not assigned!");
            enabled = false;
            return;
        }

        if (player == null)
        {
            // Falls back to the main camera, so the arrow is relative to the camera's facing.
            player = Camera.main.transform;
            Debug.LogWarning("AssetNavigationSystem: Player not assigned, using main camera");
        }

        if (crateOpener == null)
        {
            Debug.LogError("AssetNavigationSystem: CrateOpener is not assigned!");
            enabled = false;
            return;
        }

        if (towerPosition == null)
        {
            Debug.LogError("AssetNavigationSystem: Tower Position is not assigned!");
            enabled = false;
            return;
        }

        // Initially hide the arrow
        arrowImage.gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateArrowDirection();
        SmoothRotateArrow();
    }

    /// <summary>
    /// Updates which direction the arrow should point
    /// </summary>
    private void UpdateArrowDirection()
    {
        // With no target, the distance text is hidden and showDistance is reset, but the arrow's
        // active state is left alone.
        if (currentTarget == null)
        {
            showDistance = false;
            if (distanceText != null)
                distanceText.enabled = false;
            return;
        }

        // Calculate direction to current target
        Vector3 directionToTarget = currentTarget.position - player.position;
        float distanceToTarget = directionToTarget.magnitude;
        // The arrow is shown on the first frame a target exists.
        arrowImage.gameObject.SetActive(true);
        // Convert to 2D for rotation (ignore Y/height difference)
        directionToTarget.y = 0;

        // Get player's forward direction (where they're facing)
        Vector3 playerForward = player.forward;
        playerForward.y = 0;

        // Calculate angle between player's facing direction and target
        targetAngle = Vector3.SignedAngle(playerForward, directionToTarget, Vector3.up);

        // Update distance text
        if (showDistance && distanceText != null)
        {
            distanceText.enabled = true;
            distanceText.text = $"{distanceToTarget:F1}m";
        }
        else if (distanceText != null)
        {
            distanceText.enabled = false;
        }
    }

    /// <summary>
    /// Smoothly rotates the arrow towards target angle
    /// </summary>
    private void SmoothRotateArrow()
    {
        if (!arrowImage.gameObject.activeSelf) return;

        // Smooth rotation
        currentAngle = Mathf.LerpAngle(currentAngle, targetAngle, Time.deltaTime * rotationSpeed);

        // Apply rotation to arrow (rotate counterclockwise to point in correct direction)
        arrowImage.rectTransform.localEulerAngles = new Vector3(0, 0, -currentAngle);
    }

    /// <summary>
    /// Call this when player picks up an asset (switches to pointing at tower)
    /// </summary>
    public void OnAssetPickedUp()
    {
        PointToTower();
    }

    /// <summary>
    /// Call this when asset is placed at tower (hides the distance text)
    /// </summary>
    public void OnAssetUsedAtTower()
    {
        showDistance = false;
    }

    /// <summary>
    /// Call this when player scans (points arrow at crate)
    /// </summary>
    public void OnAssetScan()
    {
        showDistance = true;
        PointToCrate();
    }

    /// <summary>
    /// Points the arrow at the crate opener
    /// </summary>
    private void PointToCrate()
    {
        currentTarget = crateOpener.transform;
        pointingToCrate = true;
        Debug.Log("Arrow now pointing to Crate");
    }

    /// <summary>
    /// Points the arrow at the tower position
    /// </summary>
    private void PointToTower()
    {
        currentTarget = towerPosition;
        pointingToCrate = false;
        Debug.Log("Arrow now pointing to Tower");
    }

    private void OnDrawGizmos()
    {
        if (currentTarget == null || player == null) return;

        // Draw line to target in scene view
        Gizmos.color = pointingToCrate ? Color.yellow : Color.green;
        Gizmos.DrawLine(player.position, currentTarget.position);
        Gizmos.DrawWireSphere(currentTarget.position, 1f);
    }
}
