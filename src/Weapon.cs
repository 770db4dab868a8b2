using UnityEngine;

[System.Serializable]
public class Weapon : BaseItem
{
    [Header("Weapon Settings")]
    public WeaponType WeaponClass;

    /// <summary>
    /// Nested, so outside code names it Weapon.WeaponType (ItemDatabase.GetWeaponsByType).
    /// </summary>
    public enum WeaponType
    {
        Melee,
        Ranged
    }
}
