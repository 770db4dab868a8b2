/*
 * Keeps a fixed visible width across screen aspect ratios by setting the sibling Camera's
 * orthographic size or its vertical field of view. It recalculates once at Start, in edit mode
 * too, and again each time Recalculate is called. IsOrg decides which of the two inspector fields
 * is shown.
 */
using NaughtyAttributes;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class MatchWidth : MonoBehaviour
{
    [ShowIf("IsOrg")] public float sceneWidth = 10; // User-defined width
    [HideIf("IsOrg")] public float horizontalFoV = 90; // User-defined horizontal field of view from inspector

    private Camera _camera;

    private void Start()
    {
        _camera = GetComponent<Camera>();
        Recalculate();
    }

    public bool IsOrg()
    {
        if (!_camera) _camera = GetComponent<Camera>();

        return _camera.orthographic;
    }

    public void Recalculate()
    {
        if (!_camera) _camera = GetComponent<Camera>();

        if (_camera.orthographic)
        {
            var unitsPerPixel = sceneWidth / Screen.width;
            // Orthographic size is half the visible height, so width 10 on 1920x1080 gives
            // 10/1920*1080*0.5 = 2.8125.
            var desiredHalfHeight = 0.5f * unitsPerPixel * Screen.height;
            _camera.orthographicSize = desiredHalfHeight;
        }
        else
        {
            float vFoV;
            float tanHalfHorizontal = Mathf.Tan(0.5f * horizontalFoV * Mathf.Deg2Rad);
            // The vertical tangent scales by height/width, so 90 degrees on 16:9 gives tan 0.5625,
            // about 58.7 degrees vertically.
            float tanHalfVertical = tanHalfHorizontal * Screen.height / Screen.width;
            vFoV = 2.0f * Mathf.Atan(tanHalfVertical) * Mathf.Rad2Deg;

            _camera.fieldOfView = vFoV;
        }
    }

    private void Update()
    {
    }
}
