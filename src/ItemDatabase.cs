using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Holds the item lists of the scene. Lookups search weapons, then consumables, then assets, and
/// return null when nothing matches.
/// </summary>
public class ItemDatabase : MonoBehaviour
{
    [Header("All Items")]
    public List<Weapon> Weapons = new List<Weapon>();
    public List<Consumable> Consumables = new List<Consumable>();
    public List<Asset> Assets = new List<Asset>();
    
    // Get item by name from all lists
    public BaseItem GetItemByName(string itemName)
    {
        // Check weapons
        Weapon weapon = Weapons.Find(w => w.ItemName == itemName);
        if (weapon != null) return weapon;
        
        // Check consumables
        Consumable consumable = Consumables.Find(c => c.ItemName == itemName);
        if (consumable != null) return consumable;
        
        // Check assets
        return Assets.Find(a => a.ItemName == itemName);
    }
    
    // Get item by ID from all lists
    public BaseItem GetItemById(int id)
    {
        // Check weapons
        Weapon weapon = Weapons.Find(w => w.ItemId == id);
        if (weapon != null) return weapon;
        
        // Check consumables
        Consumable consumable = Consumables.Find(c => c.ItemId == id);
        if (consumable != null) return consumable;
        
        // Check assets
        return Assets.Find(a => a.ItemId == id);
    }
    
    // Get weapon specifically by name
    public Weapon GetWeaponByName(string weaponName)
    {
        return Weapons.Find(w => w.ItemName == weaponName);
    }
    
    // Get consumable specifically by name
    public Consumable GetConsumableByName(string consumableName)
    {
        return Consumables.Find(c => c.ItemName == consumableName);
    }
    
    // Get asset specifically by name
    public Asset GetAssetByName(string assetName)
    {
        return Assets.Find(a => a.ItemName == assetName);
    }
    
    // Get all weapons of a specific type
    public List<Weapon> GetWeaponsByType(Weapon.WeaponType type)
    {
        return Weapons.FindAll(w => w.WeaponClass == type);
    }
    
    // Get all assets of a specific type
    public List<Asset> GetAssetsByType(Asset.AssetType type)
    {
        return Assets.FindAll(a => a.AssetClass == type);
    }
    
    // Get all items as a single list
    public List<BaseItem> GetAllItems()
    {
        List<BaseItem> allItems = new List<BaseItem>();
        allItems.AddRange(Weapons.Cast<BaseItem>());
        allItems.AddRange(Consumables.Cast<BaseItem>());
        allItems.AddRange(Assets.Cast<BaseItem>());
        return allItems;
    }
}
