/*
 * Serializable item data extending BaseItem with an AssetType category, a primary value, a
 * durability cap defaulting to 100, a quest-item flag and a required level defaulting to 1; it
 * holds values only.
 */
using UnityEngine;

[System.Serializable]
public class Asset : BaseItem
{
    [Header("Asset Settings")]
    public AssetType AssetClass;
    [Tooltip("Defense value for armor, durability for tools, etc.")]
    public float PrimaryValue;
    [Tooltip("Maximum durability/uses.")]
    public float MaxDurability = 100f;

    [Tooltip("Is this a quest item that cannot be dropped?")]
    public bool IsQuestItem = false;
    [Tooltip("Required level to use this item.")]
    public int RequiredLevel = 1;

    public enum AssetType
    {
        Confidentiality,
        Availability,
        Intergrity
    }
}
