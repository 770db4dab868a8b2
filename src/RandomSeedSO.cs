/*
 * Holds a seed where -1 means time-based, and SetSeed stores a new value and reseeds
 * RandomUtilities from it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RandomSeedSO", menuName = "Managers/RandomSeedSO")]
public class RandomSeedSO : ScriptableObject
{
    public int seed = -1;

    public void ResetSeed()
    {
        seed = -1;
    }

    public void SetSeed(int newSeed)
    {
        seed = newSeed;
        RandomUtilities.Init(this);  
    }
}
