// World area of the game scene: the TowerGameManager and the three towers (usage points with their hit points,
// shields, cloaks and effects), the crate with its opener, spawn patches and boundary mesh, the twelve pooled pickups
// and the ItemDatabase they index, the navigation arrow and the sonar sphere with its ping; it hands the player's
// AssetController its world references and the three towers. The towers stand north of the player's start, each
// facing away from the others (its waves come on the arc ahead of it, out of the logic bombs' reach of the other
// towers); the crate sits on one of two small ground patches 54 m apart west and east (it moves at least 50 m after
// each placement, so it alternates).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static TowerGameManager TowerManager;
    public static AssetUsagePoint IntegrityTower, ConfidentialityTower, AvailabilityTower;
    public static Crate CrateSystem;                      // the Enemies area may set CrateSystem.LogicBomb
    public static CrateOpener CrateOpen;
    public static ItemDatabase ItemDb;
    public static AssetNavigationSystem Navigator;
    public static SonarSphereController Sonar;
    public static Text WaveText, TowerNotice;             // the towers' wave notices and the manager's notices

    public static readonly Vector3 CrateWest = new Vector3(-27, 0, -10), CrateEast = new Vector3(27, 0, -10);

    // The pool, in crate order: one asset per tower first (they build the towers), then the rest. Keys of the asset
    // modal in GameUISystem.
    static readonly (string key, string title, Asset.AssetType type)[] PoolAssets =
    {
        ("Crown", "Crown", Asset.AssetType.Intergrity),
        ("CrownJewel", "Crown Jewel", Asset.AssetType.Confidentiality),
        ("NetworkRouter", "Network Router", Asset.AssetType.Availability),
        ("AncientScrolls", "Ancient Scrolls", Asset.AssetType.Intergrity),
        ("SecretVault", "Secret Vault", Asset.AssetType.Confidentiality),
        ("DigitalWand", "Digital Wand", Asset.AssetType.Availability),
        ("TrustworthyMap", "Trustworthy Map", Asset.AssetType.Intergrity),
        ("PIIDataDrive", "PII Data Drive", Asset.AssetType.Confidentiality),
        ("RoyalCommunicationDevice", "Royal Communication Device", Asset.AssetType.Availability),
        ("Firewall", "Firewall", Asset.AssetType.Intergrity),
        ("Honeypot", "Honeypot", Asset.AssetType.Confidentiality),
        ("IDS", "IDS Sensor", Asset.AssetType.Availability),
    };

    static partial void BuildWorld()
    {
        PickupText = null;
        WaveText = HudText("WaveNotification", new Vector2(0.5f, 0.74f));
        TowerNotice = HudText("TowerNotification", new Vector2(0.5f, 0.68f));

        // ── Item database: the assets, each with its held/placed model and the pickup it leaves when dropped ──
        ItemDb = new GameObject("ItemDatabase").AddComponent<ItemDatabase>();
        for (int i = 0; i < PoolAssets.Length; i++)
        {
            var (key, title, type) = PoolAssets[i];
            var model = EngineHost.Prefab(new GameObject(key + " Model"));
            model.AddComponent<MeshRenderer>();
            ItemDb.Assets.Add(new Asset
            {
                ItemName = key, ItemId = i, AssetClass = type, ItemImage = BlankSprite(key),
                ItemPrefab = model, DropPrefab = EngineHost.Prefab(Pickup(key + " Pickup", i, title)),
                Description = title, MaxDurability = 100f, PrimaryValue = 10f,
            });
        }

        // ── The three towers and their manager ──
        IntegrityTower = Tower("Integrity Tower", Asset.AssetType.Intergrity, new Vector3(-8, 0, 8), -45f);
        ConfidentialityTower = Tower("Confidentiality Tower", Asset.AssetType.Confidentiality, new Vector3(0, 0, 12), 0f);
        AvailabilityTower = Tower("Availability Tower", Asset.AssetType.Availability, new Vector3(8, 0, 8), 45f);
        var gm = new GameObject("TowerGameManager");
        TowerManager = gm.AddComponent<TowerGameManager>();
        TowerManager.IntegrityTowerPoint = IntegrityTower;
        TowerManager.ConfidentialityTowerPoint = ConfidentialityTower;
        TowerManager.AvailabilityTowerPoint = AvailabilityTower;
        TowerManager.IntegrityTowerhitPoint = IntegrityTower.hitPoint;
        TowerManager.ConfidentialityTowerhitPoint = ConfidentialityTower.hitPoint;
        TowerManager.AvailabilityTowerhitPoint = AvailabilityTower.hitPoint;
        TowerManager.ShieldOnIntegrityTower = IntegrityTower.shield;
        TowerManager.ShieldOnConfidentialityTower = ConfidentialityTower.shield;
        TowerManager.ShieldOnAvailabilityTower = AvailabilityTower.shield;
        TowerManager.CloakOnIntegrityTower = IntegrityTower.cloak;
        TowerManager.CloakOnConfidentialityTower = ConfidentialityTower.cloak;
        TowerManager.CloakOnAvailabilityTower = AvailabilityTower.cloak;
        TowerManager.AvailabilityOnIntegrityTower = IntegrityTower.transform.Find("AvailabilityFX").gameObject;
        TowerManager.AvailabilityOnConfidentialityTower = ConfidentialityTower.transform.Find("AvailabilityFX").gameObject;
        TowerManager.AvailabilityOnAvailabilityTower = AvailabilityTower.transform.Find("AvailabilityFX").gameObject;
        foreach (var t in new[] { IntegrityTower, ConfidentialityTower, AvailabilityTower })
            TowerManager.CloakTargetRenderers.Add(t.hitPoint.GetComponent<Renderer>());
        TowerManager.ShieldStatusText = ShieldStatusText;
        TowerManager.CloakStatusText = CloakStatusText;
        TowerManager.AvailabilityStatusText = AvailabilityStatusText;
        TowerManager.GlobalNotification = TowerNotice;
        AbilityHUD.GameManager = TowerManager;
        TowerManager.ShieldAbilityButton = AbilityHUD.ShieldButton.gameObject;
        TowerManager.CloakAbilityButton = AbilityHUD.CloakButton.gameObject;
        TowerManager.AvailabilityAbilityButton = AbilityHUD.AvailabilityButton.gameObject;

        // ── The crate: opener, lid, prompt, the two spawn patches and the boundary mesh over them ──
        var crateGo = new GameObject("Crate");
        crateGo.transform.position = CrateWest;
        crateGo.AddComponent<MeshRenderer>();
        var lid = Child("Lid", crateGo.transform, new Vector3(0, 1f, 0));
        lid.AddComponent<MeshRenderer>();
        var spawnPoint = Child("AssetSpawnPoint", crateGo.transform, new Vector3(0, 0.5f, 0)).transform;
        var promptCanvas = Child("Prompt Canvas", crateGo.transform, new Vector3(0, 2f, 0));
        promptCanvas.AddComponent<RectTransform>();
        promptCanvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        var promptGo = new GameObject("Prompt", typeof(RectTransform));
        promptGo.transform.SetParent(promptCanvas.transform, false);
        ((RectTransform)promptGo.transform).sizeDelta = new Vector2(300, 40);
        var prompt = promptGo.AddComponent<Text>();
        promptGo.AddComponent<CanvasGroup>();
        CrateSystem = crateGo.AddComponent<Crate>();
        CrateSystem.crateSpawnPositions = new List<Transform> { new GameObject("Crate Spawn West").transform, new GameObject("Crate Spawn East").transform };
        CrateSystem.crateSpawnPositions[0].position = CrateWest;
        CrateSystem.crateSpawnPositions[1].position = CrateEast;
        CrateSystem.assetSpawnPosition = spawnPoint;
        var boundary = new GameObject("Crate Boundary");
        var mesh = new Mesh { name = "Crate Patches" };
        var verts = new List<Vector3>();
        foreach (var c in new[] { CrateWest, CrateEast })
            verts.AddRange(new[] { c + new Vector3(-1, 0, -1), c + new Vector3(1, 0, -1), c + new Vector3(1, 0, 1), c + new Vector3(-1, 0, 1) });
        mesh.vertices = verts.ToArray();
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 6, 5, 4, 7, 6 };
        CrateSystem.boundaryMesh = boundary.AddComponent<MeshFilter>();
        CrateSystem.boundaryMesh.mesh = mesh;
        CrateOpen = crateGo.AddComponent<CrateOpener>();
        CrateOpen.CrateSystem = CrateSystem;
        SetSerialized(CrateOpen, "lid", lid.transform);
        SetSerialized(CrateOpen, "rewardSpawnPoint", spawnPoint);
        SetSerialized(CrateOpen, "interactionText", prompt);
        SetSerialized(CrateOpen, "promptMessage", Mobile ? "Tap Open Crate" : Gamepad ? "Press A to Open Crate" : "Press E to Open Crate");

        // ── The pooled pickups the crate serves (tagged "Asset"; the crate gathers and hides them at Start) ──
        var pool = new GameObject("Asset Pool");
        for (int i = 0; i < PoolAssets.Length; i++)
        {
            var a = Pickup("Asset " + PoolAssets[i].key, i, PoolAssets[i].title);
            a.tag = "Asset";
            a.transform.SetParent(pool.transform, false);
        }

        // ── Navigation arrow (HUD) and the sonar sphere ──
        var navRoot = new GameObject("Navigator", typeof(RectTransform));
        navRoot.transform.SetParent(HudCanvas.transform, false);
        var navRt = (RectTransform)navRoot.transform;
        navRt.anchorMin = navRt.anchorMax = new Vector2(0.5f, 0.88f);
        var arrowGo = new GameObject("Arrow", typeof(RectTransform));
        arrowGo.transform.SetParent(navRoot.transform, false);
        ((RectTransform)arrowGo.transform).sizeDelta = new Vector2(80, 80);
        var arrow = arrowGo.AddComponent<Image>();
        arrow.sprite = BlankSprite("NavArrow");
        arrow.raycastTarget = false;
        var dist = new GameObject("Distance", typeof(RectTransform));
        dist.transform.SetParent(navRoot.transform, false);
        ((RectTransform)dist.transform).anchoredPosition = new Vector2(0, -60);
        ((RectTransform)dist.transform).sizeDelta = new Vector2(200, 40);
        Navigator = navRoot.AddComponent<AssetNavigationSystem>();
        Navigator.arrowImage = arrow;
        Navigator.distanceText = dist.AddComponent<Text>();
        Navigator.player = Player.transform;
        Navigator.crateOpener = CrateOpen;
        Navigator.towerPosition = ConfidentialityTower.transform;
        CrateSystem.navigationSystem = Navigator;

        var sonarGo = new GameObject("SonarSphere");
        sonarGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sonar")) { name = "Sonar" };
        Sonar = sonarGo.AddComponent<SonarSphereController>();
        SetSerialized(Sonar, "autoRepeat", false);
        Sonar.secondaryFX = Child("SonarRing", sonarGo.transform).AddComponent<ParticleSystem>();
        Sonar.sec = Child("SonarSparks", sonarGo.transform).AddComponent<ParticleSystem>();
        SetSerialized(Sonar, "audioSource", sonarGo.AddComponent<AudioSource>());
        SetSerialized(Sonar, "pingSound", BlankClip("Sonar Ping", 0.5f));

        // ── The player's asset controller gets its world; the camera its zoom trigger over the towers and the arrow ──
        PlayerAssets.AssetData = ItemDb;
        PlayerAssets.AssetHolder = CrateSystem;
        PlayerAssets.Sonarfx = Sonar;
        PlayerAssets.AssetNavigator = Navigator;
        PlayerAssets.canScan = true;   // the level starts ready to scan
        PlayerAssets.AssetUsagePoints.AddRange(new[] { IntegrityTower, ConfidentialityTower, AvailabilityTower });
        CameraRig.pntr = navRoot;
        CameraRig.ZoomTriggers = new[] { new ZoomTrigger { Name = "Towers", Position = new Vector3(0, 0, 10), Radius = 12f, TargetZoom = 10f, Enabled = false } };
    }

    // A tower: the usage point (trigger, tag "UsagePoint") with its body (TowerHitPoint, tag "Tower"), the shield
    // (tag "Shield", HitPoint), cloak and availability effects (inactive until the ability fires) and placement effect.
    static AssetUsagePoint Tower(string name, Asset.AssetType type, Vector3 position, float yaw)
    {
        var go = new GameObject(name) { tag = "UsagePoint" };
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);   // its waves come from the arc ahead of it
        var trigger = go.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 2.5f;
        var p = go.AddComponent<AssetUsagePoint>();
        p.AcceptedAssetTypes.Add(type);
        p.TowerAssetType = type;
        p.PlacementPosition = Child("PlacementPosition", go.transform, new Vector3(0, 3.5f, 0)).transform;
        p.UsagePrompt = Mobile ? "Tap Place Asset" : Gamepad ? "Press A to place the asset" : "Press R to place the asset";
        p.AvailableIndicator = Child("AvailableIndicator", go.transform, new Vector3(0, 0.1f, 0));
        p.OccupiedIndicator = Child("OccupiedIndicator", go.transform, new Vector3(0, 0.1f, 0));
        p.placementEffect = Child("PlacementEffect", go.transform, new Vector3(0, 3.5f, 0)).AddComponent<ParticleSystem>();
        p.placementEffectGradientB.SetKeys(new[] { new GradientColorKey(Color.cyan, 0f), new GradientColorKey(Color.blue, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        p.placementEffectGradientR.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        p.UInotification = WaveText;

        var body = Child("Tower", go.transform);
        body.tag = "Tower";
        body.AddComponent<MeshRenderer>();
        var box = body.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1.5f, 0);
        box.size = new Vector3(1.5f, 3f, 1.5f);
        p.hitPoint = body.AddComponent<TowerHitPoint>();
        p.hitPoint.FlashOnDamage = body.AddComponent<FlashOnDamage>();
        var popup = new GameObject(name + " Damage Popup");
        Child("Label", popup.transform).AddComponent<TextMesh>();
        p.hitPoint.DamagePopupPrefab = EngineHost.Prefab(popup);

        p.shield = Child("Shield", go.transform, new Vector3(0, 1.5f, 0));
        p.shield.tag = "Shield";
        p.shield.AddComponent<SphereCollider>().radius = 3f;
        p.shield.AddComponent<MeshRenderer>();
        p.shield.AddComponent<HitPoint>();
        p.shield.SetActive(false);
        p.cloak = Child("Cloak", go.transform, new Vector3(0, 1.5f, 0));
        p.cloak.AddComponent<ParticleSystem>();
        p.cloak.SetActive(false);
        var avail = Child("AvailabilityFX", go.transform, new Vector3(0, 1.5f, 0));
        avail.AddComponent<ParticleSystem>();
        avail.SetActive(false);
        return p;
    }

    // A pickup in the world: the Assets component (index into the ItemDatabase), its trigger and highlight.
    static GameObject Pickup(string name, int index, string title)
    {
        var go = new GameObject(name);
        go.AddComponent<MeshRenderer>();
        var col = go.AddComponent<SphereCollider>();
        col.isTrigger = true;
        col.radius = 2.5f;
        var a = go.AddComponent<Assets>();
        a.AssetIndex = index;
        a.Database = ItemDb;
        a.PickupRadius = 2.5f;
        a.PickupPrompt = "Press K to pick up " + title;
        a.showAssetOnPlayer = true;
        a.HighlightEffect = Child("Highlight", go.transform);
        a.HighlightEffect.AddComponent<ParticleSystem>();
        a.text = PickupText ??= HudText("PickupPrompt", new Vector2(0.5f, 0.62f));
        return go;
    }

    static Text PickupText;
}
