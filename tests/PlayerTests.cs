using System.Globalization;
using System.Linq;
using GENX.Controls;
using UnityEngine;
using Xunit;

// Jobs 11-14: the player moves, jumps and shoots; tower abilities; the top-down camera; the mobile interaction pill.
public class PlayerTests : GameTest
{
    static Transform P => GameScenes.Player.transform;
    static Transform Cam => GameScenes.MainCamera.transform;
    static Vector3 Ahead => Flat(Cam.forward);   // "up" on the screen, on the ground
    static Vector3 Right => Flat(Cam.right);

    static Vector3 Flat(Vector3 v) { v.y = 0; return v.normalized; }

    // Moves along the screen direction given by what the step does to the player.
    static float Along(Vector3 dir, System.Action step)
    {
        Vector3 start = P.position;
        step();
        return Vector3.Dot(P.position - start, dir);
    }

    static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

    [Fact]
    public void Player_walks_with_WASD_the_left_stick_and_the_left_joystick()
    {
        Load();
        Do("wait 1");
        Assert.True(Along(Ahead, () => Do("hold W 0.5")) > 2f);
        Assert.True(Along(-Right, () => Do("hold A 0.5")) > 2f);

        Load(gamepad: true);
        Do("wait 1");
        Assert.True(Along(Right, () => Do("axis Horizontal 1", "wait 0.5", "axis Horizontal 0")) > 2f);

        Load(mobile: true);
        Do("wait 1");
        Assert.True(Along(Ahead, () => Do("drag LeftJoystick 0 120", "wait 0.5")) > 2f);
        Assert.True(Along(Ahead, () => Do("drag LeftJoystick 0 0", "wait 0.5")) < 0.01f);  // released
    }

    [Fact]
    public void Player_jumps_and_double_jumps_with_Space_or_pad_A_and_lands()
    {
        Load(gamepad: true);
        Do("wait 0.5", "press Space");
        float first = P.position.y;
        Assert.True(first > 0.1f);
        Do("wait 0.2");
        float peak = P.position.y;
        Do("press JoystickButton0", "wait 0.25");   // the mid-air jump
        Assert.True(P.position.y > peak);
        Do("press Space", "wait 0.1");               // no third jump
        Do("wait 2");
        Assert.Equal(0f, P.position.y, 2);
        Assert.True(GameScenes.PlayerCtrl.MovCharController.IsGrounded);
        Do("press JoystickButton0");
        Assert.True(P.position.y > 0.1f);
    }

    // A target with the game's HitPoint, as the Trojan or a tower shield carries it.
    static HitPoint Target(Vector3 at)
    {
        var go = new GameObject("Target");
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1.5f);
        return go.AddComponent<HitPoint>();
    }

    [Fact]
    public void A_click_shoots_the_current_weapon_toward_the_cursor_and_the_shot_s_Damage_hits_the_target()
    {
        Load();
        Do("wait 1");
        var target = Target(P.position + Ahead * 6f + Vector3.up);
        Vector3 s = GameScenes.MainCamera.WorldToScreenPoint(target.transform.position);
        Do($"tap {F(s.x)} {F(s.y)}");
        var shot = Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None).Single();
        Assert.Equal(GameScenes.PlayerCtrl.ProjectileDamage, shot.GetComponent<Damage>().DamagePower);
        Do("wait 0.5");
        Assert.Equal(90f, target.CurrentHealth);
        Assert.Empty(Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None));   // spent on the hit

        // Key 2 switches to the second weapon's shot and damage, key 1 brings the first back.
        foreach (var (key, shotName, health) in new[] { ("Alpha2", "PlayerProjectile 2(Clone)", 65f), ("Alpha1", "PlayerProjectile(Clone)", 55f) })
        {
            Do($"press {key}", $"tap {F(s.x)} {F(s.y)}");
            Assert.Equal(shotName, Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None).Single().name);
            Do("wait 0.5");
            Assert.Equal(health, target.CurrentHealth);
        }

        // A click on a HUD button is not a shot.
        GameScenes.AbilityHUD.ShieldButton.gameObject.SetActive(true);
        Do("click Shield (Y)");
        Assert.Empty(Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None));
    }

    [Fact]
    public void Right_stick_aims_and_RT_fires_a_stream_of_shots()
    {
        Load(gamepad: true);
        Do("wait 1");
        var target = Target(P.position + Right * 8f + Vector3.up);
        Do("axis RightStickHorizontal 1", "wait 0.3");
        Assert.Empty(Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None));   // aiming only
        Assert.True(Vector3.Dot(P.forward, Right) > 0.99f);
        Do("axis RightTrigger 1", "wait 0.45", "axis RightTrigger 0", "wait 1");
        Assert.True(target.CurrentHealth <= 70f);   // two or more shots at FireInterval 0.25
    }

    // Where the camera sits around the player, in degrees (0 = north of it, 90 = east).
    static float Orbit => Mathf.Atan2(Cam.position.x - P.position.x, Cam.position.z - P.position.z) * Mathf.Rad2Deg;

    [Fact]
    public void Camera_follows_the_player_and_Q_E_or_LB_RB_rotate_around_it_snapping_to_quarter_turns()
    {
        Load(gamepad: true);
        Do("wait 0.1");
        Assert.True(Ahead.z > 0.99f);                  // placed looking north, it stays so: no swing round the player
        Do("wait 1", "hold D 1", "wait 2");
        Assert.Equal(P.position.x, Cam.position.x, 1);
        Assert.Equal(180f, Mathf.Abs(Orbit), 1);

        Do("hold E 0.95", "wait 2");                    // about 86 degrees, snapped to the quarter turn
        Assert.Equal(-90f, Orbit, 1);
        Assert.Equal(P.position.z, Cam.position.z, 2);
        Do("hold JoystickButton4 0.5", "wait 2");      // LB: 45 degrees back, too far from a quarter turn to snap
        Assert.Equal(-135f, Orbit, 0);
        Do("hold JoystickButton5 0.5", "wait 2");
        Assert.Equal(-90f, Orbit, 0);
        // Walking is camera-relative: W now goes toward the screen's top, which is east.
        Assert.True(Along(Vector3.right, () => Do("hold W 0.5")) > 2f);
    }

    [Fact]
    public void Scroll_plus_minus_and_DPad_zoom_within_the_limits_and_a_zoom_trigger_takes_over()
    {
        Load(gamepad: true);
        var cam = GameScenes.MainCamera;
        var rig = GameScenes.CameraRig;
        Do("wait 1");
        Assert.Equal(rig.OrthographicSize, cam.orthographicSize, 2);
        Do("scroll 5", "wait 1");                       // 5 notches in: 0.5 x ZoomSpeed 2
        Assert.Equal(rig.OrthographicSize - 1f, cam.orthographicSize, 1);
        Do("hold Minus 10", "wait 1");
        Assert.Equal(rig.MaxZoom, cam.orthographicSize, 1);
        Do("hold Equals 1", "wait 1");
        Assert.Equal(rig.MaxZoom - 2f, cam.orthographicSize, 1);
        Do("axis DPadVertical 1", "wait 6", "axis DPadVertical 0", "wait 1");
        Assert.Equal(rig.MinZoom, cam.orthographicSize, 1);

        // Inside a trigger its zoom wins; leaving it returns to the player's zoom.
        rig.ZoomTriggers = new[] { new ZoomTrigger { Name = "Tower", Position = P.position + Vector3.right * 2, Radius = 5, TargetZoom = 12, UseSmoothFalloff = false } };
        Do("wait 1");
        Assert.Equal(12f, cam.orthographicSize, 1);
        Do("hold A 1", "wait 1");
        Assert.Equal(rig.MinZoom, cam.orthographicSize, 1);

        // A size set from code stays.
        rig.SetOrthographicSize(6f);
        Do("wait 1");
        Assert.Equal(6f, cam.orthographicSize, 2);
    }

    [Fact]
    public void On_mobile_thumbs_on_both_sticks_leave_the_zoom_trigger_working()
    {
        Load(mobile: true);
        var rig = GameScenes.CameraRig;
        rig.ZoomTriggers = new[] { new ZoomTrigger { Name = "Tower", Position = P.position, Radius = 5, TargetZoom = 12, UseSmoothFalloff = false } };
        Vector2 Centre(Joystick j) => RectTransformUtility.WorldToScreenPoint(null, j.transform.position);
        InputDevice.SetTouches(new Touch { fingerId = 0, position = Centre(GameScenes.LeftJoystick), phase = TouchPhase.Began },
                               new Touch { fingerId = 1, position = Centre(GameScenes.RightJoystick), phase = TouchPhase.Began });
        Do("wait 1");
        Assert.Equal(12f, GameScenes.MainCamera.orthographicSize, 1);
    }

    [Fact]
    public void An_obstructed_player_makes_the_camera_turn_a_quarter_away_from_the_blocker()
    {
        Load();
        Do("wait 2");
        Assert.Equal(180f, Mathf.Abs(Orbit), 1);
        var wall = new GameObject("Wall");
        wall.transform.position = (Cam.position + P.position) * 0.5f;
        wall.AddComponent<BoxCollider>().size = new Vector3(8, 8, 1);
        Do("wait 0.5");
        Assert.True(GameScenes.CameraRig.IsPlayerObstructed());
        Do("wait 4");
        Assert.InRange(Orbit, -170f, -100f);            // AutoRotationDirection 1: clockwise, as E, until clear
        Assert.False(GameScenes.CameraRig.IsPlayerObstructed());

        // Hidden from every side (a roof): an attempt ends after a quarter turn and the camera waits there.
        Load();
        GameScenes.CameraRig.ObstructionDelayTime = 2f;
        Do("wait 2");
        var roof = new GameObject("Roof");
        roof.transform.position = P.position + Vector3.up * 4f;
        roof.AddComponent<BoxCollider>().size = new Vector3(12, 1, 12);
        Do("wait 5.5");                                 // 2 s delay, a quarter turn at 45 degrees/s, then waiting
        Assert.True(GameScenes.CameraRig.IsPlayerObstructed());
        Assert.Equal(-90f, Orbit, 0);
    }

    [Fact]
    public void CameraShaker_offsets_the_camera_and_fades_back_to_rest()
    {
        Load();
        Do("wait 2");
        var shaker = GameScenes.Shaker;
        Assert.Same(shaker, CameraShaker.Instance);
        shaker.Shake(CameraShaker.ShakePreset.Heavy);   // 0.45 s at 0.28, fading
        float early = 0f, late = 0f;
        for (int i = 0; i < 24; i++)
        {
            EngineHost.Step();
            Assert.Equal(0f, shaker.CurrentPositionOffset.z);   // ShakeZ is off
            float m = shaker.CurrentPositionOffset.magnitude;
            if (i < 8) early = Mathf.Max(early, m); else late = Mathf.Max(late, m);
        }
        Assert.True(early > 0.02f);
        Assert.True(late < early);
        Do("wait 0.3");
        Assert.Equal(Vector3.zero, shaker.CurrentPositionOffset);
        Assert.Equal(Vector3.zero, shaker.CurrentRotationOffset);
    }

    // Carries the asset of the index to the tower and places it with R, as the player does after a pickup.
    void PlaceAt(AssetUsagePoint tower, int asset, string key = "press R")
    {
        Assert.True(GameScenes.PlayerAssets.AddAssetWithDurability(asset, 100f, true));
        P.position = Vector3.back * 5f;                 // out of every tower's range first, as on foot
        Do("wait 0.1");
        P.position = tower.transform.position + Vector3.back * 2f;
        Do("wait 0.2", key, "wait 0.5");
        Assert.Contains(GameScenes.ItemDb.Assets[asset], tower.AcceptedAssets);
    }

    [Fact]
    public void Once_a_tower_is_built_Y_X_B_keys_pad_buttons_and_ability_buttons_fire_its_ability_for_its_duration_then_cool_down()
    {
        Load(gamepad: true);
        var gm = GameScenes.TowerManager;
        var hud = GameScenes.AbilityHUD;
        gm.ShieldCooldown = 2f;
        Assert.False(hud.enabled);
        Assert.True(OnScreen("Shield: Locked"));

        PlaceAt(GameScenes.IntegrityTower, 0);          // Crown: the right (Integrity) asset adds 5 s
        Assert.True(hud.enabled);
        Assert.True(OnScreen("Shield: Ready (15s)"));
        Assert.True(OnScreen("Shield (Y)"));
        Do("press X");                                  // Cloak is still locked
        Assert.False(gm.IsCloakActive);
        Do("press Y");
        Assert.True(gm.IsShieldActive);
        Assert.True(GameScenes.IntegrityTower.shield.activeSelf);
        Assert.True(OnScreen("Shield: ACTIVE (15s)"));
        Assert.False(OnScreen("Shield (Y)"));
        Do("wait 15");
        Assert.False(gm.IsShieldActive);
        Assert.False(GameScenes.IntegrityTower.shield.activeSelf);
        Assert.True(OnScreen("Shield: Cooldown (2s)"));
        Do("press JoystickButton3");                    // pad Y: ignored while cooling down
        Assert.False(gm.IsShieldActive);
        Do("wait 2");
        Assert.True(OnScreen("Shield ability ready!"));
        Do("press JoystickButton3");
        Assert.True(gm.IsShieldActive);

        // Cloak (pad X) hides the towers and dazes the logic bombs; Availability fires from its button.
        PlaceAt(GameScenes.ConfidentialityTower, 4, "press JoystickButton0");   // Secret Vault, placed with pad A
        PlaceAt(GameScenes.AvailabilityTower, 2);       // Network Router
        Assert.True(OnScreen("Availability: Ready (15s)"));
        Do("press JoystickButton2");
        Assert.True(gm.IsCloakActive);
        Assert.False(GameScenes.ConfidentialityTower.hitPoint.GetComponent<Renderer>().enabled);
        var bombs = Object.FindObjectsByType<KamikazeFlocker>(FindObjectsSortMode.None);
        Assert.NotEmpty(bombs);
        Assert.All(bombs, b => Assert.Equal(KamikazeFlocker.EnemyState.Dazed, b.currentState));
        Do("click Availability (B)");
        Assert.True(gm.IsAvailabilityActive);
        Assert.True(OnScreen("Availability: ACTIVE (15s)"));
        gm.ResetState();                                // a reset during the Cloak shows the towers again
        Assert.True(GameScenes.ConfidentialityTower.hitPoint.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void On_mobile_the_pill_offers_scan_open_crate_pick_up_and_place_and_tap_or_pad_A_runs_it_without_jumping()
    {
        Load(mobile: true, gamepad: true);
        Assert.NotNull(MobileInteractionButton.Instance);
        Assert.True(OnScreen("Scan for Assets"));
        Do("press JoystickButton0");                    // pad A presses the pill, and does not jump
        Assert.Equal(0f, P.position.y, 2);
        Assert.False(GameScenes.PlayerAssets.canScan);
        Assert.False(OnScreen("Scan for Assets"));

        P.position = GameScenes.CrateOpen.transform.position + Vector3.back * 2f;
        Do("wait 0.5");
        Assert.True(OnScreen("Open Crate"));
        Do("click Open Crate", "wait 4");
        Assert.True(OnScreen("Pick Up Crown"));
        Do("click Pick Up Crown", "wait 0.5");
        Assert.True(GameScenes.PlayerAssets.IsCarryingAsset);
        if (OnScreen("Continue")) Do("click Continue", "wait 0.5");   // the asset modal

        P.position = GameScenes.IntegrityTower.transform.position + Vector3.back * 2f;
        Do("wait 0.5");
        Assert.True(OnScreen("Place Asset"));
        Do("click Place Asset", "wait 0.5");
        Assert.Equal("Crown", GameScenes.IntegrityTower.GetPlacedAsset().ItemName);
        Assert.False(GameScenes.PlayerAssets.IsCarryingAsset);

        Load();                                          // desktop: no pill
        Assert.True(MobileInteractionButton.Instance == null);
    }

    [Fact]
    public void Shots_pass_through_trigger_zones_but_stop_at_solid_colliders()
    {
        Load();
        Do("wait 1");
        var target = Target(P.position + Ahead * 8f + Vector3.up);
        var zone = new GameObject("Range").AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 1.5f;
        zone.transform.position = P.position + Ahead * 4f + Vector3.up;
        Vector3 s = GameScenes.MainCamera.WorldToScreenPoint(target.transform.position);
        Do($"tap {F(s.x)} {F(s.y)}", "wait 1");
        Assert.Equal(90f, target.CurrentHealth);

        zone.isTrigger = false;                          // now a wall
        Do($"tap {F(s.x)} {F(s.y)}", "wait 1");
        Assert.Equal(90f, target.CurrentHealth);
        Assert.Empty(Object.FindObjectsByType<PlayerProjectile>(FindObjectsSortMode.None));
    }

    [Fact]
    public void Availability_halves_the_running_cooldowns_of_shield_and_cloak()
    {
        Load(gamepad: true);
        var gm = GameScenes.TowerManager;
        gm.ShieldCooldown = 20f;
        PlaceAt(GameScenes.IntegrityTower, 0);
        PlaceAt(GameScenes.AvailabilityTower, 2);
        Do("press Y", "wait 15.2");
        Assert.False(gm.IsShieldActive);
        Assert.InRange(gm.ShieldCooldownRemaining, 19f, 20f);
        Do("press B");
        Assert.True(gm.IsAvailabilityActive);
        Assert.InRange(gm.ShieldCooldownRemaining, 9.5f, 10f);
        Do("wait 10");
        Assert.Equal(0f, gm.ShieldCooldownRemaining);
        Assert.True(OnScreen("Shield: Ready (15s)"));
    }
}
