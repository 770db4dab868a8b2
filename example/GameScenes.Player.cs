// Player area of the game scene: the player (movement, asset hands, hit points, the two weapons' projectiles), the
// main camera rig (TopDownCamera + CameraShaker following the player), the tower ability HUD, mobile touch input and
// the on-screen joysticks, each placed as the saved scene holds it.
using GENX.Controls;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static PlayerController PlayerCtrl;
    /// <summary>
    /// Set up here with its player links. The World area fills in the asset references later.
    /// </summary>
    public static AssetController PlayerAssets;        // the World area sets AssetData, AssetHolder, Sonarfx, AssetNavigator
    public static PlayerHitPoint PlayerHealth;
    public static TopDownCamera CameraRig;             // the World area sets pntr (the navigation arrow) and ZoomTriggers
    public static CameraShaker Shaker;
    public static TowerAbilityHUD AbilityHUD;          // its buttons go to TowerGameManager.*AbilityButton
    /// <summary>
    /// Plain HUD labels created here; they don't catch clicks.
    /// </summary>
    public static Text ShieldStatusText, CloakStatusText, AvailabilityStatusText;   // for TowerGameManager
    public static MobileTouchInput TouchInput;
    public static Canvas JoystickCanvas;
    public static Joystick LeftJoystick, RightJoystick;

    static partial void BuildPlayer()
    {
        // ── The player ──
        Player = new GameObject("Player") { tag = "Player" };
        // The Model child holds the renderer and the Animator. That single Animator is handed to
        // both the movement and the hit-point components.
        var body = Child("Model", Player.transform);
        body.AddComponent<MeshRenderer>();
        var animator = body.AddComponent<Animator>();
        var cc = Player.AddComponent<CharacterController>();
        // With centre y 1 and height 2, the capsule reaches from the player's origin, y 0, up to y
        // 2, with a radius of 0.5.
        cc.center = new Vector3(0, 1, 0);
        cc.height = 2f;
        cc.radius = 0.5f;

        var mov = Player.AddComponent<MovCharController>();
        mov.PlayerAnimator = animator;
        mov.Controller = cc;

        var flash = Player.AddComponent<FlashOnDamage>();
        PlayerHealth = Player.AddComponent<PlayerHitPoint>();
        PlayerHealth.FlashOnDamage = flash;
        PlayerHealth.PlayerAnimator = animator;
        // A 90 by 90 ring anchored near the top-left of the HUD, at 0.06 and 0.9.
        var bar = new GameObject("Player Health", typeof(RectTransform));
        bar.transform.SetParent(HudCanvas.transform, false);
        var barRt = (RectTransform)bar.transform;
        barRt.anchorMin = barRt.anchorMax = new Vector2(0.06f, 0.9f);
        barRt.sizeDelta = new Vector2(90, 90);
        PlayerHealth.HealthBarImage = bar.AddComponent<Image>();
        PlayerHealth.HealthBarImage.sprite = BlankSprite("HealthRing");
        // The Filled type is what lets an Image's fillAmount take effect, showing less of the ring
        // as the value drops.
        PlayerHealth.HealthBarImage.type = Image.Type.Filled;
        PlayerHealth.HealthBarImage.raycastTarget = false;
        var popup = new GameObject("DamagePopup");
        Child("Label", popup.transform).AddComponent<TextMesh>();
        // A template with a TextMesh on a Label child, turned into a prefab and kept as the damage
        // popup.
        PlayerHealth.DamagePopupPrefab = EngineHost.Prefab(popup);

        PlayerCtrl = Player.AddComponent<PlayerController>();
        PlayerCtrl.MovCharController = mov;
        // Both weapons use the same template from Shot, differing only in trigger radius: 0.25 and
        // 0.4.
        PlayerCtrl.ProjectilePrefab = Shot("PlayerProjectile", 0.25f);
        PlayerCtrl.SecondProjectilePrefab = Shot("PlayerProjectile 2", 0.4f);   // the second weapon (key 2)

        PlayerAssets = Player.AddComponent<AssetController>();
        PlayerAssets.PlayerController = PlayerCtrl;
        // Held assets sit 1.2 up and 0.6 ahead of the player's origin.
        PlayerAssets.AssetPosition = Child("AssetPosition", Player.transform, new Vector3(0, 1.2f, 0.6f)).transform;
        PlayerAssets.AssetFX = Child("AssetFX", Player.transform, Vector3.up).AddComponent<ParticleSystem>();
        PlayerAssets.notificationText = "Press Z to scan for assets";
        PlayerAssets.UInotification = HudText("AssetNotification", new Vector2(0.5f, 0.8f));
        PlayerAssets.UInotification.raycastTarget = false;   // a label: clicks through it still shoot

        // ── The main camera rig ──
        var cam = MainCamera.gameObject;
        cam.transform.rotation = Quaternion.Euler(45, 0, 0);   // looking north, so TopDownCamera orbits south of the player
        Shaker = cam.AddComponent<CameraShaker>();
        CameraRig = cam.AddComponent<TopDownCamera>();
        // The camera follows the Player transform at distance 20 and angle 45. It receives the
        // shaker and the asset controller.
        CameraRig.Target = Player.transform;
        CameraRig.Distance = 20f;
        CameraRig.CameraAngle = 45f;
        CameraRig.ShakeProvider = Shaker;
        CameraRig.assetController = PlayerAssets;

        // ── Tower ability HUD: the three ability buttons (shown by TowerGameManager when ready) and status texts ──
        var hudGo = new GameObject("TowerAbilityHUD", typeof(RectTransform));
        hudGo.transform.SetParent(HudCanvas.transform, false);
        ((RectTransform)hudGo.transform).anchorMin = Vector2.zero;
        ((RectTransform)hudGo.transform).anchorMax = Vector2.one;
        AbilityHUD = hudGo.AddComponent<TowerAbilityHUD>();
        // The three buttons are spread across the bottom at x 0.38, 0.5 and 0.62, each 0.12 apart.
        AbilityHUD.ShieldButton = AbilityButton("ShieldAbilityButton", "Shield (Y)", 0.38f, hudGo.transform);
        AbilityHUD.CloakButton = AbilityButton("CloakAbilityButton", "Cloak (X)", 0.5f, hudGo.transform);
        // The asset controller gets the HUD before its third button exists. It holds the component
        // reference, whose AvailabilityButton is filled in on the next line.
        PlayerAssets.TowerAbility = AbilityHUD;
        AbilityHUD.AvailabilityButton = AbilityButton("AvailabilityAbilityButton", "Availability (B)", 0.62f, hudGo.transform);
        ShieldStatusText = HudText("ShieldStatus", new Vector2(0.88f, 0.3f));
        CloakStatusText = HudText("CloakStatus", new Vector2(0.88f, 0.26f));
        AvailabilityStatusText = HudText("AvailabilityStatus", new Vector2(0.88f, 0.22f));
        ShieldStatusText.raycastTarget = CloakStatusText.raycastTarget = AvailabilityStatusText.raycastTarget = false;

        // ── Mobile: touch input (creates the interaction pill) and the on-screen joysticks ──
        TouchInput = new GameObject("MobileTouchInput").AddComponent<MobileTouchInput>();
        var jc = new GameObject("Joystick Canvas", typeof(RectTransform));
        JoystickCanvas = jc.AddComponent<Canvas>();
        JoystickCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        jc.AddComponent<CanvasScaler>();
        jc.AddComponent<GraphicRaycaster>();
        // The two joysticks mirror each other at x 0.12 and 0.88, both at y 0.2.
        LeftJoystick = OnScreenJoystick("LeftJoystick", new Vector2(0.12f, 0.2f), jc.transform);
        RightJoystick = OnScreenJoystick("RightJoystick", new Vector2(0.88f, 0.2f), jc.transform);
        PlayerCtrl.JoystickControllerLeft = LeftJoystick;
        PlayerCtrl.JoystickControllerRight = RightJoystick;
        // The joysticks are always assigned to PlayerCtrl, but their canvas is active only when
        // Mobile is true.
        jc.SetActive(Mobile);
    }

    /// <summary>
    /// Builds a projectile template, a trigger sphere with Damage and PlayerProjectile, then
    /// returns it as a prefab through EngineHost.Prefab.
    /// </summary>
    static GameObject Shot(string name, float radius)
    {
        var shot = new GameObject(name);
        shot.AddComponent<MeshRenderer>();
        var col = shot.AddComponent<SphereCollider>();
        col.isTrigger = true;
        col.radius = radius;
        shot.AddComponent<Damage>();
        shot.AddComponent<PlayerProjectile>();
        return EngineHost.Prefab(shot);
    }

    /// <summary>
    /// A 200 by 70 button anchored at (x, 0.08) with a stretched, click-through label. It is
    /// returned hidden.
    /// </summary>
    static Button AbilityButton(string name, string label, float x, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = new Vector2(x, 0.08f);
        rt.sizeDelta = new Vector2(200, 70);
        go.AddComponent<Image>().sprite = BlankSprite(name);
        var b = go.AddComponent<Button>();
        var t = new GameObject("Label", typeof(RectTransform));
        t.transform.SetParent(go.transform, false);
        var trt = (RectTransform)t.transform;
        trt.anchorMin = Vector2.zero;
        trt.anchorMax = Vector2.one;
        var txt = t.AddComponent<Text>();
        txt.text = label;
        txt.raycastTarget = false;
        go.SetActive(false);   // TowerGameManager shows it once the ability is ready
        return b;
    }

    /// <summary>
    /// A 240 by 240 background with a 100 by 100 Handle child. The handle ignores raycasts, so
    /// touches land on the background image.
    /// </summary>
    static Joystick OnScreenJoystick(string name, Vector2 anchor, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = anchor;
        rt.sizeDelta = new Vector2(240, 240);
        go.AddComponent<Image>().sprite = BlankSprite(name);
        var handle = new GameObject("Handle", typeof(RectTransform));
        handle.transform.SetParent(go.transform, false);
        ((RectTransform)handle.transform).sizeDelta = new Vector2(100, 100);
        handle.AddComponent<Image>().raycastTarget = false;
        // The Joystick component goes on the background object, the one that receives the pointer.
        return go.AddComponent<Joystick>();
    }
}
