using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's carried assets (at most MaxPlayerAssets) and the one equipped, and gates
/// scanning and tower placement on _waveInProgress and _usingAsset.
/// </summary>
public class AssetController : MonoBehaviour
{
    [Header("Start asset")]
    [Tooltip("This is the index to load assets from AssetData when start, -1 don't load any asset")] 
    public int StartAssetIndex = -1;
    public Text UInotification;
    public string notificationText;

    [Header("Current asset info:")]
    public List<PlayerAssets> PlayerAssets;
    [Header("Player current assets:")]
    [Tooltip("Maximum number of assets for the player")] 
    public int MaxPlayerAssets = 3;
    [Tooltip("This is the index on assetDB for the current asset.")]
    public int CurrentDbAssetIndex = -1;
    [Tooltip("Asset class, this is used to know which positions can accept this asset.")]
    public Asset.AssetType CurrentAssetClass = Asset.AssetType.Confidentiality;
    
    [Header("Position to hold assets")] 
    [Tooltip("The asset is instantiated in this position when equipped.")]
    public Transform AssetPosition;

    [Header("Assets Database:")] 
    public ItemDatabase AssetData;
    public Crate AssetHolder;
    public int towersBuilt = 0;

    [Header("Script reference")] 
    public PlayerController PlayerController;
    public SonarSphereController Sonarfx;

    public ParticleSystem AssetFX;

    public AssetNavigationSystem AssetNavigator;

    //Internal probably
    private bool _useAsset;
    private bool _dropAsset;
    private bool _scanforAssets;
    private GameObject _currentAsset;
    private bool _usingAsset;
    // Nearby usage point (for the mobile context button)
    private AssetUsagePoint _nearbyUsagePoint;
    public List<AssetUsagePoint> AssetUsagePoints;
    /// <summary>
    /// canScan starts false, so scanning is only possible after OnWaveComplete or after it is set
    /// from elsewhere.
    /// </summary>
    public bool IsCarryingAsset = false; public bool canScan = false; public bool hasTAsset = false; public bool _waveInProgress = false;
    public TowerAbilityHUD TowerAbility;

    private void Start()
    {
        StarterAsset(StartAssetIndex);
        UInotification.text = notificationText;
    }
    
    private void Update()
    {
        _dropAsset = PlayerController.GetDropAssetValue();
        _useAsset = PlayerController.GetUseAssetValue();
        _scanforAssets = PlayerController.GetScanForAssetsValue();

        // On mobile, surface the appropriate action through the context button
        if (MobileInteractionButton.Instance != null)
        {
            UpdateMobileContextButton();
        }

        // Stops the same frame's input from also triggering a scan after the asset was placed.
        bool keyAssetUsed = false;

        // Handle asset usage at tower position - only if not already using
        if (_useAsset && !_usingAsset && _nearbyUsagePoint != null)
        {
            UseAssetAtPoint(_nearbyUsagePoint);
            keyAssetUsed = true;
        }

        // Handle asset dropping - only if not using
        if (_dropAsset && !_usingAsset)
        {
            DropAsset();
        }

        // Handle scan for nearest asset (on mobile the context button drives it).
        if (_scanforAssets && !keyAssetUsed && canScan && !_waveInProgress && MobileInteractionButton.Instance == null)
        {
            // Cleared before the pulse so holding the key cannot start a second scan;
            // OnWaveComplete sets it back.
            canScan = false;
            UInotification.text = "";
            Sonarfx.transform.position = this.transform.position;
            Sonarfx.TriggerPulse();
            // The arrow only retargets after one second, letting the sonar pulse play first.
            LeanTween.delayedCall(1f, () => { AssetNavigator.OnAssetScan(); });
        }
        else if (_scanforAssets && _waveInProgress && UInotification != null)
        {
            UInotification.text = "Cannot scan during enemy wave!";
            // The message is only cleared if the wave is still running, so it cannot wipe the text
            // OnWaveComplete restored.
            LeanTween.delayedCall(2f, () => {
                if (UInotification != null && _waveInProgress)
                    UInotification.text = "";
            });
        }

    }

    /// <summary>
    /// Load initial asset
    /// </summary>
    /// <param name="assetIndex"></param>
    private void StarterAsset(int assetIndex)
    {
        AddNewAsset(assetIndex);
    }
    
    /// <summary>
    /// This method adds a new asset to the player's list with full durability
    /// </summary>
    /// <param name="assetIndex">Index in the ItemDatabase</param>
    private void AddNewAsset(int assetIndex)
    {
        // A negative index, such as the default StartAssetIndex of -1, means no starter asset.
        if (assetIndex < 0) return;

        if (PlayerAssets.Count >= MaxPlayerAssets)
        {
            Debug.Log("Maximum number of assets you can carry");
            return;
        }

        // Check for quest item duplicates
        if (PlayerAssets.Count > 0 && PlayerAssets.Exists(e => e.AssetName == AssetData.Assets[assetIndex].ItemName))
        {
            var asset = AssetData.Assets[assetIndex];
            if (asset.IsQuestItem)
            {
                Debug.Log($"You already have this quest item: {asset.ItemName}");
                return;
            }
        }

        // Use asset's max durability
        float maxDurability = AssetData.Assets[assetIndex].MaxDurability;
        // Starter assets always begin at the database's max durability.
        PlayerAssets.Add(new PlayerAssets(
            AssetData.Assets[assetIndex].ItemName,
            assetIndex,
            maxDurability,
            AssetData.Assets[assetIndex].AssetClass
        ));

        // If not carrying asset, equip this one
        if (CurrentDbAssetIndex < 0)
        {
            ChangeAsset(assetIndex, false);
        }
    }

    /// <summary>
    /// Adds an asset with specific durability (used when picking up from world)
    /// </summary>
    /// <param name="assetIndex">Index in the ItemDatabase</param>
    /// <param name="durability">Current durability of the asset</param>
    public bool AddAssetWithDurability(int assetIndex, float durability, bool show)
    {
        // Returns false on any refusal so the caller keeps the world object instead of destroying
        // it.
        if (assetIndex < 0) return false;

        if (PlayerAssets.Count >= MaxPlayerAssets)
        {
            Debug.Log("Maximum number of assets you can carry");
            return false;
        }

        // Check for quest item duplicates
        if (PlayerAssets.Count > 0 && PlayerAssets.Exists(e => e.AssetName == AssetData.Assets[assetIndex].ItemName))
        {
            var asset = AssetData.Assets[assetIndex];
            if (asset.IsQuestItem)
            {
                Debug.Log($"You already have this quest item: {asset.ItemName}");
                return false;
            }
        }

        float maxDurability = AssetData.Assets[assetIndex].MaxDurability;
        // The world value is clamped into 0..MaxDurability, e.g. 150 with a max of 100 stores 100.
        float clampedDurability = Mathf.Clamp(durability, 0, maxDurability);

        PlayerAssets.Add(new PlayerAssets(
            AssetData.Assets[assetIndex].ItemName,
            assetIndex,
            clampedDurability,
            AssetData.Assets[assetIndex].AssetClass
        ));

        AssetFX.Play();

        // If not carrying asset, equip this one
        if (CurrentDbAssetIndex < 0)
        {
            ChangeAsset(assetIndex, show);
        }

        // Set on every successful pickup, even when the new asset is not the one equipped.
        hasTAsset = true;

        return true;
    }

    /// <summary>
    /// Change the current asset that the player is carrying
    /// </summary>
    /// <param name="assetIndex">The index for the new asset based on AssetData</param>
    /// <param name="show">Flag to know if the asset needs to be shown on the player equip position</param>
    public void ChangeAsset(int assetIndex, bool show)
    {
        // Re-equipping the same index is a no-op, so the held prefab is not destroyed and
        // recreated.
        if (assetIndex == CurrentDbAssetIndex)
            return;

        Debug.Log("Changing asset");

        // -1 skips this check and falls through to the unequip branch.
        if (assetIndex >= 0 && !PlayerAssets.Exists(asset => asset.AssetName == AssetData.Assets[assetIndex].ItemName))
        {
            Debug.Log("The player doesn't have this asset.");
            return;
        }
        // The old held prefab is destroyed before CurrentDbAssetIndex changes, so only one is ever
        // parented to AssetPosition.
        if (_currentAsset)
        {
            Destroy(_currentAsset);
        }
        CurrentDbAssetIndex = assetIndex;
        if (assetIndex < 0)
        {
            // Unequipping resets the class to Confidentiality, the field's default.
            CurrentAssetClass = Asset.AssetType.Confidentiality;
            IsCarryingAsset = false;
            return;
        }
        _currentAsset = Instantiate(AssetData.Assets[assetIndex].ItemPrefab, AssetPosition.position, AssetPosition.rotation, AssetPosition);
        CurrentAssetClass = AssetData.Assets[assetIndex].AssetClass;
        IsCarryingAsset = true;
        _currentAsset.gameObject.SetActive(show); // if show the same gameobject that the player holds
        SwitchAnimation(AssetData.Assets[assetIndex].AssetClass);
    }

    /// <summary>
    /// Use the current asset at a specific usage point
    /// </summary>
    /// <param name="usagePoint">The usage point to place the asset at</param>
    public void UseAssetAtPoint(AssetUsagePoint usagePoint)
    {
        if (CurrentDbAssetIndex < 0)
        {
            Debug.Log("No asset equipped");
            return;
        }

        // Check if this point accepts this asset type
        var currentAsset = AssetData.Assets[CurrentDbAssetIndex];
        if (!usagePoint.AcceptsAssetType(CurrentAssetClass))
        {
            Debug.Log($"This position doesn't accept {CurrentAssetClass} assets");
            return;
        }

        // Check if point already has an asset
        if (usagePoint.HasAsset)
        {
            Debug.Log("This position already has an asset");
            return;
        }
        // Everything below runs at once, while the placement itself completes in UsingAsset after
        // the delay.
        hasTAsset = false;
        // Start the asset usage sequence
        StartCoroutine(UsingAsset(usagePoint, 0.33f)); // small delay to play animation
        AssetNavigator.currentTarget = null;
        AssetNavigator.arrowImage.gameObject.SetActive(false);
        // Marking the wave as started blocks scanning until OnWaveComplete is called.
        _waveInProgress = true;
        canScan = false;

        if (MobileInteractionButton.Instance != null)
            MobileInteractionButton.Hide();
    }

    /// <summary>
    /// Drops the current asset (staying with durability)
    /// </summary>
    public void DropAsset()
    {
        // Cancels a pending UsingAsset, so a drop during the placement delay keeps the asset in
        // the inventory.
        StopAllCoroutines();
        _usingAsset = false;

        if (CurrentDbAssetIndex >= 0 && PlayerAssets.Exists(asset => asset.AssetLoadIndex == CurrentDbAssetIndex))
        {
            // Check if quest item
            var asset = AssetData.Assets[CurrentDbAssetIndex];
            // Quest items cannot be dropped; the held asset stays equipped.
            if (asset.IsQuestItem)
            {
                Debug.Log($"Cannot drop quest item: {asset.ItemName}");
                return;
            }

            // Instantiate the drop prefab
            GameObject dropPrefab = asset.DropPrefab;
            // Spawned one unit in front of the player, carrying over the remaining durability so a
            // later pickup restores it.
            GameObject newDroppedAsset = Instantiate(dropPrefab, transform.position + transform.forward, transform.rotation);
            Assets assetComponent = newDroppedAsset.GetComponent<Assets>();

            // Set the durability on the dropped asset instance
            PlayerAssets carriedAsset = PlayerAssets.Find(a => a.AssetLoadIndex == CurrentDbAssetIndex);
            assetComponent.AssetDurability = carriedAsset.CurrentDurability;

            PlayerAssets.Remove(carriedAsset);
            hasTAsset = false;
            Debug.Log("Asset dropped");
            ChangeAsset(-1, false);
        }
    }

    /// <summary>
    /// Consume durability from the current asset (called when asset is used)
    /// </summary>
    /// <param name="amount">Amount of durability to consume</param>
    public void ConsumeDurability(float amount)
    {
        if (CurrentDbAssetIndex < 0) return;

        PlayerAssets asset = PlayerAssets.Find(a => a.AssetLoadIndex == CurrentDbAssetIndex);
        if (asset != null)
        {
            asset.CurrentDurability -= amount;

            // Durability is floored at 0 and the asset is removed as soon as it reaches zero or
            // below.
            if (asset.CurrentDurability <= 0)
            {
                asset.CurrentDurability = 0;
                Debug.Log("Asset is broken!");
                // Asset breaks - remove it
                DestroyCurrentAsset();
            }
        }
    }

    /// <summary>
    /// Destroys the current asset (removes from inventory and world)
    /// </summary>
    private void DestroyCurrentAsset()
    {
        if (CurrentDbAssetIndex >= 0)
        {
            PlayerAssets.Remove(PlayerAssets.Find(asset => asset.AssetLoadIndex == CurrentDbAssetIndex));
            ChangeAsset(-1, false);
        }
    }

    /// <summary>
    /// Check if player is currently using an asset (e.g., placing at a point)
    /// </summary>
    /// <returns>True if currently using asset</returns>
    public bool PlayerIsUsingAsset()
    {
        return _usingAsset;
    }

    /// <summary>
    /// Decide which action the contextual mobile button should show.
    /// Priority: use-at-spot, then scan. Hides entirely while busy.
    /// </summary>
    private void UpdateMobileContextButton()
    {
        // Busy: keep the prompt hidden so it doesn't collide with combat / animation
        if (_usingAsset)
        {
            MobileInteractionButton.Hide();
            return;
        }

        // Placing takes priority over scanning; if neither applies the button is left as it was.
        bool nearSpot = _nearbyUsagePoint != null
                        && IsCarryingAsset
                        && _nearbyUsagePoint.AcceptsAssetType(CurrentAssetClass)
                        && !_nearbyUsagePoint.HasAsset;

        if (nearSpot)
        {
            MobileInteractionButton.Show("Place Asset", () => UseAssetAtPoint(_nearbyUsagePoint));
        }
        else if (canScan && !_waveInProgress)
        {
            MobileInteractionButton.Show("Scan for Assets", TriggerScan);
        }
    }

    /// <summary>
    /// Triggers the asset scan (sonar + locator arrow). Mirrors the desktop scan path.
    /// </summary>
    private void TriggerScan()
    {
        // Repeats the desktop guards because the button's callback can fire after the state has
        // changed.
        if (!canScan || _waveInProgress) return;

        canScan = false;
        MobileInteractionButton.Hide();
        UInotification.text = "";
        Sonarfx.transform.position = this.transform.position;
        Sonarfx.TriggerPulse();
        LeanTween.delayedCall(1f, () => { AssetNavigator.OnAssetScan(); });
    }

    /// <summary>
    /// Set the nearby usage point (called by AssetUsagePoint when player gets close)
    /// </summary>
    /// <param name="usagePoint">The usage point player is near</param>
    public void SetNearbyUsagePoint(AssetUsagePoint usagePoint)
    {
        _nearbyUsagePoint = usagePoint;
        // Every point the player has approached is remembered so acceptance can reach all of them.
        if(!AssetUsagePoints.Contains(usagePoint))
            AssetUsagePoints.Add(usagePoint);
    }

    public void acceptance()
    {
        for (int i = 0; i < AssetUsagePoints.Count; i++)
        {
            AssetUsagePoints[i].AcceptAll();

        }
    }
    /// <summary>
    /// Clear the nearby usage point (called when player moves away)
    /// </summary>
    public void ClearNearbyUsagePoint()
    {
        _nearbyUsagePoint = null;
    }

    /// <summary>
    /// Called by EnemyManager when wave completes
    /// </summary>
    public void OnWaveComplete()
    {
        _waveInProgress = false;
        canScan = true;
        UInotification.text = notificationText;
        Debug.Log("Wave complete - scanning enabled");
    }

    /// <summary>
    /// Get current asset durability as percentage
    /// </summary>
    /// <returns>Durability percentage 0-100</returns>
    public float GetCurrentAssetDurabilityPercent()
    {
        if (CurrentDbAssetIndex < 0) return 0;

        PlayerAssets asset = PlayerAssets.Find(a => a.AssetLoadIndex == CurrentDbAssetIndex);
        float maxDurability = AssetData.Assets[CurrentDbAssetIndex].MaxDurability;

        if (asset != null)
        {
            // E.g. 30 left of a max of 120 gives 25.
            return (asset.CurrentDurability / maxDurability) * 100f;
        }
        return 0;
    }

    private void SwitchAnimation(Asset.AssetType assetType)
    {
        PlayerController.MovCharController.PlayerAnimator.SetInteger("AssetType", (int)assetType);
        PlayerController.MovCharController.PlayerAnimator.SetTrigger("SwitchAsset");
    }
    
    private void UseAnimation()
    {
        PlayerController.MovCharController.PlayerAnimator.SetTrigger("UseAsset");
    }
    
    /// <summary>
    /// Coroutine to handle using an asset at a point
    /// </summary>
    private System.Collections.IEnumerator UsingAsset(AssetUsagePoint usagePoint, float useTime)
    {
        _usingAsset = true;

        UseAnimation();
        // The placement happens only after the use animation delay; DropAsset can cancel it in
        // between.
        yield return new WaitForSeconds(useTime);

        // Get asset durability before changing
        PlayerAssets carriedAsset = PlayerAssets.Find(asset => asset.AssetLoadIndex == CurrentDbAssetIndex);

        // Place asset at the usage point with durability
        usagePoint.PlaceAsset(AssetData.Assets[CurrentDbAssetIndex], carriedAsset.CurrentDurability);

        // Remove asset from inventory and refresh UI
        PlayerAssets.Remove(carriedAsset);
        // Unequipping after removal resets IsCarryingAsset and the held prefab.
        ChangeAsset(-1, false);

        _usingAsset = false;
        // Cleared so the Update key check cannot place again until the point calls
        // SetNearbyUsagePoint.
        _nearbyUsagePoint = null;
        Debug.Log("Asset placed successfully");
    }

    public void ActivateTower()
    {
        TowerAbility.enabled = true;
    }
}


[System.Serializable]
public class PlayerAssets
{
    public string AssetName;
    public int AssetLoadIndex;
    public Asset.AssetType AssetType;
    [Tooltip("This is the asset's current durability.")]
    public float CurrentDurability;

    public PlayerAssets(string assetName, int assetLoadIndex, float currentDurability, Asset.AssetType assetType)
    {
        AssetName = assetName;
        AssetLoadIndex = assetLoadIndex;
        CurrentDurability = currentDurability;
        AssetType = assetType;
    }
}
