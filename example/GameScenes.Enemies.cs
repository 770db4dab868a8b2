// Enemies area of the game scene: the Drone and LogicBomb prefabs the usage points spawn, the "ETFX" projectile
// launcher the drones fire through, the Trojan (inactive until a wave after all towers accept), the Bomber (hidden
// until a wave starts), the towers' health bars, and the GameOverManager that the player's death goes through.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    public const int EnemyLayer = 8;   // the project's "Enemy" layer: the logic bombs hear each other's alerts on it
    public static GameObject DronePrefab, LogicBombPrefab, EnemyShotPrefab, Trojan;
    public static EpicToonFX.ETFXFireProjectile EnemyLauncher;
    public static BomberEnemy Bomber;
    public static GameOverManager GameOver;

    static partial void BuildEnemies()
    {
        // Effects: a short particle burst each that removes itself.
        var deathFx = EnemyFx("Drone Explosion");
        var boomFx = EnemyFx("Logic Bomb Explosion");
        var portFx = EnemyFx("Teleport Flash");

        // The drones' shot: a small trigger that flies along its forward, is removed on its first hit and carries the
        // Damage the launcher copies onto it.
        EnemyShotPrefab = EngineHost.Prefab(new GameObject("Drone Shot"));
        var shotCol = EnemyShotPrefab.AddComponent<SphereCollider>();
        shotCol.isTrigger = true;
        shotCol.radius = 0.2f;
        EnemyShotPrefab.AddComponent<GENX.Controls.PlayerProjectile>().Lifetime = 3f;
        EnemyBody(EnemyShotPrefab, new Color(1f, 0.3f, 0.1f));

        var etfx = new GameObject("ETFX Launcher") { tag = "ETFX" };
        EnemyLauncher = etfx.AddComponent<EpicToonFX.ETFXFireProjectile>();
        EnemyLauncher.projectiles = new[] { EnemyShotPrefab };

        // Drone: body collider of radius 0.6, the fire point 1.2 ahead of it so its own shots start clear of it.
        DronePrefab = EngineHost.Prefab(new GameObject("Drone"));
        DronePrefab.layer = EnemyLayer;
        DronePrefab.AddComponent<SphereCollider>().radius = 0.6f;
        var droneBody = EnemyBody(DronePrefab, new Color(0.5f, 0.2f, 0.8f));
        var drone = DronePrefab.AddComponent<DroneEnemy>();
        var droneHp = DronePrefab.AddComponent<DroneHealth>();
        DronePrefab.AddComponent<HitPoint>();
        SetSerialized(drone, "firePoint", Child("FirePoint", DronePrefab.transform, new Vector3(0, 0, 1.2f)).transform);
        drone.droneDamage = Child("Damage", DronePrefab.transform).AddComponent<Damage>();
        drone.bullet = 0;
        drone.prompter = true;
        SetSerialized(droneHp, "droneRenderer", droneBody);
        SetSerialized(droneHp, "deathEffect", deathFx);

        // Logic bomb: idles until a target is near, wakes its neighbours on the enemy layer, chases and explodes.
        LogicBombPrefab = EngineHost.Prefab(new GameObject("LogicBomb"));
        LogicBombPrefab.layer = EnemyLayer;
        LogicBombPrefab.AddComponent<SphereCollider>().radius = 0.4f;
        EnemyBody(LogicBombPrefab, new Color(0.9f, 0.1f, 0.1f));
        var bomb = LogicBombPrefab.AddComponent<KamikazeFlocker>();
        bomb.enemyLayer = 1 << EnemyLayer;
        bomb.explosionEffect = boomFx;
        bomb.kprompter = true;

        // Every usage point spawns these two on its waves; its tower shows its health on a bar above it.
        var points = Object.FindObjectsOfType<AssetUsagePoint>(true);
        foreach (var p in points)
        {
            p.DronePrefab = DronePrefab;
            p.LogicBombPrefab = LogicBombPrefab;
            if (p.hitPoint != null && p.hitPoint.HealthBarImage == null) p.hitPoint.HealthBarImage = TowerBar(p.hitPoint.transform);
        }
        // The crate is guarded by four logic bombs, set down again after each placement.
        if (CrateSystem != null) CrateSystem.LogicBomb = LogicBombPrefab;

        // Trojan: a scene object, inactive until a usage point starts a wave after all towers accept. It circles the
        // towers' centre at spawn distance and calls up drones and logic bombs.
        var centre = new GameObject("Trojan Arc Centre");
        Vector3 mid = Vector3.zero;
        foreach (var p in points) mid += p.transform.position / points.Length;
        centre.transform.position = mid;
        Trojan = new GameObject("Trojan");
        Trojan.transform.position = mid + new Vector3(0, 1.5f, 14f);
        Trojan.layer = EnemyLayer;
        Trojan.AddComponent<CapsuleCollider>().height = 3f;
        EnemyBody(Trojan, new Color(0.2f, 0.9f, 0.4f));
        var trojanHp = Trojan.AddComponent<HitPoint>();
        trojanHp.MaxHealth = 200f;
        trojanHp.FlashOnDamage = Trojan.AddComponent<FlashOnDamage>();
        var trojan = Trojan.AddComponent<global::Trojan>();
        trojan.circleCenter = centre.transform;
        trojan.circleRadius = 14f;
        trojan.teleportArcAngle = 360f;
        trojan.dronePrefab = DronePrefab;
        trojan.kamikazePrefab = LogicBombPrefab;
        trojan.teleportOutVFX = trojan.teleportInVFX = portFx;
        Trojan.SetActive(false);
        foreach (var p in points) p.TrojanEnemy = Trojan;

        // Bomber: hides itself at Start; each usage point's wave start calls ActivateBomber (the inspector's
        // OnWaveStarted wiring). Its reticle is a separate object kept on the ground under it. No bomb prefab: the
        // bomber deals its own damage to the usage points holding an asset.
        var reticle = new GameObject("Bomber Reticle");
        var reticlePs = reticle.AddComponent<ParticleSystem>();
        var bomberGo = new GameObject("Bomber");
        EnemyBody(bomberGo, new Color(0.3f, 0.3f, 0.35f));
        Bomber = bomberGo.AddComponent<BomberEnemy>();
        SetSerialized(Bomber, "reticleParticleSystem", reticlePs);
        SetSerialized(Bomber, "bombDropPoint", Child("BombDropPoint", bomberGo.transform, new Vector3(0, -1f, 0)).transform);
        SetSerialized(Bomber, "assetController", PlayerAssets);
        foreach (var p in points) p.OnWaveStarted.AddListener(_ => Bomber.ActivateBomber());

        // Game over: the player's death goes through it; GameUISystem subscribes its game-over card at Start.
        GameOver = new GameObject("GameOverManager").AddComponent<GameOverManager>();
        GameOver.Delay = 1f;
    }

    static MeshRenderer EnemyBody(GameObject go, Color color)
    {
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Standard")) { name = go.name, color = color };
        return r;
    }

    // A world-space bar above the tower; TowerHitPoint scales the fill's width (pivot on its left edge) with health.
    static Image TowerBar(Transform tower)
    {
        var canvas = Child("HealthBar", tower, new Vector3(0, 4f, 0));
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(2f, 0.3f);
        canvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        var fill = new GameObject("Fill", typeof(RectTransform));
        fill.transform.SetParent(canvas.transform, false);
        var rt = (RectTransform)fill.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.pivot = new Vector2(0f, 0.5f);
        var img = fill.AddComponent<Image>();
        img.color = Color.green;
        img.raycastTarget = false;
        return img;
    }

    static GameObject EnemyFx(string name)
    {
        var fx = EngineHost.Prefab(new GameObject(name));
        fx.AddComponent<ParticleSystem>();
        fx.AddComponent<DestroyByTime>().TimeToDestroy = 1.5f;
        return fx;
    }
}
