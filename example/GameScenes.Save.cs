// Save area of the game scene: the GameStateManager asset (its RandomSeedSO and EconomyManager with the two IntEvent
// channels) that the scene's SingletonReference, built last in BuildGame, hands to Init in its Awake, and the
// persistent LeaderboardManager pointed at the stand-in server's relay.
using UnityEngine;

public static partial class GameScenes
{
    // Project assets: made once and kept across scene loads, as Unity keeps a loaded asset.
    public static GameStateManager GameState;
    public static RandomSeedSO RandomSeed;
    public static EconomyManager Economy;
    public static IntEvent LeavesChanged, TotalLeavesChanged;

    static void BuildStateAssets()
    {
        if (GameState != null) return;
        RandomSeed = ScriptableObject.CreateInstance<RandomSeedSO>();
        RandomSeed.name = "RandomSeedSO";
        LeavesChanged = ScriptableObject.CreateInstance<IntEvent>();
        LeavesChanged.name = "On Leaves Changed";
        TotalLeavesChanged = ScriptableObject.CreateInstance<IntEvent>();
        TotalLeavesChanged.name = "On Total Leaves Changed";
        Economy = ScriptableObject.CreateInstance<EconomyManager>();
        Economy.name = "Economy Manager";
        Economy.on_LeavesChanged = LeavesChanged;
        Economy.OnTotalLeavesChanged = TotalLeavesChanged;
        GameState = ScriptableObject.CreateInstance<GameStateManager>();
        GameState.name = "GameStateManager";
        GameState.randomSeed = RandomSeed;
        GameState.economyManager = Economy;
    }

    static partial void BuildSave()
    {
        BuildStateAssets();

        // The scene's copy; after the first load the kept instance (DontDestroyOnLoad) destroys the new one.
        var lb = new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>();
        SetSerialized(lb, "BASE_URL", ServerUrl + "/api/leaderboard-relay");
        SetSerialized(lb, "FETCH_URL", ServerUrl + "/api/leaderboard");
    }
}
