using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 27-28: the leaderboard identity, wins and relay; the economy and seed started by GameStateManager.Init.
public class SaveTests : GameTest, IDisposable
{
    readonly List<string> _log = new List<string>();

    public SaveTests() { Application.logMessageReceived += OnLog; }

    void OnLog(string text, string stack, LogType type) => _log.Add(text);

    // A restart of the example: a fresh engine over the same save folder.
    void Restart() { EngineHost.Reset(); Load(); }

    // Runs frames (in real time too, for the web requests) until the condition holds.
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++) { EngineHost.Step(); Thread.Sleep(5); }
        Assert.True(done());
    }

    List<LeaderboardManager.LeaderboardEntry> Fetch()
    {
        List<LeaderboardManager.LeaderboardEntry> got = null;
        var lb = LeaderboardManager.Instance;
        lb.StartCoroutine(lb.FetchLeaderboard(50, l => got = l));
        Until(() => got != null);
        return got;
    }

    void Submit(int score, string expectLog)
    {
        int n = _log.Count;
        LeaderboardManager.Instance.SubmitScore(score);
        Until(() => _log.Skip(n).Any(l => l.Contains(expectLog)));
    }

    static string SavedId => new PlayerSaveData<LeaderboardManager.LeaderboardSave>("PlayerSaves").Load("Player_LeaderboardData").playerId;

    [Fact]
    public void PlayerIdIsMadeFromTheSavedNameAndKeptUntilARename()
    {
        PlayerPrefs.SetString("PlayerName", " Ana ");
        PlayerPrefs.Save();
        Load();
        string id = SavedId;
        Assert.EndsWith("_ana", id);
        Assert.True(Guid.TryParse(id.Substring(0, id.Length - 4), out _));

        LeaderboardManager.Instance.RecordWin();
        Restart();
        Assert.Equal(id, SavedId);
        Assert.Equal(1, LeaderboardManager.Instance.TotalWins);

        // A rename makes a new id and restarts the win count.
        PlayerPrefs.SetString("PlayerName", "Bo");
        PlayerPrefs.Save();
        Restart();
        Assert.EndsWith("_bo", SavedId);
        Assert.NotEqual(id, SavedId);
        Assert.Equal(0, LeaderboardManager.Instance.TotalWins);
    }

    [Fact]
    public void RecordWinAddsAWinThatASecondLoadSees()
    {
        Load();
        Assert.Equal(0, LeaderboardManager.Instance.TotalWins);
        Assert.Equal(1, LeaderboardManager.Instance.RecordWin());
        Assert.Equal(2, LeaderboardManager.Instance.RecordWin());

        // A scene reload keeps the persistent manager; a restart reads the save.
        Do("scene Game", "wait 0.2");
        Assert.Equal(2, LeaderboardManager.Instance.TotalWins);
        Restart();
        Assert.Equal(2, LeaderboardManager.Instance.TotalWins);
        Assert.Equal(3, LeaderboardManager.Instance.RecordWin());
    }

    [Fact]
    public void SubmitScoreReachesTheRelayWhichKeepsTheBestAndDropsASubmitWhilePending()
    {
        string name = "Saver" + Guid.NewGuid().ToString("N").Substring(0, 6);
        PlayerPrefs.SetString("PlayerName", name);
        PlayerPrefs.Save();
        Load();
        var lb = LeaderboardManager.Instance;

        int n = _log.Count;
        lb.SubmitScore(900001);
        lb.SubmitScore(900500);   // dropped: the first is still in flight
        Until(() => _log.Skip(n).Any(l => l.Contains("New entry created.")));
        Assert.Equal(900001, Fetch().Single(e => e.player_name == name).score);

        Submit(900300, "Personal best updated.");
        Submit(900100, "Not a new personal best");
        var entries = Fetch();
        var mine = entries.Single(e => e.player_name == name);
        Assert.Equal(900300, mine.score);
        Assert.Equal(entries.Count(e => e.score > mine.score) + 1, mine.rank);
        Assert.Equal(entries.Select(e => e.score).OrderByDescending(s => s), entries.Select(e => e.score));
    }

    [Fact]
    public void SingletonReferenceStartsTheSeedAndTheEconomyWhichSavesAcrossARestart()
    {
        RandomUtilities.rngSingleton = null;
        Load();
        Assert.NotNull(RandomUtilities.rngSingleton);
        var expected = new System.Random(RandomUtilities.seed);
        Assert.Equal(expected.Next(0, 100), RandomUtilities.Range(0, 100));

        // No save yet: the balance starts at 0 and is saved.
        var eco = GameScenes.Economy;
        Assert.Equal(0, eco.Leaves);
        Assert.NotNull(new PlayerSaveData<EconomyManager.EconomySaveInfo>("PlayerSaves").Load("Player_EconomyData"));

        var leaves = new List<int>();
        var totals = new List<int>();
        GameScenes.LeavesChanged.RegisterListener(leaves.Add);
        GameScenes.TotalLeavesChanged.RegisterListener(totals.Add);
        eco.Leaves = 10;
        eco.SpendLeaves(3);
        eco.SpendLeaves(2, false);
        Assert.Equal(new[] { 10, 7, 5 }, leaves);
        Assert.Equal(new[] { 3 }, totals);
        eco.SaveData();

        // A scene reload runs Init again on the kept asset; a restart on a new one: both load the save.
        Do("scene Game", "wait 0.2");
        Assert.Equal(5, eco.Leaves);
        Assert.Equal(new[] { 5, 5 }, leaves.Skip(3));   // the setter, then Init's own Raise
        Restart();
        Assert.NotSame(eco, GameScenes.Economy);
        Assert.Equal(5, GameScenes.Economy.Leaves);
        Assert.True(OnScreen("Leaves: 5"));   // the HUD heard Init's raise
        Assert.Equal(3, GameScenes.Economy.TotalLeaves);
        Assert.Contains(_log, l => l.Contains("Loaded from Economy Save Data"));
    }

    public new void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }
}
