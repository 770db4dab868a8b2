using UnityEngine;

/// <summary>
/// Isometric camera controller for Unity 6 URP
/// Features: 360° rotation, zoom, and follow target
/// </summary>
public class TopDownCamera : MonoBehaviour
{
    [Header("Target Settings")]
    public Transform Target;

    [Tooltip("Ground plane Y position")]
    public float GroundPlaneY = 0f;

    [Header("Camera Settings")]
    [Tooltip("Distance from target")]
    public float Distance = 10f;

    [Tooltip("Height offset from target")]
    public float Height = 10f;

    [Tooltip("Camera angle (typical isometric is 30-35 degrees)")]
    [Range(20f, 60f)]
    public float CameraAngle = 30f;

    [Header("Follow Settings")]
    [Tooltip("How smoothly the camera follows")]
    public float FollowSmoothing = 5f;

    [Tooltip("Fixed height above ground plane (Y = 0)")]
    public bool UseFixedHeight = true;

    [Header("Rotation Settings")]
    [Tooltip("Speed of camera rotation")]
    public float RotationSpeed = 90f;

    [Tooltip("Smooth rotation transitions")]
    public float RotationSmoothing = 10f;

    [Tooltip("Snap to 90 degree angles")]
    public bool SnapToCardinalAngles = true;
    float _currentRotationAngle = 45f; // Current Y rotation
    float _targetRotationAngle = 45f;  // Target Y rotation

    [Header("Orthographic Settings")]
    [Tooltip("Orthographic camera size")]
    public float OrthographicSize = 8f;

    [Header("Zoom Settings")]
    [Tooltip("Minimum zoom level (smaller = closer)")]
    public float MinZoom = 3f;

    [Tooltip("Maximum zoom level (larger = farther)")]
    public float MaxZoom = 15f;

    [Tooltip("Zoom speed")]
    public float ZoomSpeed = 2f;

    [Tooltip("Smooth zoom transitions")]
    public float ZoomSmoothing = 10f;

    [Tooltip("Mouse scroll sensitivity")]
    public float ScrollSensitivity = 1f;

    [Tooltip("Mobile pinch-to-zoom sensitivity")]
    public float PinchSensitivity = 0.05f;

    [Header("Dynamic Zoom Triggers")]
    [Tooltip("Enable automatic zooming when approaching trigger points")]
    public bool EnableDynamicZoom = true;

    [Tooltip("List of zoom trigger points in the scene")]
    public ZoomTrigger[] ZoomTriggers = new ZoomTrigger[0];

    [Tooltip("How smoothly to transition to trigger zoom")]
    public float TriggerZoomSmoothing = 5f;

    [Header("Obstruction Detection")]
    [Tooltip("Enable automatic rotation when player is obstructed")]
    public bool EnableObstructionAvoidance = true;

    [Tooltip("Layers that can obstruct the view")]
    public LayerMask ObstructionLayers = -1;

    [Tooltip("How long to wait before auto-rotating (seconds)")]
    public float ObstructionDelayTime = 0.5f;

    [Tooltip("Rotation direction when obstructed (1 = right/E, -1 = left/Q)")]
    public int AutoRotationDirection = 1;

    [Tooltip("Speed of automatic rotation when obstructed")]
    public float AutoRotationSpeed = 45f;

    [Tooltip("Check obstruction every X seconds (lower = more frequent checks)")]
    public float ObstructionCheckInterval = 0.1f;

    [Tooltip("Maximum number of rotation attempts before giving up")]
    public int MaxRotationAttempts = 4;

    [Tooltip("Radius around player to check for complete obstruction")]
    public float PlayerRadius = 0.5f;

    [Tooltip("Number of rays to cast in a circle around player (more = more accurate)")]
    public int RaycastCount = 8;

    [Tooltip("Percentage of rays that must be blocked to consider player obstructed (0.0-1.0)")]
    [Range(0f, 1f)]
    public float ObstructionThreshold = 1.0f; // 100% = fully blocked

    [Header("Camera Shake")]
    public CameraShaker ShakeProvider;

    [Header("Mobile Input")]
    [Tooltip("Centre of the left joystick — prevents swipe/pinch when finger is within its guard radius")]
    public RectTransform LeftJoystickRect;

    [Tooltip("Centre of the fire button — prevents swipe/pinch when finger is within its guard radius")]
    public RectTransform FireButtonRect;

    [Tooltip("Guard radius around the left joystick in screen pixels")]
    public float LeftJoystickGuardRadius = 120f;

    [Tooltip("Guard radius around the fire button in screen pixels")]
    public float FireButtonGuardRadius = 80f;

    [Tooltip("PlayerController reference — blocks swipe/pinch whenever either joystick is active")]
    public PlayerController MobilePlayerController;

    [Tooltip("Draw green guard radius circles in-game for tuning")]
    public bool ShowGuardRadii = false;
    private Camera _camera;
    private float _targetZoom;
    private float _currentZoom;
    private float _baseZoom; // Base zoom level set by player input
    private bool _isObstructed = false;
    private float _obstructionTimer = 0f;
    private float _obstructionCheckTimer = 0f;
    private bool _isAutoRotating = false;
    private int _rotationAttempts = 0;
    private float _autoRotationStartAngle = 0f;
    private float _lastManualInputTime = 0f;
    private bool _isInZoomTrigger = false;
    private float _triggerZoomTarget = 0f;
    private ZoomTrigger _activeZoomTrigger = null;
    public GameObject pntr;
    public AssetController assetController;

    void Start()
    {
        if (Target == null)
        {
            Debug.LogError("IsometricCamera: No target assigned!");
            enabled = false;
            return;
        }

        _camera = GetComponent<Camera>();
        if (_camera == null)
        {
            _camera = gameObject.AddComponent<Camera>();
        }

        // Set camera to orthographic mode
        _camera.orthographic = true;
        // Current, target and base zoom all start equal, so nothing animates on the first frame.
        _camera.orthographicSize = OrthographicSize;
        _currentZoom = OrthographicSize;
        _targetZoom = OrthographicSize;
        _baseZoom = OrthographicSize; // Initialize base zoom

        // The camera keeps the yaw it was placed with in the scene rather than the field default
        // of 45. It orbits on the far side of the player from where it faces, so its orbit angle
        // is that yaw turned half round.
        _currentRotationAngle = transform.eulerAngles.y + 180f;
        _targetRotationAngle = _currentRotationAngle;

        // Initialize position
        UpdateCameraPosition();


        // Wire up CameraShaker — use Inspector assignment first, fall back to singleton
        if (ShakeProvider == null && CameraShaker.Instance != null)
            ShakeProvider = CameraShaker.Instance;

        BuildGuardOverlay();
    }

    void Update()
    {
        if (!Target)
        {
            return;
        }

        UpdateGuardOverlay();

        // Handle rotation input (prevent 360° spinning by snapping instead)
        bool hasManualInput = false;

        if (Input.GetKey(KeyCode.E) || GamepadInput.Held(KeyCode.JoystickButton5))
        {
            _targetRotationAngle += RotationSpeed * Time.deltaTime;
            hasManualInput = true;
        }
        if (Input.GetKey(KeyCode.Q) || GamepadInput.Held(KeyCode.JoystickButton4))
        {
            _targetRotationAngle -= RotationSpeed * Time.deltaTime;
            hasManualInput = true;
        }

        // Mobile: multi-touch swipe to rotate (single finger only; two fingers = pinch to zoom)
        // Guard zone: no rotation within 120px of the joystick base
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Moved && !IsTouchOnJoystick(t.position))
            {
                float swipeX = t.deltaPosition.x;
                // Rotation is per pixel of swipe and does not use deltaTime. At RotationSpeed 90,
                // a 20 px swipe turns the target by 20 × 90 × 0.01 = 18 degrees.
                _targetRotationAngle += swipeX * RotationSpeed * 0.01f;
                hasManualInput = true;
            }
        }

        // If player manually rotates, interrupt any auto-rotation
        if (hasManualInput)
        {
            // Manual input cancels auto-rotation and resets the obstruction state, so avoidance
            // starts over after the grace period.
            _lastManualInputTime = Time.time;
            _isAutoRotating = false;
            _obstructionTimer = 0f;
            _rotationAttempts = 0;
        }

        // Handle zoom input
        // Mouse scroll wheel
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (Mathf.Abs(scroll) > 0.01f)
        {
            // A positive scroll lowers the orthographic size, which zooms in.
            _targetZoom -= scroll * ScrollSensitivity * ZoomSpeed;
            _targetZoom = Mathf.Clamp(_targetZoom, MinZoom, MaxZoom);
            _baseZoom = _targetZoom; // Update base zoom
        }

        // Keyboard zoom (as alternative to scroll wheel)
        if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Plus) || Input.GetKey(KeyCode.Equals))
        {
            _targetZoom -= ZoomSpeed * Time.deltaTime;
            _targetZoom = Mathf.Clamp(_targetZoom, MinZoom, MaxZoom);
            _baseZoom = _targetZoom; // Update base zoom
        }
        if (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.Underscore))
        {
            _targetZoom += ZoomSpeed * Time.deltaTime;
            _targetZoom = Mathf.Clamp(_targetZoom, MinZoom, MaxZoom);
            _baseZoom = _targetZoom; // Update base zoom
        }

        // Gamepad D-Pad zoom
        if (!GamepadInput.UIBlocking)
        {
            float dpadV = GamepadInput.DPadVertical();
            if (Mathf.Abs(dpadV) > 0.5f)
            {
                // Unscaled time keeps D-pad zoom working when Time.timeScale is 0.
                _targetZoom -= dpadV * ZoomSpeed * Time.unscaledDeltaTime;
                _targetZoom = Mathf.Clamp(_targetZoom, MinZoom, MaxZoom);
                _baseZoom = _targetZoom;
            }
        }

        // Mobile pinch zoom (two-finger pinch out zooms in, pinch in zooms out)
        // Guard zone: no zoom when either finger is on the joystick
        if (Input.touchCount == 2)
        {
            Touch t0 = Input.GetTouch(0);
            Touch t1 = Input.GetTouch(1);

            // When either finger of a two-finger touch is in a guard zone, only the pinch is
            // skipped; dynamic zoom, obstruction checks and cardinal snapping below still run.
            if (IsTouchOnJoystick(t0.position) || IsTouchOnJoystick(t1.position))
            {
                // Fingers on joystick — no pinch zoom this frame
            }
            else
            {
                Vector2 prevPos0 = t0.position - t0.deltaPosition;
                Vector2 prevPos1 = t1.position - t1.deltaPosition;
                float prevDist = Vector2.Distance(prevPos0, prevPos1);
                float currentDist = Vector2.Distance(t0.position, t1.position);
                if (prevDist > 0f)
                {
                    float delta = currentDist - prevDist; // positive = pinch out = zoom in
                    _targetZoom -= delta * PinchSensitivity;
                    _targetZoom = Mathf.Clamp(_targetZoom, MinZoom, MaxZoom);
                    _baseZoom = _targetZoom;
                }
            }
        }

        // Handle dynamic zoom triggers
        if (EnableDynamicZoom)
        {
            UpdateDynamicZoom();
        }

        // Check for obstruction and auto-rotate if needed
        // Skip auto-rotation if player just manually rotated (wait 0.5s after manual input)
        if (EnableObstructionAvoidance && Time.time - _lastManualInputTime > 0.5f)
        {
            CheckForObstruction();
            HandleAutoRotation();
        }

        // Snap to nearest 90-degree angle if enabled
        if (SnapToCardinalAngles && !Input.GetKey(KeyCode.E) && !Input.GetKey(KeyCode.Q) && !GamepadInput.Held(KeyCode.JoystickButton5) && !GamepadInput.Held(KeyCode.JoystickButton4) && !_isAutoRotating)
        {
            // The angle is pulled onto a cardinal only when it is already within 5 degrees of one.
            // For example, 87 becomes 90, but 50 stays at 50 until more input moves it.
            float snappedAngle = Mathf.Round(_targetRotationAngle / 90f) * 90f;
            if (Mathf.Abs(_targetRotationAngle - snappedAngle) < 5f)
            {
                _targetRotationAngle = snappedAngle;
            }
        }
    }

    void CheckForObstruction()
    {
        _obstructionCheckTimer += Time.deltaTime;

        // Only check at configured interval
        if (_obstructionCheckTimer < ObstructionCheckInterval)
        {
            return;
        }

        _obstructionCheckTimer = 0f;

        int obstructionCount = 0;
        int totalRays = RaycastCount;
        System.Collections.Generic.HashSet<string> obstructingObjects = new System.Collections.Generic.HashSet<string>();

        // Cast multiple rays in a circle around the player
        for (int i = 0; i < totalRays; i++)
        {
            // Calculate angle for this ray (evenly spaced around circle)
            float angle = (360f / totalRays) * i * Mathf.Deg2Rad;

            // Calculate offset point around player
            Vector3 offset = new Vector3(
                Mathf.Cos(angle) * PlayerRadius,
                0f,
                Mathf.Sin(angle) * PlayerRadius
            );

            // Ray target is player position + offset
            Vector3 targetPoint = Target.position + offset;

            // Calculate direction from camera to this target point
            Vector3 dirToTarget = (targetPoint - transform.position);
            float distToTarget = dirToTarget.magnitude;

            // Raycast from camera toward this point around player
            RaycastHit hit;
            bool hitSomething = Physics.Raycast(transform.position, dirToTarget.normalized, out hit, distToTarget, ObstructionLayers);

            // A hit only counts as a block if it is not the target, not one of its children, and
            // not tagged UsagePoint. UsagePoint hits are drawn yellow but still count as clear.
            if (hitSomething && hit.transform != Target && !(hit.transform.IsChildOf(Target)) && !(hit.transform.tag == "UsagePoint"))
            {
                // Something is blocking this ray
                obstructionCount++;
                obstructingObjects.Add(hit.transform.name);

                // Debug visualization for blocked rays
                Debug.DrawLine(transform.position, hit.point, Color.red);
            }
            else
            {
                // This ray can reach this point around the player
                Debug.DrawLine(transform.position, targetPoint, Color.green);

                // If hit a usage point
                if (hitSomething && hit.transform.tag == "UsagePoint")
                {
                    Debug.DrawLine(transform.position, hit.point, Color.yellow);
                }
            }
        }

        // Calculate obstruction percentage
        float obstructionPercentage = (float)obstructionCount / (float)totalRays;

        // Check if obstruction meets threshold
        bool isCurrentlyObstructed = obstructionPercentage >= ObstructionThreshold;

        // If obstruction state changed
        if (isCurrentlyObstructed && !_isObstructed)
        {
            _isObstructed = true;
            _obstructionTimer = 0f;

            // Log what's blocking the player
            string obstructingNames = string.Join(", ", obstructingObjects);
            Debug.Log($"[Camera] Player obstructed by: {obstructingNames} ({obstructionCount}/{totalRays} rays blocked)");
        }
        else if (!isCurrentlyObstructed && _isObstructed)
        {
            _isObstructed = false;
            _obstructionTimer = 0f;
            _isAutoRotating = false;
            _rotationAttempts = 0;
            Debug.Log("[Camera] Player is now visible - obstruction cleared");
        }
        else if (isCurrentlyObstructed)
        {
            // Still obstructed, increment timer
            _obstructionTimer += ObstructionCheckInterval;
        }
    }

    void HandleAutoRotation()
    {
        // Start auto-rotation if obstructed and delay has passed
        if (_isObstructed && _obstructionTimer >= ObstructionDelayTime &&
            _rotationAttempts < MaxRotationAttempts && !_isAutoRotating)
        {
            _isAutoRotating = true;
            _autoRotationStartAngle = _targetRotationAngle;
            string direction = AutoRotationDirection > 0 ? "clockwise (E)" : "counter-clockwise (Q)";
            Debug.Log($"[Camera] Starting auto-rotation {direction} - Attempt {_rotationAttempts + 1}/{MaxRotationAttempts}");
        }

        // Perform auto-rotation
        if (_isAutoRotating)
        {
            _targetRotationAngle += AutoRotationDirection * AutoRotationSpeed * Time.deltaTime;

            // Check if we've rotated 90 degrees (one full attempt)
            if (Mathf.Abs(_targetRotationAngle - _autoRotationStartAngle) >= 85f)
            {
                _rotationAttempts++;

                // Snap to cardinal angle after 90 degree rotation
                if (SnapToCardinalAngles)
                {
                    _targetRotationAngle = Mathf.Round(_targetRotationAngle / 90f) * 90f;
                }

                Debug.Log($"[Camera] Completed 90° rotation - Attempt {_rotationAttempts}/{MaxRotationAttempts}");
                _isAutoRotating = false;

                // Reset obstruction timer for next check
                _obstructionTimer = 0f;
            }
        }

        // Give up after max attempts
        if (_rotationAttempts >= MaxRotationAttempts)
        {
            // Resetting attempts to 0 instead of holding the count means another round of quarter
            // turns starts once ObstructionDelayTime passes again, if the player is still hidden.
            _isAutoRotating = false;
            _rotationAttempts = 0;
            _obstructionTimer = 0f;
            Debug.LogWarning($"[Camera] Could not find unobstructed view after {MaxRotationAttempts} rotation attempts. Player remains obscured.");
        }
    }

    void UpdateDynamicZoom()
    {
        // Leaving trigger mode here does not touch pntr, unlike the exit branch below.
        if (ZoomTriggers == null || ZoomTriggers.Length == 0 || Target == null)
        {
            // No triggers, return to base zoom
            if (_isInZoomTrigger)
            {
                _isInZoomTrigger = false;
                _activeZoomTrigger = null;
                _targetZoom = _baseZoom;
            }
            return;
        }

        ZoomTrigger closestTrigger = null;
        float closestDistance = float.MaxValue;
        float highestInfluence = 0f;

        // Find the closest enabled trigger
        foreach (var trigger in ZoomTriggers)
        {
            if (!trigger.Enabled) continue;

            Vector3 triggerPosition = trigger.GetPosition();
            float distance = Vector3.Distance(Target.position, triggerPosition);

            // Check if player is within trigger radius
            if (distance <= trigger.Radius)
            {
                // Calculate influence based on distance (0 = at edge, 1 = at center)
                float influence = 1f;
                if (trigger.UseSmoothFalloff)
                {
                    // This maps the distance to 0–1 for the curve. A distance of 3 inside a radius
                    // of 6 gives 0.5.
                    float normalizedDistance = distance / trigger.Radius; // 0 at center, 1 at edge
                    influence = trigger.FalloffCurve.Evaluate(normalizedDistance);
                }

                // Use the trigger with highest influence (closest or most influential)
                if (influence > highestInfluence || (influence == highestInfluence && distance < closestDistance))
                {
                    closestTrigger = trigger;
                    closestDistance = distance;
                    highestInfluence = influence;
                }
            }
        }

        if (closestTrigger != null)
        {
            _isInZoomTrigger = true;
            _activeZoomTrigger = closestTrigger;

            // Calculate target zoom based on influence
            if (closestTrigger.UseSmoothFalloff)
            {
                // This blends the player's zoom toward the trigger zoom. With base 8, trigger 4
                // and influence 0.5, the result is 6.
                _triggerZoomTarget = Mathf.Lerp(_baseZoom, closestTrigger.TargetZoom, highestInfluence);
            }
            else
            {
                _triggerZoomTarget = closestTrigger.TargetZoom;
            }

            // This overwrites _targetZoom every frame while inside a trigger, so manual zoom only
            // changes _baseZoom until the player leaves. Leaving restores _baseZoom.
            _targetZoom = _triggerZoomTarget;
            if (assetController.IsCarryingAsset)
            {
                pntr.SetActive(false);
            }
        }
        else
        {
            // No triggers active, return to base zoom
            if (_isInZoomTrigger)
            {
                _isInZoomTrigger = false;
                _activeZoomTrigger = null;
                _targetZoom = _baseZoom;
                pntr.SetActive(true);
            }
        }
    }

    void LateUpdate()
    {
        if (!Target)
        {
            return;
        }

        UpdateCameraPosition();
    }

    void UpdateCameraPosition()
    {
        if (!Target)
        {
            return;
        }

        // Smoothly interpolate rotation
        _currentRotationAngle = Mathf.LerpAngle(_currentRotationAngle, _targetRotationAngle,
            RotationSmoothing * Time.deltaTime);

        // Smoothly interpolate zoom
        _currentZoom = Mathf.Lerp(_currentZoom, _targetZoom, ZoomSmoothing * Time.deltaTime);
        // The camera size is written from _currentZoom every frame. Values set directly on the
        // camera elsewhere last only until the next LateUpdate.
        _camera.orthographicSize = _currentZoom;

        // Calculate camera position based on rotation and angle
        float rotationRad = _currentRotationAngle * Mathf.Deg2Rad;
        float angleRad = CameraAngle * Mathf.Deg2Rad;

        // Calculate offset in a clockwise arc around the target
        // This ensures camera orbits in the same direction as joystick movement
        float horizontalDistance = Distance * Mathf.Cos(angleRad);
        float verticalOffset = Distance * Mathf.Sin(angleRad);

        // Position camera above the target on its orbit
        Vector3 offset = new Vector3(
            Mathf.Sin(rotationRad) * horizontalDistance,
            verticalOffset,
            Mathf.Cos(rotationRad) * horizontalDistance
        );

        // Get target position with fixed ground plane height
        Vector3 targetPosition = new Vector3(
            Target.position.x,
            GroundPlaneY,
            Target.position.z
        );

        // Set desired camera position
        Vector3 desiredPosition = targetPosition + offset;

        // Smoothly move camera to desired position
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition,
            FollowSmoothing * Time.deltaTime);

        // Apply camera shake offset (position only — rotation is controlled by Euler angles)
        if (ShakeProvider != null)
            smoothedPosition += ShakeProvider.CurrentPositionOffset;

        transform.position = smoothedPosition;

        // Calculate direction from camera position to target for rotation
        Vector3 directionToTarget = targetPosition - transform.position;

        // Always look at target with proper forward vector
        Quaternion lookRotation = Quaternion.LookRotation(directionToTarget.normalized);
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation,
            FollowSmoothing * Time.deltaTime);
    }

    /// <summary>
    /// Manually set the rotation angle (useful for keyboard shortcuts)
    /// </summary>
    public void SetRotationAngle(float angle)
    {
        // Setting both angles makes the turn instant, with no smoothing.
        _currentRotationAngle = angle;
        _targetRotationAngle = angle;

        // Reset auto-rotation when manually setting angle
        _isAutoRotating = false;
        _rotationAttempts = 0;
    }

    /// <summary>
    /// Snap camera to the nearest cardinal direction (0, 90, 180, or 270 degrees)
    /// </summary>
    public void SnapToNearestCardinal()
    {
        SetRotationAngle(Mathf.Round(_currentRotationAngle / 90f) * 90f);
    }

    /// <summary>
    /// Manually set the orthographic size (zoom level)
    /// </summary>
    public void SetOrthographicSize(float size)
    {
        // The per-frame zoom comes from _currentZoom and _targetZoom, so both are set, and the base
        // zoom too, so the size holds when a zoom trigger lets go.
        OrthographicSize = size;
        _currentZoom = _targetZoom = _baseZoom = size;
        if (_camera != null)
        {
            _camera.orthographicSize = size;
        }
    }

    /// <summary>
    /// Get whether player is currently obstructed from camera view
    /// </summary>
    public bool IsPlayerObstructed()
    {
        return _isObstructed;
    }

    /// <summary>
    /// Manually trigger an auto-rotation attempt (useful for debugging or custom logic)
    /// </summary>
    public void TriggerAutoRotation()
    {
        if (!_isAutoRotating)
        {
            // This starts a rotation even when the player is not obstructed. HandleAutoRotation
            // only runs when avoidance is enabled and no manual input came in the last 0.5 s.
            _isAutoRotating = true;
            _autoRotationStartAngle = _targetRotationAngle;
            _rotationAttempts = 0;
        }
    }

    /// <summary>
    /// Add a new zoom trigger at runtime
    /// </summary>
    public void AddZoomTrigger(Vector3 position, float radius, float targetZoom, bool useSmoothFalloff = true)
    {
        ZoomTrigger newTrigger = new ZoomTrigger
        {
            Name = "Runtime Trigger",
            Position = position,
            Radius = radius,
            TargetZoom = targetZoom,
            UseSmoothFalloff = useSmoothFalloff,
            Enabled = true
        };

        // Resize array
        System.Array.Resize(ref ZoomTriggers, ZoomTriggers.Length + 1);
        // The array grows by one on each call, so adding triggers is linear in the number already
        // present.
        ZoomTriggers[ZoomTriggers.Length - 1] = newTrigger;
    }

    /// <summary>
    /// Add a new zoom trigger that follows a transform
    /// </summary>
    public void AddZoomTrigger(Transform followTransform, float radius, float targetZoom, bool useSmoothFalloff = true)
    {
        ZoomTrigger newTrigger = new ZoomTrigger
        {
            Name = followTransform.name + " Trigger",
            FollowTransform = followTransform,
            Radius = radius,
            TargetZoom = targetZoom,
            UseSmoothFalloff = useSmoothFalloff,
            Enabled = true
        };

        // Resize array
        System.Array.Resize(ref ZoomTriggers, ZoomTriggers.Length + 1);
        ZoomTriggers[ZoomTriggers.Length - 1] = newTrigger;
    }

    /// <summary>
    /// Clear all zoom triggers
    /// </summary>
    public void ClearZoomTriggers()
    {
        ZoomTriggers = new ZoomTrigger[0];
        _isInZoomTrigger = false;
        _activeZoomTrigger = null;
        _targetZoom = _baseZoom;
    }

    /// <summary>
    /// Get the current base zoom level (without trigger influence)
    /// </summary>
    public float GetBaseZoom()
    {
        return _baseZoom;
    }

    /// <summary>
    /// Set the base zoom level
    /// </summary>
    public void SetBaseZoom(float zoom)
    {
        // This is clamped to the same range as manual zoom. Inside a trigger it is stored but only
        // applied on exit.
        _baseZoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
        if (!_isInZoomTrigger)
        {
            _targetZoom = _baseZoom;
        }
    }

    void OnValidate()
    {
        // Update camera settings in editor
        if (_camera != null)
        {
            _camera.orthographic = true;
            _camera.orthographicSize = OrthographicSize;
        }
    }

    // ------------------------------------------------------------------
    // Guard radius overlay (UI drawn in Game screen space)
    // Created programmatically — no prefab work needed.
    // ------------------------------------------------------------------

    GameObject _guardOverlayCanvas;
    UnityEngine.UI.Image _leftGuardImg;
    UnityEngine.UI.Image _fireGuardImg;

    void BuildGuardOverlay()
    {
        // Create a screen-space overlay canvas
        _guardOverlayCanvas = new GameObject("GuardRadiusOverlay");
        // Parenting to the camera means the overlay is destroyed along with it.
        _guardOverlayCanvas.transform.SetParent(transform);

        var canvas = _guardOverlayCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 99;

        _guardOverlayCanvas.AddComponent<UnityEngine.UI.CanvasScaler>();
        _guardOverlayCanvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();

        _leftGuardImg = CreateCircleImage(_guardOverlayCanvas.transform, "LeftJoystickGuard");
        _fireGuardImg = CreateCircleImage(_guardOverlayCanvas.transform, "FireButtonGuard");

        // It stays hidden until UpdateGuardOverlay sees ShowGuardRadii enabled.
        _guardOverlayCanvas.SetActive(false);
    }

    UnityEngine.UI.Image CreateCircleImage(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);

        var rect       = go.AddComponent<RectTransform>();
        rect.pivot     = new Vector2(0.5f, 0.5f);
        rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);

        var img        = go.AddComponent<UnityEngine.UI.Image>();
        img.sprite     = BuildCircleSprite();
        img.color      = new Color(0f, 1f, 0f, 0.55f);
        // The overlay must not catch touches, or it would swallow input meant for the joysticks.
        img.raycastTarget = false;
        return img;
    }

    /// <summary>
    /// Builds a white ring sprite procedurally — no asset needed.
    /// </summary>
    Sprite BuildCircleSprite()
    {
        int   res  = 64;
        var   tex  = new Texture2D(res * 2, res * 2, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        var   pixels = new Color32[res * 2 * res * 2];

        for (int y = 0; y < res * 2; y++)
        for (int x = 0; x < res * 2; x++)
        {
            float dist = Mathf.Sqrt((x - res) * (x - res) + (y - res) * (y - res));
            // Draw as a ring (outline only, 4px wide)
            bool ring = dist >= res - 4 && dist <= res;
            pixels[y * (res * 2) + x] = ring
                ? new Color32(255, 255, 255, 255)
                : new Color32(0, 0, 0, 0);
        }

        tex.SetPixels32(pixels);
        tex.Apply();
        return Sprite.Create(tex, new Rect(0, 0, res * 2, res * 2), new Vector2(0.5f, 0.5f));
    }

    void UpdateGuardOverlay()
    {
        if (_guardOverlayCanvas == null) return;
        bool show = ShowGuardRadii;
        _guardOverlayCanvas.SetActive(show);
        if (!show) return;

        PositionGuardImage(_leftGuardImg, LeftJoystickRect, LeftJoystickGuardRadius);
        PositionGuardImage(_fireGuardImg, FireButtonRect,   FireButtonGuardRadius);
    }

    void PositionGuardImage(UnityEngine.UI.Image img, RectTransform target, float radiusPx)
    {
        if (img == null) return;
        img.gameObject.SetActive(target != null);
        if (target == null) return;

        // A null camera matches the overlay canvas render mode used by BuildGuardOverlay.
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(null, target.position);
        // Convert screen space to canvas anchoredPosition (origin at screen centre)
        RectTransform ri = img.rectTransform;
        // The anchors and pivot are at the canvas centre, so the origin is moved from the
        // bottom-left to the screen centre.
        ri.anchoredPosition = screenPos - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // The size is the diameter, so a radius of 120 gives a 240 px ring.
        ri.sizeDelta        = Vector2.one * radiusPx * 2f;
    }

    /// <summary>
    /// Draw debug visualization in editor
    /// </summary>
    void OnDrawGizmosSelected()
    {
        // Draw dynamic zoom trigger zones
        if (ZoomTriggers != null && ZoomTriggers.Length > 0)
        {
            foreach (var trigger in ZoomTriggers)
            {
                if (!trigger.Enabled) continue;

                Vector3 triggerPosition = trigger.GetPosition();

                // Draw trigger radius (cyan)
                Gizmos.color = new Color(0f, 1f, 1f, 0.3f);
                DrawCircle(triggerPosition, trigger.Radius, 32);

                // Draw trigger center (cyan filled)
                Gizmos.color = new Color(0f, 1f, 1f, 0.5f);
                Gizmos.DrawSphere(triggerPosition, 0.5f);

                // Draw inner falloff radius if using smooth falloff (green)
                if (trigger.UseSmoothFalloff)
                {
                    Gizmos.color = new Color(0f, 1f, 0f, 0.2f);
                    // The inner circle is drawn at half the radius, as a visual cue only. The
                    // actual falloff comes from FalloffCurve.
                    DrawCircle(triggerPosition, trigger.Radius * 0.5f, 24);
                }

                // Draw vertical line up from the trigger
                Gizmos.color = new Color(0f, 1f, 1f, 0.5f);
                Gizmos.DrawLine(triggerPosition, triggerPosition + Vector3.up * 2f);
            }
        }

        // Draw player radius
        if (Target != null && EnableObstructionAvoidance)
        {
            Gizmos.color = new Color(1f, 1f, 0f, 0.3f);
            DrawCircle(Target.position, PlayerRadius, 16);
        }
    }

    /// <summary>
    /// Enable or disable a specific zoom trigger by name
    /// </summary>
    public void EnableZoomTrigger(string triggerName, bool enabled = true)
    {
        if (ZoomTriggers == null || ZoomTriggers.Length == 0)
        {
            Debug.LogWarning($"[Camera] No zoom triggers exist. Cannot enable trigger '{triggerName}'");
            return;
        }

        bool found = false;
        foreach (var trigger in ZoomTriggers)
        {
            // Names need not be unique, so every trigger with a matching name is changed.
            if (trigger.Name == triggerName)
            {
                trigger.Enabled = enabled;
                found = true;
                Debug.Log($"[Camera] Zoom trigger '{triggerName}' {(enabled ? "enabled" : "disabled")}");
            }
        }

        if (!found)
        {
            Debug.LogWarning($"[Camera] Zoom trigger '{triggerName}' not found. Available triggers: {string.Join(", ", System.Array.ConvertAll(ZoomTriggers, t => t.Name))}");
        }
    }

    /// <summary>
    /// Enable or disable a specific zoom trigger by index
    /// </summary>
    public void EnableZoomTrigger(int index, bool enabled = true)
    {
        if (ZoomTriggers == null || ZoomTriggers.Length == 0)
        {
            Debug.LogWarning($"[Camera] No zoom triggers exist. Cannot enable trigger at index {index}");
            return;
        }

        if (index < 0 || index >= ZoomTriggers.Length)
        {
            Debug.LogWarning($"[Camera] Zoom trigger index {index} out of range. Valid range: 0-{ZoomTriggers.Length - 1}");
            return;
        }

        ZoomTriggers[index].Enabled = enabled;
        Debug.Log($"[Camera] Zoom trigger at index {index} ('{ZoomTriggers[index].Name}') {(enabled ? "enabled" : "disabled")}");
    }

    /// <summary>
    /// Draw a circle in the editor
    /// </summary>
    void DrawCircle(Vector3 center, float radius, int segments)
    {
        float angleStep = 360f / segments;
        // The loop starts at angle 0 and runs to i == segments, so the last segment closes back on
        // the start point.
        Vector3 prevPoint = center + new Vector3(radius, 0, 0);

        for (int i = 1; i <= segments; i++)
        {
            float angle = angleStep * i * Mathf.Deg2Rad;
            Vector3 newPoint = center + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
            Gizmos.DrawLine(prevPoint, newPoint);
            prevPoint = newPoint;
        }
    }

    // Returns true if the touch position is inside either joystick guard radius
    // OR if either joystick is currently deflected (finger left the radius mid-drag).
    private bool IsTouchOnJoystick(Vector2 touchPosition)
    {
        // Primary check: joystick deflection state — most reliable, directly from the
        // input system that's already driving the joystick.
        if (MobilePlayerController != null)
        {
            // If either stick is deflected past 0.1, every touch is treated as on the joystick,
            // wherever it is. This covers a finger that dragged out of the guard radius.
            bool leftDeflected  = new Vector2(MobilePlayerController.JoystickControllerLeft.Horizontal,
                                              MobilePlayerController.JoystickControllerLeft.Vertical).magnitude > 0.1f;
            bool rightDeflected = new Vector2(MobilePlayerController.JoystickControllerRight.Horizontal,
                                              MobilePlayerController.JoystickControllerRight.Vertical).magnitude > 0.1f;
            if (leftDeflected || rightDeflected) return true;
        }

        // Secondary check: static guard radius around the joystick base.
        // Only used when Rect references are assigned in the Inspector.
        if (LeftJoystickRect != null)
        {
            // A null camera is used because the canvas is screen-space overlay, so the world
            // position maps straight to pixels.
            Vector2 center = RectTransformUtility.WorldToScreenPoint(null, LeftJoystickRect.position);
            if (Vector2.Distance(touchPosition, center) <= LeftJoystickGuardRadius) return true;
        }

        if (FireButtonRect != null)
        {
            Vector2 center = RectTransformUtility.WorldToScreenPoint(null, FireButtonRect.position);
            if (Vector2.Distance(touchPosition, center) <= FireButtonGuardRadius) return true;
        }

        return false;
    }
}
