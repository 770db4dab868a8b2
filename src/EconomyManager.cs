/*
 * Holds the player's leaves balance and total spent, mirrors every change into currentEconomySave
 * and announces it through IntEvent assets. InitializeValues loads the saved pair or starts both
 * at zero. The setters only update the save object, so SaveData must be called to write it to
 * disk.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Managers/Economy Manager")]
public class EconomyManager : ScriptableObject
{
    [Tooltip("The amount of gems the player starts the game with"), BoxGroup("Config")]
    public int startingLeaves = 5;
    [FancyHeader("🍀🍁💲 ECONOMY MANAGER 💲🍁🍀", 1.5f, "lime", 5.5f)]
    [Label("Leaves Balance"), SerializeField, ReadOnly] private int m_Leaves;
    [Label("Leaves Total Spent"), SerializeField, ReadOnly] private int m_TotalLeaves;

    [BoxGroup("SO Events"), Required]
    public IntEvent on_LeavesChanged;

    [Space]
    [BoxGroup("SO Events"), Required]
    public IntEvent OnTotalLeavesChanged;

    public EconomySaveInfo currentEconomySave;

    /// <summary>
    /// Setting requires currentEconomySave and on_LeavesChanged to be assigned, as both are used
    /// without a null check.
    /// </summary>
    public int Leaves
    {
        get
        {
            return m_Leaves;
        }
        set
        {
            this.m_Leaves = value;
            currentEconomySave.leavesToSave = this.m_Leaves;
            on_LeavesChanged.Raise(this.m_Leaves);
        }
    }

    public int TotalLeaves
    {
        get
        {
            return m_TotalLeaves;
        }
        set
        {
            this.m_TotalLeaves = value;
            currentEconomySave.totalLeavesToSave = this.m_TotalLeaves;
            OnTotalLeavesChanged.Raise(this.m_TotalLeaves);
        }
    }

    public void InitializeValues()
    {
        PlayerSaveData<EconomySaveInfo> saver = new("PlayerSaves");
        EconomySaveInfo loadedData = saver.Load("Player_EconomyData");

        if (loadedData != null)
        {
            Debug.Log("Loaded from Economy Save Data");

            // Going through the setters raises each event here, so with the raises below listeners
            // receive each value twice.
            this.Leaves = loadedData.leavesToSave;
            this.TotalLeaves = loadedData.totalLeavesToSave;
        }
        else
        {
            // A missing save starts at zero, not startingLeaves, and writes that state out at
            // once.
            Leaves = 0;
            TotalLeaves = 0;
            SaveData();
        }

        on_LeavesChanged.Raise(Leaves);
        OnTotalLeavesChanged.Raise(TotalLeaves);
    }

    /// <summary>
    /// There is no balance check: with 3 leaves, SpendLeaves(5) leaves -2 and adds 5 to TotalLeaves
    /// unless addTotal is false.
    /// </summary>
    public void SpendLeaves(int amount, bool addTotal = true)
    {
        Leaves -= amount;

        if (addTotal) 
            TotalLeaves += amount;
    }

    public void SaveData()
    {
        PlayerSaveData<EconomySaveInfo> saver = new("PlayerSaves");
        saver.Save(currentEconomySave, "Player_EconomyData");
    }

    [Button]
    public void AddStartingBalances()
    {
        this.Leaves = startingLeaves;
        SaveData();
    }

    [System.Serializable]
    public class EconomySaveInfo
    {
        public int leavesToSave;
        public int totalLeavesToSave;
    }
}
