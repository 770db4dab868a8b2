/*
 * Holds the shared inventory data for an item: a name and numeric id, an icon, the prefab held and
 * the one dropped, a description, weight and value.
 */
using UnityEngine;

/// <summary>
/// Base data shared by all items.
/// </summary>
[System.Serializable]
public class BaseItem
{
    public string ItemName = "Empty Item";
    [Header("Base Item Settings")]
    public int ItemId;
    public Sprite ItemImage;

    public GameObject ItemPrefab;
    [Tooltip("Prefab that appears when dropped in the world.")]
    public GameObject DropPrefab;

    [TextArea(2, 4)] public string Description;
    public float Weight = 0;
    public int Value = 0;
}
