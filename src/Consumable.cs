/*
 * Serializable item data extending BaseItem with a ConsumableType category, restore amount, effect
 * duration, optional effect prefab, stacking settings (stackable, cap 99 by default) and a
 * one-second default use time; it holds values only.
 */
using UnityEngine;

[System.Serializable]
public class Consumable : BaseItem
{
    [Header("Consumable Settings")]
    public ConsumableType ConsumableClass;
    [Tooltip("Amount of health/stamina restored.")]
    public float RestoreAmount;
    [Tooltip("Duration of effect in seconds.")]
    public float Duration;
    public GameObject UseEffect; // Optional visual effect (like a particle or UI effect)

    [Tooltip("Can multiple of this item stack together?")]
    public bool IsStackable = true;
    [Tooltip("Maximum stack size.")]
    public int MaxStackSize = 99;
    [Tooltip("Time to consume/use the item.")]
    public float UseTime = 1f;

    public enum ConsumableType
    {
        Health,
        Stamina
    }
}
