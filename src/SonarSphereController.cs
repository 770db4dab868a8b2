/*
 * Plays a repeating sonar pulse by growing this object's scale each frame and pushing appearance
 * settings into shader properties on a material. TriggerPulse starts a pulse: it turns on emission
 * of both particle systems, resets radius and scale to startRadius, plays an optional ping and
 * sets isExpanding. Update grows currentRadius until it reaches maxRadius. With autoRepeat, timer
 * then counts up to repeatInterval and fires the next pulse; otherwise the scale is reset and both
 * emitters are switched off.
 */
using UnityEngine;

public class SonarSphereController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Material sonarMaterial;
    [SerializeField] private MeshRenderer meshRenderer;
    
    [Header("Expansion Settings")]
    [SerializeField] private float startRadius = 0.1f;
    [SerializeField] private float maxRadius = 20f;
    [SerializeField] private float expansionSpeed = 5f;
    [SerializeField] private bool autoRepeat = true;
    [SerializeField] private float repeatInterval = 3f;
    
    [Header("Visual Settings")]
    [SerializeField] private Color sonarColor = new Color(0f, 1f, 1f, 1f);
    [SerializeField] private Color edgeColor = new Color(0f, 3f, 3f, 1f);
    [SerializeField] private float pulseSpeed = 1f;
    [SerializeField] private float pulseFrequency = 2f;
    
    [Header("Edge Settings")]
    [SerializeField] private float edgeThickness = 0.05f;
    [SerializeField] private float edgeIntensity = 3f;
    
    [Header("Intersection Animation")]
    [SerializeField] private float intersectionPower = 5f;
    [SerializeField] private float intersectionPulseSpeed = 3f;
    [SerializeField] private float intersectionPulseScale = 2f;

    [Header("Audio (Optional)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pingSound;

    /// <summary>
    /// currentRadius drives the X and Z scale, isExpanding picks between growing and waiting in
    /// Update, and timer counts the wait after a pulse ends.
    /// </summary>
    private float currentRadius;
    private bool isExpanding;
    private float timer;

    public ParticleSystem secondaryFX;
    public ParticleSystem sec;
    
    /// <summary>
    /// Each property name is converted to an integer ID once, so the Set calls skip a string
    /// lookup.
    /// </summary>
    private static readonly int SonarColorID = Shader.PropertyToID("_SonarColor");
    private static readonly int EdgeColorID = Shader.PropertyToID("_EdgeColor");
    private static readonly int PulseSpeedID = Shader.PropertyToID("_PulseSpeed");
    private static readonly int PulseFrequencyID = Shader.PropertyToID("_PulseFrequency");
    private static readonly int EdgeThicknessID = Shader.PropertyToID("_EdgeThickness");
    private static readonly int EdgeIntensityID = Shader.PropertyToID("_EdgeIntensity");
    private static readonly int IntersectionPowerID = Shader.PropertyToID("_IntersectionPower");
    private static readonly int IntersectionPulseSpeedID = Shader.PropertyToID("_IntersectionPulseSpeed");
    private static readonly int IntersectionPulseScaleID = Shader.PropertyToID("_IntersectionPulseScale");

    void Start()
    {
        if (meshRenderer == null)
            meshRenderer = GetComponent<MeshRenderer>();

        // Renderer.material returns a copy unique to this renderer, so the writes below affect
        // only this sphere.
        if (sonarMaterial == null && meshRenderer != null)
            sonarMaterial = meshRenderer.material;

        transform.localScale = new Vector3(1f, 0.2f, 1f) * currentRadius;
        UpdateMaterialProperties();
        
        // Without autoRepeat, nothing expands until TriggerPulse is called from elsewhere.
        if (autoRepeat)
            TriggerPulse();
    }

    void Update()
    {
        if (isExpanding)
        {
            // With the defaults, growing from 0.1 to 20 at 5 units per second takes about 3.98
            // seconds; with the 3 second wait, a pulse starts roughly every 7 seconds.
            currentRadius += expansionSpeed * Time.deltaTime;
            Vector3 newScale = new Vector3(1f, 0.5f, 1f) * currentRadius;
            // Y stays at 0.5 whatever the radius is.
            transform.localScale = new Vector3(newScale.x, 0.5f, newScale.z);
            
            if (currentRadius >= maxRadius)
            {
                isExpanding = false;
                
                if (autoRepeat)
                {
                    // Because timer restarts here, repeatInterval is measured from the end of a
                    // pulse.
                    timer = 0f;
                }
                else
                {
                    // Reset to small size when not repeating
                    transform.localScale = new Vector3(1f, 0.2f, 1f);
                    var effect = secondaryFX.emission;
                    var effect2 = sec.emission;
                    effect.enabled = false;
                    effect2.enabled = false;
                }
            }
        }
        else if (autoRepeat)
        {
            timer += Time.deltaTime;
            if (timer >= repeatInterval)
            {
                TriggerPulse();
            }
        }
    }

    public void TriggerPulse()
    {
        var secEffect = secondaryFX.emission;
        var secEffect2 = sec.emission;
        secEffect.enabled = true;
        secEffect2.enabled = true;
        // A call during an expansion restarts that pulse from startRadius.
        currentRadius = startRadius;
        transform.localScale = Vector3.one * startRadius;
        isExpanding = true;

        if (audioSource != null && pingSound != null)
        {
            audioSource.PlayOneShot(pingSound);
        }
    }

    private void UpdateMaterialProperties()
    {
        if (sonarMaterial == null) return;

        sonarMaterial.SetColor(SonarColorID, sonarColor);
        sonarMaterial.SetColor(EdgeColorID, edgeColor);
        sonarMaterial.SetFloat(PulseSpeedID, pulseSpeed);
        sonarMaterial.SetFloat(PulseFrequencyID, pulseFrequency);
        
        sonarMaterial.SetFloat(EdgeThicknessID, edgeThickness);
        sonarMaterial.SetFloat(EdgeIntensityID, edgeIntensity);
        sonarMaterial.SetFloat(IntersectionPowerID, intersectionPower);
        sonarMaterial.SetFloat(IntersectionPulseSpeedID, intersectionPulseSpeed);
        sonarMaterial.SetFloat(IntersectionPulseScaleID, intersectionPulseScale);
    }

    /// <summary>
    /// In the editor, inspector edits reach the material without entering play mode.
    /// </summary>
    private void OnValidate()
    {
        UpdateMaterialProperties();
    }

    public void SetExpansionSpeed(float speed) => expansionSpeed = speed;
    /// <summary>
    /// Update reads both values every frame, so they also change a running pulse; a max below the
    /// current radius ends it on the next frame.
    /// </summary>
    public void SetMaxRadius(float radius) => maxRadius = radius;

    /// <summary>
    /// Each visual setter stores its value and then rewrites all nine shader properties.
    /// </summary>
    public void SetSonarColor(Color color)
    {
        sonarColor = color;
        UpdateMaterialProperties();
    }

    public void SetEdgeColor(Color color)
    {
        edgeColor = color;
        UpdateMaterialProperties();
    }

    public void SetEdgeIntensity(float intensity)
    {
        edgeIntensity = intensity;
        UpdateMaterialProperties();
    }

    public void SetIntersectionPower(float power)
    {
        intersectionPower = power;
        UpdateMaterialProperties();
    }

    /// <summary>
    /// The outer wire sphere marks maxRadius and the faint inner one marks startRadius.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = sonarColor;
        Gizmos.DrawWireSphere(transform.position, maxRadius);
        Gizmos.color = new Color(sonarColor.r, sonarColor.g, sonarColor.b, 0.3f);
        Gizmos.DrawWireSphere(transform.position, startRadius);
    }
}
