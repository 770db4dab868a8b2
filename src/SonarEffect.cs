using UnityEngine;

/// <summary>
/// Drives the pulse on one material. Origin and elapsed time go to the shader every frame; the look
/// values are set only in Start and OnValidate.
/// </summary>
public class SonarEffect : MonoBehaviour
{
    [Header("Sonar Settings")]
    [SerializeField] private float pulseInterval = 2f; // Time between sonar pulses
    [SerializeField] private bool autoRepeat = true; // Whether to automatically repeat the sonar effect

    [Header("Visual Settings")]
    [SerializeField] private Color sonarColor = new Color(0, 1, 1, 1); // Cyan by default
    [SerializeField] private float ringWidth = 0.1f; // Width of the sonar ring
    [SerializeField] private float waveSpeed = 5f; // Speed of the expanding sonar wave
    [SerializeField] private float maxDistance = 20f; // Maximum distance the sonar reaches
    [SerializeField] private float intensity = 2f; // Overall intensity of the effect

    [SerializeField] private Material sonarMaterial; // Material with the sonar effect shader
    [SerializeField] private Transform sonarOrigin; // Origin point of the sonar

    private float timer = 0f;
    private float sonarTime = 0f;
    private bool isPulsing = false;

    // Shader property IDs for better performance
    private static readonly int SonarOriginID = Shader.PropertyToID("_SonarOrigin");
    private static readonly int SonarTimeID = Shader.PropertyToID("_SonarTime");
    private static readonly int SonarColorID = Shader.PropertyToID("_SonarColor");
    private static readonly int RingWidthID = Shader.PropertyToID("_RingWidth");
    private static readonly int WaveSpeedID = Shader.PropertyToID("_WaveSpeed");
    private static readonly int MaxDistanceID = Shader.PropertyToID("_MaxDistance");
    private static readonly int IntensityID = Shader.PropertyToID("_Intensity");

    void Start()
    {
        if (sonarOrigin == null)
        {
            sonarOrigin = transform;
        }

        if (sonarMaterial == null)
        {
            Debug.LogError("Sonar material not assigned!");
            return;
        }

        // Set initial material properties
        UpdateMaterialProperties();
    }

    void Update()
    {
        if (sonarMaterial == null) return;

        if (autoRepeat)
        {
            timer += Time.deltaTime;
            // The timer resets to zero, so any leftover time is dropped. A new pulse restarts the
            // wave even if the last one hasn't finished.
            if (timer >= pulseInterval)
            {
                TriggerPulse();
                timer = 0f;
            }
        }

        if (isPulsing)
        {
            sonarTime += Time.deltaTime;

            // End pulsing when wave has gone far enough
            if (sonarTime * waveSpeed >= maxDistance)
            {
                isPulsing = false;
                sonarTime = 0f;
            }
        }

        // Update shader globals
        sonarMaterial.SetVector(SonarOriginID, sonarOrigin.position);
        sonarMaterial.SetFloat(SonarTimeID, sonarTime);
    }

    // Public method to trigger a single sonar pulse
    public void TriggerPulse()
    {
        isPulsing = true;
        sonarTime = 0f;
    }

    // Update material properties from inspector values
    private void UpdateMaterialProperties()
    {
        // OnValidate can run in the editor before Start has checked the material.
        if (sonarMaterial == null) return;

        sonarMaterial.SetColor(SonarColorID, sonarColor);
        sonarMaterial.SetFloat(RingWidthID, ringWidth);
        sonarMaterial.SetFloat(WaveSpeedID, waveSpeed);
        sonarMaterial.SetFloat(MaxDistanceID, maxDistance);
        sonarMaterial.SetFloat(IntensityID, intensity);
    }

    // Called whenever a value is changed in the inspector
    private void OnValidate()
    {
        // Changing colour, width, speed, distance or intensity from a script at runtime does not
        // reach the shader until this runs.
        UpdateMaterialProperties();
    }
}
