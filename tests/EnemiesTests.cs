/*
 * Tests drones, logic bombs, the Trojan, and tower and player hit points in the loaded scene. Each
 * fact calls Load first. It then sets up by spawning prefabs at fixed points, moving the player,
 * or calling tower and manager methods through the shared GameScenes accessors. Next it advances
 * simulated time with Do("wait ...") or EngineHost.Run and Step. Finally it asserts on health,
 * active flags, positions and on-screen text. The helpers build shots with a chosen DamagePower,
 * move the player, reach a tower's hit point and measure distance on the ground plane.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 19-23: drones, logic bombs, the Trojan, tower and player hit points, game over and restart (the bomber, which
// needs a placed asset, is in WorldTests).
public class EnemiesTests : GameTest
{
    /// <summary>
    /// Spawns at the given point with no rotation and returns the clone, so a test can follow the
    /// object and later check that it was destroyed.
    /// </summary>
    static GameObject Spawn(GameObject prefab, Vector3 at) => Object.Instantiate(prefab, at, Quaternion.identity);

    // A player shot carrying the given Damage, dropped where it will touch the target.
    static void ShotAt(Vector3 at, float power)
    {
        var shot = Spawn(GameScenes.PlayerCtrl.ProjectilePrefab, at);
        // The power is written onto the Damage component right after instantiation, before any
        // simulation step, so the hit uses this value rather than the prefab's.
        shot.GetComponent<Damage>().DamagePower = power;
    }

    static void PlayerTo(Vector3 at) { GameScenes.Player.transform.position = at; }

    /// <summary>
    /// Reads the tower's hit point through its hitPoint field; the tests use it for CurrentHealth.
    /// </summary>
    static TowerHitPoint Body(AssetUsagePoint p) => p.hitPoint;

    /// <summary>
    /// Measures distance on the x-z plane only, so hover height does not count: the first drone's
    /// spawn (12, 0.5, 14) and the tower at (7, 0, 8) give sqrt(5*5 + 6*6) ≈ 7.81.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

    [Fact]
    public void Drones_orbit_the_nearest_tower_or_player_in_range_and_hit_it_with_their_Damage()
    {
        Load();
        var tower = GameScenes.AvailabilityTower;   // (7, 0, 8): the nearest to the first drone; the player is 18 away
        var atTower = Spawn(GameScenes.DronePrefab, new Vector3(12, 0.5f, 14));
        var atPlayer = Spawn(GameScenes.DronePrefab, new Vector3(0, 0.5f, -8));   // towers 16+ away, out of range
        Do("wait 4");

        float d = Flat(atTower.transform.position, tower.transform.position);
        // The bounds work out to 4.55 and 11.95.
        Assert.InRange(d, 0.75f + 1f + 5f - 2.2f, 0.75f + 1f + 8f + 2.2f);   // collider + buffer + follow, +- hover
        // Spawned at height 0.5, the drone must have settled at 1, to three decimal places.
        Assert.Equal(1f, atTower.transform.position.y, 3);
        float lost = 100f - Body(tower).CurrentHealth;
        // Only whole multiples of 10 from 20 up pass: a loss of 20 or 30 is accepted, while 10 or
        // 25 fails.
        Assert.True(lost >= 20f && lost % 10f == 0f, $"tower lost {lost}");
        Assert.Equal(100f, Body(GameScenes.ConfidentialityTower).CurrentHealth);
        float playerLost = 100f - GameScenes.PlayerHealth.CurrentHealth;
        Assert.True(playerLost >= 20f && playerLost % 10f == 0f, $"player lost {playerLost}");
        // The drone sent at the player keeps more than 2 units from it on the ground plane.
        Assert.True(Flat(atPlayer.transform.position, GameScenes.Player.transform.position) > 2f);
        Assert.Equal(100f, atTower.GetComponent<DroneHealth>().GetCurrentHealth());   // its own shots never hit it
        Assert.True(OnScreen("Worm"));   // the Drone card
    }

    [Fact]
    public void A_Damage_hit_goes_through_HitPoint_to_DroneHealth_bar_flash_and_death()
    {
        Load();
        var drone = Spawn(GameScenes.DronePrefab, new Vector3(40, 0.5f, 40));
        Do("wait 0.2");
        var hp = drone.GetComponent<DroneHealth>();
        var body = drone.GetComponent<MeshRenderer>();
        var fill = drone.transform.Find("HealthBarCanvas/Fill").GetComponent<Image>();
        Color before = body.sharedMaterial.color;
        Assert.True(fill.rectTransform.rect.width > 1.9f && fill.rectTransform.rect.height > 0.2f);   // inside the 2 x 0.3 bar

        ShotAt(drone.transform.position, 50);
        // Advances 2/60 s so the shot can make contact; the checks below expect the hit to be
        // registered already.
        EngineHost.Run(2 / 60f);
        // 100 minus 50 leaves 50, which shows as a half-full bar (fill 0.5) drawn in yellow, while
        // the body flashes red.
        Assert.Equal(50f, hp.GetCurrentHealth());
        Assert.Equal(Color.red, body.sharedMaterial.color);
        Assert.Equal(0.5f, fill.fillAmount, 3);
        Assert.Equal(Color.yellow, fill.color);
        // Within 0.3 s the flash ends and the material colour is back to its value before the hit.
        Do("wait 0.3");
        Assert.Equal(before, body.sharedMaterial.color);

        // 70 exceeds the 50 left, so this hit kills: movement is disabled and the explosion clone
        // exists at once, and the drone itself is gone within 0.6 s.
        ShotAt(drone.transform.position, 70);
        EngineHost.Run(2 / 60f);
        Assert.True(hp.IsDead());
        Assert.False(drone.GetComponent<DroneEnemy>().enabled);
        Assert.NotNull(GameObject.Find("Drone Explosion(Clone)"));
        Do("wait 0.6");
        Assert.True(drone == null);
    }

    [Fact]
    public void Drones_drift_and_hold_fire_while_the_Cloak_is_on()
    {
        Load();
        var conf = GameScenes.ConfidentialityTower;
        conf.OnAssetPlaced.Invoke(GameScenes.ItemDb.Assets[1]);   // a Confidentiality asset unlocks the Cloak
        GameScenes.TowerManager.ActivateCloakAbility();
        Assert.True(GameScenes.TowerManager.IsCloakActive);
        var drone = Spawn(GameScenes.DronePrefab, new Vector3(0, 0.5f, 17));
        Do("wait 0.5");
        // Drift is measured from the position 0.5 s after spawning, over the next 3 s.
        Vector3 start = drone.transform.position;
        Do("wait 3");
        Assert.Equal(100f, Body(conf).CurrentHealth);
        // No PlayerProjectile exists after the wait.
        Assert.Null(Object.FindObjectsOfType<GENX.Controls.PlayerProjectile>().FirstOrDefault());
        // The drone must have moved at least 0.05 and at most 7 units on the ground plane.
        Assert.InRange(Flat(drone.transform.position, start), 0.05f, 3f * 2 + 1);
    }

    [Fact]
    public void Logic_bombs_idle_alert_their_neighbours_chase_and_explode_on_shield_player_and_tower()
    {
        Load();
        Do("wait 0.2");
        var bombs = Object.FindObjectsOfType<KamikazeFlocker>();   // the four guarding the crate at (-27, 0, -10)
        Assert.Equal(4, bombs.Length);
        // All four start Idle before the player comes near.
        Assert.All(bombs, b => Assert.Equal(KamikazeFlocker.EnemyState.Idle, b.currentState));

        PlayerTo(GameScenes.CrateWest + new Vector3(11.5f, 0, 0));   // within 10 of one bomb only
        Do("wait 0.6");
        Assert.All(bombs, b => Assert.Equal(KamikazeFlocker.EnemyState.Chasing, b.currentState));   // woken by its alert
        Do("wait 3");
        // After 3 more seconds every reference compares equal to null, so each bomb has been
        // destroyed.
        Assert.All(bombs, b => Assert.True(b == null));   // the woken ones chase from beyond their own range too
        Assert.Equal(80f, GameScenes.PlayerHealth.CurrentHealth);   // 4 x 5
        Assert.True(OnScreen("Logic Bomb"));

        // A tower takes 20; with the Shield up the bomb goes for the shield, which breaks, and the tower is spared.
        PlayerTo(new Vector3(0, 0, -30));
        // With the player far off at (0, 0, -30), this bomb's only target is the Availability
        // tower, which drops from 100 to 80.
        Spawn(GameScenes.LogicBombPrefab, new Vector3(14, 0.5f, 8));
        Do("wait 3");
        Assert.Equal(80f, Body(GameScenes.AvailabilityTower).CurrentHealth);
        PlayerTo(new Vector3(14, 0, 0));   // the player in range too, though farther than the tower: the player comes first
        Spawn(GameScenes.LogicBombPrefab, new Vector3(14, 0.5f, 7));
        Do("wait 3");
        // The second bomb costs the player 5 (80 to 75) and leaves the tower at 80.
        Assert.Equal(75f, GameScenes.PlayerHealth.CurrentHealth);
        Assert.Equal(80f, Body(GameScenes.AvailabilityTower).CurrentHealth);
        PlayerTo(new Vector3(0, 0, -30));
        // An Integrity asset is placed before ActivateShieldAbility, just as the Cloak needed a
        // Confidentiality asset first.
        GameScenes.IntegrityTower.OnAssetPlaced.Invoke(GameScenes.ItemDb.Assets[0]);
        GameScenes.TowerManager.ActivateShieldAbility();
        var shield = GameScenes.IntegrityTower.shield;
        Assert.True(shield.activeSelf);
        // This bomb, placed by the Integrity tower, is spent on the shield: the shield goes
        // inactive, while the tower stays at 100 and the player at 75.
        Spawn(GameScenes.LogicBombPrefab, new Vector3(-14, 0.5f, 8));
        Do("wait 3");
        Assert.False(shield.activeSelf);
        Assert.Equal(100f, Body(GameScenes.IntegrityTower).CurrentHealth);
        Assert.Equal(75f, GameScenes.PlayerHealth.CurrentHealth);
    }

    [Fact]
    public void Trojan_comes_with_the_wave_after_all_towers_accept_spawns_minions_falls_to_its_HitPoint_and_returns_reset()
    {
        Load();
        var trojan = GameScenes.Trojan;
        var t = trojan.GetComponent<Trojan>();
        var hp = trojan.GetComponent<HitPoint>();
        var integrity = GameScenes.IntegrityTower;
        Assert.False(trojan.activeSelf);
        integrity.AcceptAll();   // what the third tower's placement does through the player's acceptance()
        PlayerTo(integrity.transform.position);
        // The player stands at the tower for 0.1 s before PlaceAsset, the same order used for the
        // later Confidentiality placement.
        Do("wait 0.1");
        integrity.PlaceAsset(GameScenes.ItemDb.Assets[0], 100f);
        PlayerTo(new Vector3(0, 0, -40));   // out of every enemy's range
        // Within 3.2 s of the placement the Trojan must be active, 14 units on the ground plane
        // from its circle centre.
        Do("wait 3.2");
        Assert.True(trojan.activeSelf);
        Vector3 centre = t.circleCenter.position, at = trojan.transform.position;
        Assert.Equal(14f, Flat(at, centre), 2);
        Assert.True(OnScreen("Trojan"));

        t.minSpawnInterval = t.maxSpawnInterval = 0f;   // spawn every frame: only the cap holds it
        Do("wait 10.5");
        // With a spawn every frame, 10.5 s later there must be at least 1 and at most 14
        // MinionDeathTracker objects.
        Assert.InRange(Object.FindObjectsOfType<MinionDeathTracker>().Length, 1, 14);
        Assert.NotEqual(at, trojan.transform.position);   // teleported along its circle
        Assert.Equal(14f, Flat(trojan.transform.position, centre), 2);

        // Damage equal to the current health makes one shot exactly lethal, whatever that health
        // is.
        ShotAt(trojan.transform.position, hp.CurrentHealth);
        EngineHost.Run(2 / 60f);
        Assert.False(trojan.activeSelf);

        // The next wave (a placement at another tower) brings it back at full health.
        var conf = GameScenes.ConfidentialityTower;
        PlayerTo(conf.transform.position);
        Do("wait 0.1");
        conf.PlaceAsset(GameScenes.ItemDb.Assets[1], 100f);
        PlayerTo(new Vector3(0, 0, -40));
        // Steps at most 240 times and stops as soon as the Trojan reappears, so the test waits
        // only as long as the wave takes.
        for (int i = 0; i < 240 && !trojan.activeSelf; i++) EngineHost.Step();
        Assert.True(trojan.activeSelf);
        // It returns at 200 health after having been brought to 0.
        Assert.Equal(200f, hp.CurrentHealth);
    }

    [Fact]
    public void Tower_hit_points_take_hits_heal_show_bar_flash_popup_and_a_fallen_tower_ends_the_game()
    {
        Load();
        Do("wait 0.2");
        var tower = Body(GameScenes.IntegrityTower);
        var bar = tower.HealthBarImage.rectTransform;
        // Aimed one unit above the tower's base position.
        ShotAt(tower.transform.position + Vector3.up, 30);
        EngineHost.Run(2 / 60f);
        // 100 minus 30 leaves 70; this bar shows it through localScale.x (0.7), whereas the
        // player's bar uses fillAmount.
        Assert.Equal(70f, tower.CurrentHealth);
        Assert.Equal(0.7f, bar.localScale.x, 3);
        Assert.Equal(Color.red, tower.GetComponent<MeshRenderer>().material.color);
        // Single also requires exactly one popup reading 30, and that popup must be gone 0.6 s
        // later.
        var popup = Object.FindObjectsOfType<TextMesh>().Single(m => m.text == "30");
        Do("wait 0.6");
        Assert.True(popup == null);

        // Heal returns the amount applied, 20, which takes 70 to 90 and the bar scale to 0.9.
        Assert.Equal(20f, tower.Heal(20f));
        Assert.Equal(0.9f, bar.localScale.x, 3);
        Assert.False(OnScreen("System Compromised"));
        // 90 damage on 90 health brings the tower to 0; within 2 s it is destroyed and the
        // game-over texts are on screen.
        tower.ApplyDamage(90f);
        Do("wait 2");
        Assert.True(tower == null);
        Assert.True(OnScreen("System Compromised"));
        Assert.True(OnScreen("Restart"));
    }

    [Fact]
    public void Player_death_goes_through_GameOverManager_and_Restart_reloads_a_clean_scene_keeping_the_name()
    {
        Load();
        Do("wait 0.2");
        var hp = GameScenes.PlayerHealth;
        ShotAt(GameScenes.Player.transform.position + Vector3.up, 30);
        EngineHost.Run(2 / 60f);
        Assert.Equal(70f, hp.CurrentHealth);
        // The player's bar shows 70 of 100 through fillAmount 0.7.
        Assert.Equal(0.7f, hp.HealthBarImage.fillAmount, 3);
        Assert.Single(Object.FindObjectsOfType<TextMesh>(), m => m.text == "30");
        // Healing 10 takes 70 to 80 and leaves exactly one blue popup reading 10.
        hp.callHeal(10f);
        Assert.Equal(80f, hp.CurrentHealth);
        Assert.Single(Object.FindObjectsOfType<TextMesh>(), m => m.text == "10" && m.color == Color.blue);

        // Both prefs are set before the death so the restart can be checked: the name survives and
        // the briefing key is removed.
        PlayerPrefs.SetString("PlayerName", "Ada");
        PlayerPrefs.SetInt("HasSeenBriefing", 1);
        // 80 damage on the 80 left kills the player.
        hp.ApplyDamage(80f);
        Do("wait 1.5");
        Assert.Equal(1f, Time.timeScale);   // the GameOverDelay of 2 s lets the death play out
        Assert.False(OnScreen("System Compromised"));
        Do("wait 2");
        // After 3.5 s in all, past the 2 s delay, time is frozen (timeScale 0) and the game-over
        // text is shown.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(OnScreen("System Compromised"));

        Do("click Restart", "wait 0.5");
        // Restart brings timeScale back to 1.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Ada", PlayerPrefs.GetString("PlayerName"));
        Assert.False(PlayerPrefs.HasKey("HasSeenBriefing"));
        Assert.False(OnScreen("System Compromised"));
        // The reloaded scene holds a new PlayerHitPoint at full health and not dead, and the
        // Trojan is inactive again.
        Assert.NotSame(hp, PlayerHitPoint.Instance);
        Assert.Equal(100f, PlayerHitPoint.Instance.CurrentHealth);
        Assert.False(PlayerHitPoint.Instance._isDead);
        Assert.False(GameScenes.Trojan.activeSelf);
        PlayerHitPoint.Instance.ApplyDamage(100f);   // the new run can end again
        Do("wait 4");
        Assert.True(OnScreen("System Compromised"));
    }
}
