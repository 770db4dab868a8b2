/*
 * Drives an expanding sonar pulse by writing its origin and elapsed time to a wave material every
 * frame, and copies the same timing to each collected material whose shader name contains
 * SonarObjectHighlight. A pulse starts from the repeat timer or from TriggerPulse, and it ends
 * once sonarTime times waveSpeed reaches maxDistance. Start collects highlight materials only when
 * a wave material is assigned and then pushes the look settings. UpdateMaterialProperties sets the
 * rarely changing values, while UpdateShaderGlobals sets the per-frame ones. OnDestroy destroys
 * the collected material instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class SonarEffect3D : MonoBehaviour
{
    [Header("Sonar Settings")]
    [SerializeField] private float pulseInterval = 2f;
    [SerializeField] private bool autoRepeat = true;

    [Header("Visual Settings")]
    [SerializeField] private Color sonarColor = new Color(0, 1, 1, 1);
    [SerializeField] private float ringWidth = 0.2f;
    [SerializeField] private float waveSpeed = 5f;
    [SerializeField] private float maxDistance = 20f;
    [SerializeField] private float intensity = 2f;
    [SerializeField] private float edgeGlow = 0.5f;
    [SerializeField] private float depthFade = 1f;

    [Header("Object Highlighting")]
    [SerializeField] private bool highlightObjects = true;
    /// <summary>
    /// A value of -1 sets every bit, so every layer passes the mask test in
    /// SetupObjectHighlighting.
    /// </summary>
    [SerializeField] private LayerMask objectLayers = -1;
    [SerializeField] private float highlightIntensity = 2f;
    [SerializeField] private float highlightWidth = 0.5f;

    [SerializeField] private Material sonarWaveMaterial; // Material for the wave effect
    [SerializeField] private Transform sonarOrigin;

    /// <summary>
    /// Counts up toward pulseInterval while autoRepeat is on; sonarTime is the age of the current
    /// pulse and is 0 when no pulse is running.
    /// </summary>
    private float timer = 0f;
    private float sonarTime = 0f;
    private bool isPulsing = false;

    /// <summary>
    /// Holds the per-renderer material instances from renderer.materials; this component owns them
    /// and destroys them in OnDestroy.
    /// </summary>
    private List<Material> highlightMaterials = new List<Material>();

    // Shader property IDs
    private static readonly int SonarOriginID = Shader.PropertyToID("_SonarOrigin");
    private static readonly int SonarTimeID = Shader.PropertyToID("_SonarTime");
    private static readonly int SonarColorID = Shader.PropertyToID("_SonarColor");
    private static readonly int RingWidthID = Shader.PropertyToID("_RingWidth");
    private static readonly int WaveSpeedID = Shader.PropertyToID("_WaveSpeed");
    private static readonly int MaxDistanceID = Shader.PropertyToID("_MaxDistance");
    private static readonly int IntensityID = Shader.PropertyToID("_Intensity");
    private static readonly int EdgeGlowID = Shader.PropertyToID("_EdgeGlow");
    private static readonly int DepthFadeID = Shader.PropertyToID("_DepthFade");
    private static readonly int HighlightIntensityID = Shader.PropertyToID("_HighlightIntensity");
    private static readonly int HighlightWidthID = Shader.PropertyToID("_HighlightWidth");

    void Start()
    {
        if (sonarOrigin == null)
            sonarOrigin = transform;

        // Returning here skips highlight collection and the property push, and Update does nothing
        // while the wave material is missing.
        if (sonarWaveMaterial == null)
        {
            Debug.LogError("Sonar wave material not assigned!");
            return;
        }

        // Find all renderers that might need highlighting
        if (highlightObjects)
        {
            SetupObjectHighlighting();
        }

        // Runs after collection so the found highlight materials also receive the colour and
        // highlight values.
        UpdateMaterialProperties();
    }

    void Update()
    {
        if (sonarWaveMaterial == null) return;

        if (autoRepeat)
        {
            timer += Time.deltaTime;
            // Resetting to 0 instead of subtracting the interval drops any overshoot, so each gap
            // between pulses is at least pulseInterval.
            if (timer >= pulseInterval)
            {
                TriggerPulse();
                timer = 0f;
            }
        }

        if (isPulsing)
        {
            sonarTime += Time.deltaTime;

            // With waveSpeed 5 and maxDistance 20, a pulse lasts 4 seconds of sonarTime before it
            // resets.
            if (sonarTime * waveSpeed >= maxDistance)
            {
                isPulsing = false;
                sonarTime = 0f;
            }
        }

        // Update all shader globals
        UpdateShaderGlobals();
    }

    /// <summary>
    /// Restarts the wave from the origin even mid-pulse. With the defaults, auto-repeat fires every
    /// 2 seconds, so each wave restarts at radius 10, before it reaches 20.
    /// </summary>
    public void TriggerPulse()
    {
        isPulsing = true;
        sonarTime = 0f;
    }

    /// <summary>
    /// Runs once from Start and sees only renderers that exist at that moment; renderers added
    /// later need AddObjectToHighlight. Reading renderer.materials gives each matching renderer its
    /// own material copies.
    /// </summary>
    void SetupObjectHighlighting()
    {
        // Find all renderers with the SonarObjectHighlight shader
        Renderer[] renderers = FindObjectsByType<Renderer>(FindObjectsSortMode.None);

        foreach (var renderer in renderers)
        {
            // Check if layer is in mask
            if (((1 << renderer.gameObject.layer) & objectLayers) != 0)
            {
                // Add all materials from this renderer
                foreach (var mat in renderer.materials)
                {
                    // Check if material uses our highlight shader
                    if (mat.shader.name.Contains("SonarObjectHighlight"))
                    {
                        highlightMaterials.Add(mat);
                    }
                }
            }
        }

        Debug.Log($"Found {highlightMaterials.Count} materials to highlight");
    }

    /// <summary>
    /// The wave material gets only its origin and time here, because its other values come from
    /// UpdateMaterialProperties. Highlight materials also get the speed and range every frame,
    /// which keeps their ring in step with the wave.
    /// </summary>
    void UpdateShaderGlobals()
    {
        Vector3 origin = sonarOrigin.position;

        // Update wave material
        sonarWaveMaterial.SetVector(SonarOriginID, origin);
        sonarWaveMaterial.SetFloat(SonarTimeID, sonarTime);

        // Update all highlight materials
        foreach (var mat in highlightMaterials)
        {
            if (mat != null)
            {
                mat.SetVector(SonarOriginID, origin);
                mat.SetFloat(SonarTimeID, sonarTime);
                mat.SetFloat(WaveSpeedID, waveSpeed);
                mat.SetFloat(MaxDistanceID, maxDistance);
            }
        }
    }

    /// <summary>
    /// Called from Start, OnValidate and AddObjectToHighlight. In the editor, before Start, the
    /// highlight list is empty, so only the wave material is updated.
    /// </summary>
    void UpdateMaterialProperties()
    {
        if (sonarWaveMaterial == null) return;

        // Update wave material properties
        sonarWaveMaterial.SetColor(SonarColorID, sonarColor);
        sonarWaveMaterial.SetFloat(RingWidthID, ringWidth);
        sonarWaveMaterial.SetFloat(WaveSpeedID, waveSpeed);
        sonarWaveMaterial.SetFloat(MaxDistanceID, maxDistance);
        sonarWaveMaterial.SetFloat(IntensityID, intensity);
        sonarWaveMaterial.SetFloat(EdgeGlowID, edgeGlow);
        sonarWaveMaterial.SetFloat(DepthFadeID, depthFade);

        // Update highlight shader properties
        foreach (var mat in highlightMaterials)
        {
            if (mat != null)
            {
                mat.SetColor(SonarColorID, sonarColor);
                mat.SetFloat(HighlightIntensityID, highlightIntensity);
                mat.SetFloat(HighlightWidthID, highlightWidth);
            }
        }
    }

    void OnValidate()
    {
        UpdateMaterialProperties();
    }

    void OnDestroy()
    {
        // Destroy the highlight copies that renderer.materials made, then clear the references
        foreach (var mat in highlightMaterials)
        {
            if (mat != null)
                Destroy(mat);
        }
        highlightMaterials.Clear();
    }

    // You can call this method to add new objects at runtime
    public void AddObjectToHighlight(Renderer renderer)
    {
        // Each matching material is added only once, then every collected material is refreshed,
        // including ones added earlier.
        foreach (var mat in renderer.materials)
        {
            if (mat.shader.name.Contains("SonarObjectHighlight") && !highlightMaterials.Contains(mat))
            {
                highlightMaterials.Add(mat);
            }
        }

        UpdateMaterialProperties();
    }

    void OnDrawGizmosSelected()
    {
        if (sonarOrigin == null) return;

        // Draw max range
        Gizmos.color = sonarColor;
        Gizmos.DrawWireSphere(sonarOrigin.position, maxDistance);

        // Draw current wave position
        if (isPulsing && Application.isPlaying)
        {
            // The gizmo radius is the wave's travel so far; for example, 1.5 seconds at speed 5
            // gives 7.5.
            float currentRadius = sonarTime * waveSpeed;
            Gizmos.color = new Color(sonarColor.r, sonarColor.g, sonarColor.b, 0.5f);
            Gizmos.DrawWireSphere(sonarOrigin.position, currentRadius);
        }
    }
}
