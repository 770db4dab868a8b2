using UnityEngine;
using UnityEngine.EventSystems;
using GENX.Controls;

/// <summary>
/// Reads the player's input each frame and hands it on: walking and jumping to MovCharController,
/// the asset keys to AssetController (through the Get*Value methods), and aiming and shooting here.
///
///   Move    WASD / arrows, left stick, left on-screen joystick (camera-relative)
///   Jump    Space, or pad A unless the mobile interaction pill is visible
///   Shoot   hold the left mouse button off the UI (aim at the cursor; not on mobile), right stick + RT,
///           or drag the right on-screen joystick
///   Asset   R places (pad A), Z scans (pad A), G drops
///   Weapon  1 / 2 switch to the first / second weapon (the weapon-switch tip)
/// </summary>
public class PlayerController : MonoBehaviour
{
    [Header("Components")]
    [Tooltip("The player's movement component; found on this object when left empty.")]
    public MovCharController MovCharController;
    [Tooltip("On-screen joystick that moves the player (mobile).")]
    public Joystick JoystickControllerLeft;
    [Tooltip("On-screen joystick that aims and fires (mobile).")]
    public Joystick JoystickControllerRight;

    /// <summary>Set by MobileUIOverride. On mobile the mouse does not shoot (taps belong to the UI).</summary>
    [HideInInspector] public bool IsMobile;

    [Header("Asset Keys")]
    public KeyCode UseAssetKey = KeyCode.R;
    public KeyCode ScanForAssetsKey = KeyCode.Z;
    public KeyCode DropAssetKey = KeyCode.G;

    [Header("Shooting")]
    [Tooltip("First weapon's projectile prefab; it is given a Damage on its root if it has none.")]
    public GameObject ProjectilePrefab;
    [Tooltip("Second weapon's projectile prefab and damage (key 2).")]
    public GameObject SecondProjectilePrefab;
    public float SecondProjectileDamage = 25f;
    [Tooltip("0 = first weapon, 1 = second")]
    public int CurrentWeapon;
    [Tooltip("Where shots leave the player. When empty they start MuzzleDistance ahead at MuzzleHeight.")]
    public Transform FirePoint;
    public float MuzzleDistance = 1.2f;
    public float MuzzleHeight = 1f;
    public float ProjectileSpeed = 20f;
    public float ProjectileDamage = 10f;
    public float ProjectileLifetime = 3f;
    [Tooltip("Seconds between shots while fire is held")]
    public float FireInterval = 0.25f;
    [Tooltip("Right on-screen joystick deflection that aims and fires")]
    public float JoystickFireThreshold = 0.3f;

    private PlayerHitPoint _hitPoint;
    private float _nextFireTime;

    void Awake()
    {
        if (MovCharController == null) MovCharController = GetComponent<MovCharController>();
        _hitPoint = GetComponent<PlayerHitPoint>();
    }

    // ── Asset input, read by AssetController every frame ────────────────────

    // Pad A counts only off mobile: on mobile MobileTouchInput routes A to the interaction pill,
    // which runs the same action.
    private static bool PadInteract => MobileInteractionButton.Instance == null && GamepadInput.InteractDown();

    public bool GetUseAssetValue()      => !GamepadInput.UIBlocking && (Input.GetKeyDown(UseAssetKey) || PadInteract);
    public bool GetScanForAssetsValue() => !GamepadInput.UIBlocking && (Input.GetKeyDown(ScanForAssetsKey) || PadInteract);
    public bool GetDropAssetValue()     => !GamepadInput.UIBlocking && Input.GetKeyDown(DropAssetKey);

    // ── Movement, aiming, shooting ──────────────────────────────────────────

    void Update()
    {
        if (_hitPoint != null && _hitPoint._isDead) return;

        if (Input.GetKeyDown(KeyCode.Alpha1)) CurrentWeapon = 0;
        if (Input.GetKeyDown(KeyCode.Alpha2)) CurrentWeapon = 1;

        Vector3 move = CameraRelative(MoveInput());
        bool jump = Input.GetKeyDown(KeyCode.Space)
                    || (GamepadInput.InteractDown() && !MobileInteractionButton.IsVisible);

        bool fire = AimInput(out Vector3 aim);
        if (MovCharController != null) MovCharController.Tick(move, jump, aim == Vector3.zero);

        if (aim != Vector3.zero) transform.rotation = Quaternion.LookRotation(aim);
        if (fire && !GamepadInput.UIBlocking && Time.time >= _nextFireTime)
        {
            _nextFireTime = Time.time + FireInterval;
            Fire(aim != Vector3.zero ? aim : Flat(transform.forward));
        }
    }

    /// <summary>The strongest of keyboard, left stick and left joystick, at most length 1.</summary>
    private Vector2 MoveInput()
    {
        Vector2 v = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        Vector2 pad = GamepadInput.LeftStick();
        if (pad.sqrMagnitude > v.sqrMagnitude) v = pad;
        if (JoystickControllerLeft != null)
        {
            Vector2 js = new Vector2(JoystickControllerLeft.Horizontal, JoystickControllerLeft.Vertical);
            if (js.sqrMagnitude > v.sqrMagnitude) v = js;
        }
        return Vector2.ClampMagnitude(v, 1f);
    }

    /// <summary>
    /// Aim direction on the ground (zero when not aiming) and whether to fire: right stick aims
    /// and RT fires; the right joystick aims and fires when dragged; off mobile, holding the left
    /// mouse button aims at the cursor and fires.
    /// </summary>
    private bool AimInput(out Vector3 aim)
    {
        aim = Vector3.zero;
        Vector2 stick = GamepadInput.RightStick();
        if (stick != Vector2.zero || GamepadInput.FireHeld())
        {
            aim = CameraRelative(stick.normalized);
            return GamepadInput.FireHeld();
        }
        if (JoystickControllerRight != null)
        {
            Vector2 js = new Vector2(JoystickControllerRight.Horizontal, JoystickControllerRight.Vertical);
            if (js.magnitude > JoystickFireThreshold) { aim = CameraRelative(js.normalized); return true; }
        }
        // A click on the UI (pause button, ability buttons, toasts) is not a shot.
        bool overUI = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        if (!IsMobile && Input.GetMouseButton(0) && !overUI)
        {
            // The cursor's ray meets the plane the shots fly in; the aim is toward that point.
            Camera cam = Camera.main;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                float h = MuzzleOrigin(Vector3.zero).y;
                if (ray.direction.y < -1e-4f)
                    aim = Flat(ray.origin + ray.direction * ((h - ray.origin.y) / ray.direction.y) - transform.position);
            }
            return true;
        }
        return false;
    }

    /// <summary>Screen-style input (x right, y up) to a world direction seen from the main camera.</summary>
    private static Vector3 CameraRelative(Vector2 input)
    {
        if (input == Vector2.zero) return Vector3.zero;
        Camera cam = Camera.main;
        if (cam == null) return new Vector3(input.x, 0f, input.y);
        Vector3 right = Flat(cam.transform.right);
        Vector3 fwd   = Flat(cam.transform.forward);
        // Looking straight down, the camera's up is the screen's up on the ground.
        if (fwd == Vector3.zero) fwd = Flat(cam.transform.up);
        return right * input.x + fwd * input.y;
    }

    private static Vector3 Flat(Vector3 v)
    {
        v.y = 0f;
        return v.sqrMagnitude > 1e-6f ? v.normalized : Vector3.zero;
    }

    private Vector3 MuzzleOrigin(Vector3 dir)
    {
        return FirePoint != null ? FirePoint.position : transform.position + Vector3.up * MuzzleHeight + dir * MuzzleDistance;
    }

    /// <summary>Spawns one projectile of the current weapon flying along dir, carrying its damage in its Damage.</summary>
    private void Fire(Vector3 dir)
    {
        bool second = CurrentWeapon == 1;
        GameObject prefab = second ? SecondProjectilePrefab : ProjectilePrefab;
        if (prefab == null || dir == Vector3.zero) return;
        Vector3 origin = MuzzleOrigin(dir);

        GameObject shot = Instantiate(prefab, origin, Quaternion.LookRotation(dir));
        shot.SetActive(true);

        Damage damage = shot.GetComponent<Damage>();
        if (damage == null) damage = shot.AddComponent<Damage>();
        damage.DamagePower = second ? SecondProjectileDamage : ProjectileDamage;

        // Without a collider the shot could not touch anything; a small trigger sphere is enough.
        if (shot.GetComponent<Collider>() == null)
        {
            SphereCollider col = shot.AddComponent<SphereCollider>();
            col.isTrigger = true;
            col.radius = 0.25f;
        }

        PlayerProjectile p = shot.GetComponent<PlayerProjectile>();
        if (p == null) p = shot.AddComponent<PlayerProjectile>();
        p.Launch(dir * ProjectileSpeed, transform, ProjectileLifetime);
    }
}
