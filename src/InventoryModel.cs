/*
 * Keeps one inspector-set Inventory record and, when PullAndDisplay runs from its
 * NaughtyAttributes inspector button or from a caller, raises OnInventoryPulled with that record's
 * inventory_Id.
 */
using NaughtyAttributes;
using UnityEngine;

public class InventoryModel : MonoBehaviour
{
    [System.Serializable]
    public class Inventory
    {
        public string inventory_Id;
        public string name;
        public Sprite Icon;
        [TextArea(2, 3)]
        public string desc;
    }

    public Inventory thisInventory;
    public StringEvent OnInventoryPulled;

    [Button]
    public void PullAndDisplay()
    {
        OnInventoryPulled.Raise(thisInventory.inventory_Id);
    }
}
