/*
 * A world pickup that, while a Player-tagged collider carrying an AssetController is inside its
 * trigger, shows a highlight and prompt and can be collected with the K key or, when a mobile
 * interaction button exists, through that button. Collection hands this object's index and
 * durability to AssetController.AddAssetWithDurability. Only if that succeeds does it notify the
 * controller's crate holder, show the intel modal under the database item name, and destroy
 * itself. The trigger callbacks set and clear the cached controller that Update and TryPickup both
 * depend on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines a pickable world asset: index in the ItemDatabase, durability,
/// pickup prompt, and proximity highlight.
/// </summary>
public class Assets : MonoBehaviour
{
    [Header("Asset Settings")]
    [Tooltip("Index of this asset in the ItemDatabase")] 
    public int AssetIndex ;

    /// <summary>
    /// This value is passed to the controller on pickup, where it is clamped between 0 and the
    /// database MaxDurability. AssetController.DropAsset writes the carried durability back into
    /// this field on each newly dropped instance.
    /// </summary>
    [Tooltip("Current durability of this asset when picked up")] 
    public float AssetDurability = 100f;
    
    [Header("Pickup Settings")]
    [Tooltip("Interaction prompt shown to player")]
    public string PickupPrompt = "";
    
    [Tooltip("Pickup radius")]
    public float PickupRadius = 2f;

    [Header("Visual Feedback")]
    public GameObject HighlightEffect;
    public Text text;

    [Header("Database Reference")]
    [Tooltip("Assign the scene's ItemDatabase so the asset name can be looked up for the intel modal.")]
    public ItemDatabase Database;

    /// <summary>
    /// Forwarded as the show flag, which only matters when the player has nothing equipped, because
    /// only then does the controller call ChangeAsset with it.
    /// </summary>
    public bool showAssetOnPlayer = false;
    
    private bool _playerInRange = false;
    private AssetController _playerAssetController;

    private void Start()
    {
        if (HighlightEffect != null)
        {
            HighlightEffect.SetActive(false);
        }
    }

    private void Update()
    {
        if (_playerInRange && _playerAssetController != null)
        {
            // Skip keyboard pickup while the mobile button is active; the button drives it.
            if (MobileInteractionButton.Instance == null && Input.GetKeyDown(KeyCode.K))
            {
                TryPickup();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        // Caching the controller here is what enables pickup; a Player-tagged collider without an
        // AssetController leaves the asset inactive.
        _playerAssetController = other.GetComponent<AssetController>();
        if (_playerAssetController == null)
            return;

        _playerInRange = true;

        if (HighlightEffect != null)
        {
            HighlightEffect.SetActive(true);
        }
        ShowPickupUI(true);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        _playerInRange = false;
        // Clearing the reference stops both the K key and a late mobile button callback from
        // picking up once the player has left.
        _playerAssetController = null;

        if (HighlightEffect != null)
        {
            HighlightEffect.SetActive(false);
        }

        ShowPickupUI(false);
    }

    private void TryPickup()
    {
        if (_playerAssetController == null)
            return;

        // Add asset with preserved durability
        if (!_playerAssetController.AddAssetWithDurability(AssetIndex, AssetDurability, showAssetOnPlayer))
            return;

        // Reached only when the controller accepted the asset; a full inventory, a duplicate quest
        // item or a negative index leaves this object in the world.
        Debug.Log($"[Assets] Picked up asset index {AssetIndex} with {AssetDurability} durability.");

        // Notify locator system
        _playerAssetController.AssetHolder.OnAssetPickedUp();

        // Show intel modal once, with the asset's ItemName read from the database.
        string assetKey = ResolveAssetKey();
        // An empty key means no database could resolve the index, so a generic "Unknown" prompt is
        // shown instead of the modal.
        if (!string.IsNullOrEmpty(assetKey))
        {
            GameUISystem.ShowAssetModal(assetKey);
        }
        else
        {
            GameUISystem.ShowAssetPrompt("Unknown");
        }

        ShowPickupUI(false);
        // The prompt and mobile button are cleared just above, before the object disappears.
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns the ItemDatabase ItemName for this asset's AssetIndex.
    /// Falls back to a scene-wide ItemDatabase if the inspector reference is empty,
    /// so a missing assignment doesn't silently break the modal.
    /// </summary>
    private string ResolveAssetKey()
    {
        if (Database != null && AssetIndex >= 0 && AssetIndex < Database.Assets.Count)
        {
            return Database.Assets[AssetIndex].ItemName;
        }

        // Used when the inspector reference is missing or the index is out of range there; with no
        // database found, the empty string below results.
        ItemDatabase fallback = Object.FindObjectOfType<ItemDatabase>();
        if (fallback != null && AssetIndex >= 0 && AssetIndex < fallback.Assets.Count)
        {
            return fallback.Assets[AssetIndex].ItemName;
        }

        Debug.LogWarning("[Assets] ItemDatabase not found or AssetIndex out of range. Assign the Database field in the Inspector for the intel modal to work.");
        return string.Empty;
    }

    private void ShowPickupUI(bool show)
    {
        if (text != null)
        {
            text.text = show ? PickupPrompt : "";
        }

        if (MobileInteractionButton.Instance != null)
        {
            if (show)
            {
                string name = "Asset";
                // Unlike ResolveAssetKey, this label has no scene-wide fallback, so an unassigned
                // Database shows "Pick Up Asset".
                if (Database != null && AssetIndex >= 0 && AssetIndex < Database.Assets.Count)
                    name = Database.Assets[AssetIndex].ItemName;
                MobileInteractionButton.Show("Pick Up " + name, TryPickup);
            }
            else
            {
                MobileInteractionButton.Hide();
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Show pickup radius in editor
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, PickupRadius);
    }
}
