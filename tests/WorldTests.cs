using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 15-18: scan, open the crate and pick up, place at the towers and drop, the waves up to the win, driven by the
// example's typed commands. Walking reads where the player and the camera are and types the keys that get there.
public class WorldTests : GameTest
{
    static AssetController Ac => GameScenes.PlayerAssets;
    static Vector3 PlayerPos => GameScenes.Player.transform.position;
    static AssetUsagePoint[] Towers => new[] { GameScenes.IntegrityTower, GameScenes.ConfidentialityTower, GameScenes.AvailabilityTower };
    static string S(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);

    float _waveStart = -100f;
    int _wavesStarted;

    void LoadLevel()
    {
        Load();
        foreach (var p in Towers) p.OnWaveStarted.AddListener(_ => { _waveStart = Time.time; _wavesStarted++; });
    }

    // The keys move camera-relative at 6 m/s: sideways (A/D) first, then ahead or back (W/S).
    void WalkTo(Vector3 target)
    {
        for (int i = 0; i < 4; i++)
        {
            Vector3 f = GameScenes.MainCamera.transform.forward;
            f.y = 0;
            f.Normalize();
            Vector3 r = new Vector3(f.z, 0, -f.x), d = target - PlayerPos;
            float side = Vector3.Dot(d, r), ahead = Vector3.Dot(d, f);
            if (Mathf.Abs(side) > 0.3f) Do($"hold {(side > 0 ? "D" : "A")} {S(Mathf.Abs(side) / 6f)}");
            if (Mathf.Abs(ahead) > 0.3f) Do($"hold {(ahead > 0 ? "W" : "S")} {S(Mathf.Abs(ahead) / 6f)}");
        }
    }

    static Vector3 InFront(Component c) => c.transform.position + new Vector3(0, 0, -2);

    // Test-only shortcut: drones and the Trojan fall through their HitPoint; logic bombs (which only end by exploding)
    // are removed, all of them or only those on the move.
    static void KillEnemies(bool idleBombsToo = true)
    {
        foreach (var hp in Object.FindObjectsOfType<HitPoint>().Where(h => h.GetComponent<DroneHealth>() || h.GetComponent<Trojan>()))
            hp.ApplyDamage(10000f);
        foreach (var b in Object.FindObjectsOfType<KamikazeFlocker>())
            if (idleBombsToo || b.currentState != KamikazeFlocker.EnemyState.Idle) Object.Destroy(b.gameObject);
    }

    static bool WaveBombAlive => Object.FindObjectsOfType<KamikazeFlocker>()
        .Any(b => Towers.Any(p => Vector3.Distance(b.transform.position, p.transform.position) < 17f));

    // Scan, walk to the crate, open it, pick up what it serves and close the asset modal.
    void FetchAsset()
    {
        Do("press Z", "wait 1.2");
        KillEnemies();   // the logic bombs waiting around the crate
        WalkTo(InFront(GameScenes.CrateSystem));
        Do("press E", "wait 2.5", "press K", "wait 0.6", "click Continue", "wait 0.5");
    }

    void Place(AssetUsagePoint tower)
    {
        WalkTo(InFront(tower));
        Do("press R", "wait 0.5");
    }

    // Clears every wave the placement brings: drones at once while the wave's idle logic bombs keep it open, the rest
    // once it has spawned. Returns whether the Trojan came.
    bool ClearWaves()
    {
        bool trojan = false;
        for (int t = 0; t < 600 && Ac._waveInProgress && !OnScreen("Kingdom Defended!"); t++)
        {
            Do("wait 0.25");
            trojan |= GameScenes.Trojan.activeSelf;
            if (Time.time - _waveStart > 13f) KillEnemies();
            else if (WaveBombAlive) KillEnemies(false);
        }
        return trojan;
    }

    [Fact]
    public void ScanPulsesTheSonarThenPointsTheArrowAtTheCrateWithItsDistance()
    {
        LoadLevel();
        var arrow = GameScenes.Navigator.arrowImage;
        Assert.True(OnScreen("Press Z to scan for assets"));
        Assert.False(arrow.gameObject.activeSelf);

        Do("press Z");
        Assert.False(Ac.canScan);
        Assert.False(OnScreen("Press Z to scan for assets"));
        Assert.True(GameScenes.Sonar.secondaryFX.emission.enabled);
        Assert.InRange(GameScenes.Sonar.transform.localScale.x, 0.1f, 2f);   // the pulse grows from the player
        Assert.Equal("Sonar Ping", GameScenes.Sonar.GetComponent<AudioSource>().lastClipPlayed.name);
        Do("wait 1.2");
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Same(GameScenes.CrateOpen.transform, GameScenes.Navigator.currentTarget);
        float d = Vector3.Distance(GameScenes.CrateOpen.transform.position, PlayerPos);
        Assert.True(OnScreen($"{d:F1}m"), string.Join("|", ScreenText));
        Assert.InRange(arrow.rectTransform.localEulerAngles.z, 10f, 180f);   // turning left: the crate is west-south

        Do("press Z", "wait 1.2");   // one scan per wave: the first pulse goes on growing
        Assert.InRange(GameScenes.Sonar.transform.localScale.x, 10f, 20f);
    }

    [Fact]
    public void OpeningTheCrateServesTheNextPooledAssetAndPickingItUpOpensItsModalAndCarriesIt()
    {
        LoadLevel();
        Assert.Equal(12, GameScenes.CrateSystem.assetPool.Count);
        var served = GameScenes.CrateSystem.assetPool[0].gameObject;
        Assert.False(served.activeSelf);
        Do("press Z", "wait 1.2");
        KillEnemies();
        WalkTo(InFront(GameScenes.CrateSystem));
        Assert.True(OnScreen("Press E to Open Crate"));

        Do("press E", "wait 2.8");
        Assert.True(served.activeSelf);
        Assert.True(served.transform.position.y > GameScenes.CrateSystem.transform.position.y + 1f);   // risen out of it
        Assert.True(OnScreen("Press K to pick up Crown"));
        Assert.False(GameScenes.CrateSystem.gameObject.activeSelf);   // the opened crate is put away

        Do("press K", "wait 0.6");
        Assert.True(OnScreen("Continue") && OnScreen("Crown"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(served == null);
        Assert.True(Ac.IsCarryingAsset);
        Assert.Equal(0, Ac.CurrentDbAssetIndex);
        Assert.Equal(Asset.AssetType.Intergrity, Ac.CurrentAssetClass);
        Assert.True(Ac.AssetPosition.GetChild(0).gameObject.activeSelf);   // shown in the player's hands
        Assert.Same(GameScenes.Navigator.towerPosition, GameScenes.Navigator.currentTarget);

        Do("click Continue", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(OnScreen("Continue"));
    }

    [Fact]
    public void DroppingLeavesAPickupAndPlacingTheRightAssetBuildsTheTowerAndUnlocksItsAbility()
    {
        LoadLevel();
        FetchAsset();
        Do("press G", "wait 0.2");
        Assert.False(Ac.IsCarryingAsset);
        var dropped = Object.FindObjectsOfType<Assets>().Single();
        Assert.Equal(0, dropped.AssetIndex);
        Do("press K", "wait 0.5");   // the player stands in its reach
        Assert.True(OnScreen("Continue") && OnScreen("Crown"));
        Do("click Continue");
        Assert.True(dropped == null);
        Assert.True(Ac.IsCarryingAsset);

        Vector3 crateWas = GameScenes.CrateSystem.transform.position;
        var tower = GameScenes.IntegrityTower;
        WalkTo(InFront(tower));
        Assert.True(OnScreen("Press R to place the asset"));
        Assert.True(OnScreen("Shield: Locked"));
        Do("press R", "hold S 0.5");   // walking off while the asset goes down still places it
        Assert.False(Ac.IsCarryingAsset);
        Assert.Equal(1, Ac.towersBuilt);
        Assert.True(GameScenes.AbilityHUD.enabled);
        Assert.Equal(1, tower.PlacementPosition.childCount);
        Assert.True(GameScenes.TowerManager.ShieldUnlocked);
        Assert.True(OnScreen("Integrity Tower – Shield boosted! Duration: 15.0s"));
        Assert.True(OnScreen("Shield: Ready (15s)") && OnScreen("Shield (Y)"));
        Assert.True(GameScenes.CrateSystem.gameObject.activeSelf);
        Assert.True(Vector3.Distance(crateWas, GameScenes.CrateSystem.transform.position) >= 50f);
    }

    [Fact]
    public void APlacementBringsACountdownThenAWaveOnTheArcThatClearsWhenItsEnemiesAreGone()
    {
        LoadLevel();
        FetchAsset();
        var tower = GameScenes.IntegrityTower;
        Place(tower);
        Assert.True(OnScreen("Wave incoming in 3..."));
        Do("press Z");
        Assert.True(OnScreen("Cannot scan during enemy wave!"));
        Do("wait 2.8");
        Assert.True(OnScreen("Wave 1 Started!"));
        var music = GameScenes.Sound.musicPlayer;
        Do("wait 1");
        Assert.Equal(1.25f, music.pitch, 2);   // the music rises during the wave
        for (int i = 0; i < 48; i++)   // 12 s: the wave spawns; its drones are shot down, the logic bombs idle
        {
            Do("wait 0.25");
            if (WaveBombAlive) KillEnemies(false);
        }
        var bombs = Object.FindObjectsOfType<KamikazeFlocker>().Where(b => Vector3.Distance(b.transform.position, tower.transform.position) < 17f).ToList();
        Assert.Equal(10, bombs.Count);
        foreach (var b in bombs)
        {
            Vector3 off = b.transform.position - tower.transform.position;
            off.y = 0;
            Assert.InRange(off.magnitude, 14.9f, 15.1f);
            Assert.InRange(Vector3.Angle(tower.transform.forward, off), 0f, 60.1f);
        }
        Do("wait 5");
        Assert.True(Ac._waveInProgress);   // its idle logic bombs keep it open
        Assert.False(Ac.canScan);

        KillEnemies();
        Do("wait 0.2");
        Assert.True(OnScreen("Wave 1 Cleared!"));
        Assert.True(OnScreen("Press Z to scan for assets"));
        Assert.True(Ac.canScan);
        Do("wait 1");
        Assert.Equal(1f, music.pitch, 2);
    }

    [Fact]
    public void TheBomberWakesWithTheWaveOverTheSceneTowersAndBombsTheOneHoldingAPlacedAsset()
    {
        LoadLevel();
        var log = new System.Collections.Generic.List<string>();
        Application.LogCallback onLog = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += onLog;
        try
        {
            FetchAsset();
            var tower = GameScenes.IntegrityTower;   // the first asset is an Integrity one
            Place(tower);
            Do("wait 3");
            Assert.True(GameScenes.Bomber.gameObject.activeSelf);
            for (int t = 0; t < 240 && !log.Any(l => l.StartsWith("Bomb dropped at")); t++)
            {
                Do("wait 0.25");
                KillEnemies();
            }
            Assert.Contains("Bomb dropped at: " + tower.transform.position, log);
            Assert.DoesNotContain(log, l => l.StartsWith("Bomb dropped at") && !l.EndsWith(tower.transform.position.ToString()));
            Assert.Contains($"Damaged asset at {tower.name} with 50 damage", log);
            Assert.DoesNotContain(log, l => l.StartsWith("Damaged asset at") && !l.Contains(tower.name));
            Assert.Equal(100f, tower.hitPoint.CurrentHealth);
        }
        finally { Application.logMessageReceived -= onLog; }
    }

    [Fact]
    public void RightAssetsLengthenAnAbilityWrongOnesShortenItDownToTheFloorAndCostTheTower30HP()
    {
        LoadLevel();
        var gm = GameScenes.TowerManager;
        var db = GameScenes.ItemDb.Assets;
        var conf = GameScenes.ConfidentialityTower;
        var integ = GameScenes.IntegrityTower;
        conf.OnAssetPlaced.Invoke(db[1]);   // Crown Jewel at the Confidentiality tower
        Assert.Equal(15f, gm.CloakDuration);
        Assert.Equal(100f, conf.hitPoint.CurrentHealth);
        for (int i = 0; i < 3; i++) integ.OnAssetInTower.Invoke(db[1]);   // ... and three times at the Integrity tower
        Assert.Equal(3f, gm.ShieldDuration);   // 10 - 3 - 3, then held at the floor
        Assert.Equal(10f, integ.hitPoint.CurrentHealth);
        Assert.True(gm.ShieldUnlocked);
        Do("wait 0.1");
        Assert.True(OnScreen("Integrity Tower – Wrong asset! Shield reduced to: 3.0s"));
        Assert.True(OnScreen("Shield: Ready (3s)") && OnScreen("Cloak: Ready (15s)"));
        Assert.False(gm.AvailabilityUnlocked);
    }

    [Fact]
    public void TwelvePlacementsWithTheirWavesClearedWinTheGameAndTheTrojanJoinsOnceAllTowersAccept()
    {
        LoadLevel();
        var avail = GameScenes.AvailabilityTower;
        for (int i = 0; i < 12; i++)
        {
            FetchAsset();
            Assert.True(Ac.IsCarryingAsset, $"asset {i} carried");
            float hp = avail.hitPoint.CurrentHealth, reducer = GameScenes.TowerManager.AvailabilityDuration;
            Place(i == 3 ? avail : Towers[i % 3]);   // the fourth (Integrity) goes to the Availability tower
            Assert.False(Ac.IsCarryingAsset, $"asset {i} placed");
            if (i == 3)
            {
                Assert.Equal(hp - 30f, avail.hitPoint.CurrentHealth);
                Assert.Equal(reducer - 3f, GameScenes.TowerManager.AvailabilityDuration);
            }
            Assert.Equal(i >= 2, ClearWaves());
            Assert.False(OnScreen("System Compromised"));
            foreach (var t in Towers) t.hitPoint.Heal(t.hitPoint.MaxHealth);   // repaired between trips, as quiz rewards would
        }
        Assert.True(OnScreen("Kingdom Defended!"));
        Assert.Equal(27, _wavesStarted);   // one wave for each of the first four placements, then two, then three
    }
}
