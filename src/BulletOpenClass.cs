/*
 * Serializable data records: one names a bullet kind with its id and count held, the other a
 * weapon's load index and loaded rounds, set through its constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Serializable so Unity can show and save these in the Inspector.
/// </summary>
[System.Serializable]
public class TypeOfBullet
{
    public string BulletName;
    public int BulletId;
    public int BulletInPocket;
}

[System.Serializable]
public class WeaponsBullets
{
    public string WeaponName;
    public int WeaponLoadIndex;
    [Tooltip("This is the weapon current bullets, if equal to 0 then the player need reload the weapon.")]
    public int WeaponCurrentBullets;

    public WeaponsBullets(string weaponName, int weaponLoadIndex, int weaponCurrentBullets)
    {
        WeaponName = weaponName;
        WeaponLoadIndex = weaponLoadIndex;
        WeaponCurrentBullets = weaponCurrentBullets;
    }
}
