using UnityEngine;

/// <summary>
/// Resizes a RectTransform to fit within the device's safe area
/// (avoids notches, punch-holes and rounded corners on mobile).
/// Attach to any full-screen background panel or the root canvas panel.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SafeAreaFitter : MonoBehaviour
{
    private RectTransform _rt;
    /// <summary>
    /// Start applies the area regardless, so this initial value is only a placeholder for the
    /// comparison in Update.
    /// </summary>
    private Rect _lastSafeArea = Rect.zero;

    void Awake()
    {
        _rt = GetComponent<RectTransform>();
    }

    void Start()
    {
        Apply(Screen.safeArea);
    }

    void Update()
    {
        // Re-apply only when the safe area actually changes (e.g. device rotation)
        Rect sa = Screen.safeArea;
        if (sa != _lastSafeArea)
            Apply(sa);
    }

    private void Apply(Rect safe)
    {
        _lastSafeArea = safe;

        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // Anchors are fractions of the screen; a safe x of 90 on a 2400-pixel width gives 0.0375.
        Vector2 anchorMin  = new Vector2(safe.x / screenSize.x, safe.y / screenSize.y);
        Vector2 anchorMax  = new Vector2((safe.x + safe.width) / screenSize.x,
                                          (safe.y + safe.height) / screenSize.y);

        _rt.anchorMin  = anchorMin;
        _rt.anchorMax  = anchorMax;
        // Zero offsets put the rect edges exactly on the anchors.
        _rt.offsetMin  = Vector2.zero;
        _rt.offsetMax  = Vector2.zero;
    }
}
