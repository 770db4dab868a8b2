/*
 * Serializable settings for one zoom area: a center, fixed or taken from a followed transform, a
 * radius, a target zoom, falloff options and an on/off flag; nothing here applies the zoom itself.
 */
using UnityEngine;

/// <summary>
/// Individual zoom trigger point that defines a position and zoom effect radius
/// </summary>
[System.Serializable]
public class ZoomTrigger
{
    [Tooltip("World position of the trigger center")]
    public Vector3 Position;
    
    [Tooltip("Transform to follow (optional - overrides Position if set)")]
    public Transform FollowTransform;
    
    /// <summary>Gets the current world position (accounts for FollowTransform)</summary>
    public Vector3 GetPosition()
    {
        // An assigned FollowTransform always wins, and Position is then ignored.
        if (FollowTransform != null)
        {
            return FollowTransform.position;
        }
        return Position;
    }
    
    [Tooltip("Name/description of this trigger point")]
    public string Name = "Zoom Trigger";
    
    [Tooltip("Radius within which zoom effect activates")]
    public float Radius = 10f;
    
    [Tooltip("Target zoom level when in this trigger area")]
    public float TargetZoom = 12f;
    
    [Tooltip("Use smooth falloff (zooms gradually) vs instant at radius")]
    public bool UseSmoothFalloff = true;
    
    /// <summary>
    /// Default curve eases from 1 at time 0 down to 0 at time 1.
    /// </summary>
    [Tooltip("Falloff curve - how zoom changes with distance")]
    public AnimationCurve FalloffCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
    
    [Tooltip("Enable this trigger")]
    public bool Enabled = true;
}
