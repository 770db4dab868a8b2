using UnityEngine;

/// <summary>
/// The game-wide state asset. SingletonReference calls Init in its Awake, so the random seed and
/// the economy are ready before any Start reads them.
/// </summary>
[CreateAssetMenu(fileName = "GameStateManager", menuName = "Managers/Game State Manager")]
public class GameStateManager : SingletonScriptableObject<GameStateManager>
{
    public RandomSeedSO randomSeed;
    public EconomyManager economyManager;

    public void Init()
    {
        // Without a seed asset RandomUtilities stays unseeded and falls back to UnityEngine.Random.
        if (randomSeed != null)
            RandomUtilities.Init(randomSeed);

        if (economyManager != null)
            economyManager.InitializeValues();
    }
}
