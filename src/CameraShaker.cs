/*
 * Produces per-frame camera position and rotation offsets from Perlin noise that fade out over a
 * shake's duration; it never moves a Transform itself, and another component reads
 * CurrentPositionOffset and CurrentRotationOffset and applies them. Shake and ShakeCustom both
 * build a ShakeProfile and hand it to TriggerShake, which stops any running shake and starts
 * ShakeRoutine. ShakeRoutine advances the noise seeds, samples noise each frame, then eases to
 * zero through SettleRoutine. The first instance to Awake becomes Instance, and Start randomizes
 * the six seeds.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Professional shake system using Perlin noise.
/// Shake API: CameraShaker.Instance.Shake(CameraShaker.ShakePreset.Light)
/// Apply CurrentPositionOffset and CurrentRotationOffset in LateUpdate on the camera Transform.
/// </summary>
public class CameraShaker : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake by the first CameraShaker; a later one destroys its own GameObject
    /// instead.
    /// </summary>
    public static CameraShaker Instance { get; private set; }

    #region Shake Definitions

    /// <summary>
    /// GetProfile maps each value to one of the five serialized profiles below.
    /// </summary>
    public enum ShakePreset
    {
        Micro,
        Light,
        Medium,
        Heavy,
        Catastrophic
    }

    /// <summary>
    /// Duration is in seconds, and Roughness scales elapsed time into noise time. FadeOutExponent
    /// shapes the fade (1 - progress)^exponent, and both magnitudes are multiplied by
    /// GlobalIntensityMultiplier.
    /// </summary>
    [System.Serializable]
    public struct ShakeProfile
    {
        public float Duration;
        public float Magnitude;
        public float Roughness;
        public float FadeOutExponent;
        public float RotationMagnitude;
    }

    #endregion

    #region Serialized Config

    /// <summary>
    /// GetProfile returns these structs by value, so a running shake is unaffected by Inspector
    /// edits to them.
    /// </summary>
    [Header("Preset Profiles")]
    public ShakeProfile MicroProfile = new ShakeProfile
    {
        Duration = 0.08f, Magnitude = 0.02f, Roughness = 8f, FadeOutExponent = 1.5f, RotationMagnitude = 0.1f
    };

    public ShakeProfile LightProfile = new ShakeProfile
    {
        Duration = 0.18f, Magnitude = 0.06f, Roughness = 12f, FadeOutExponent = 2f, RotationMagnitude = 0.3f
    };

    public ShakeProfile MediumProfile = new ShakeProfile
    {
        Duration = 0.28f, Magnitude = 0.14f, Roughness = 15f, FadeOutExponent = 2f, RotationMagnitude = 0.7f
    };

    public ShakeProfile HeavyProfile = new ShakeProfile
    {
        Duration = 0.45f, Magnitude = 0.28f, Roughness = 18f, FadeOutExponent = 2.5f, RotationMagnitude = 1.4f
    };

    public ShakeProfile CatastrophicProfile = new ShakeProfile
    {
        Duration = 0.70f, Magnitude = 0.50f, Roughness = 20f, FadeOutExponent = 3f, RotationMagnitude = 2.5f
    };

    /// <summary>
    /// Read once when a shake starts, so changing it mid-shake only affects later shakes.
    /// </summary>
    [Header("Global Controls")]
    [Range(0f, 2f)]
    public float GlobalIntensityMultiplier = 1f;

    /// <summary>
    /// The axis flags are read every frame, so toggling them changes a running shake. Roll depends
    /// only on IncludeRoll, not on ShakeRotation.
    /// </summary>
    [Header("Axis Control")]
    public bool ShakeX = true;
    public bool ShakeY = true;
    public bool ShakeZ = false;
    public bool ShakeRotation = true;
    public bool IncludeRoll = true;

    #endregion

    #region Runtime State

    /// <summary>
    /// Null when idle; cleared at normal completion and by StopShake.
    /// </summary>
    private Coroutine _shakeCoroutine;

    /// <summary>
    /// Each channel has its own seed, so the axes sample different regions of the noise field and
    /// don't move in lockstep.
    /// </summary>
    private float _seedX;
    private float _seedY;
    private float _seedZ;
    private float _seedRX;
    private float _seedRY;
    private float _seedRZ;

    /// <summary>
    /// Shared by the position and rotation checks, so only the first NaN of either kind is ever
    /// logged.
    /// </summary>
    private bool _hasLoggedNaNWarning;

    public Vector3 CurrentPositionOffset { get; private set; }
    public Vector3 CurrentRotationOffset { get; private set; }

    #endregion

    #region Unity Lifecycle

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        RandomizeSeeds();
    }

    #endregion

    #region Public API

    public void Shake(ShakePreset preset)
    {
        // Shake(Heavy) runs HeavyProfile: 0.45 s, magnitude 0.28.
        TriggerShake(GetProfile(preset));
    }

    /// <summary>
    /// With the default rotationMagnitude of 0, only position shakes.
    /// </summary>
    public void ShakeCustom(
        float duration,
        float magnitude,
        float roughness,
        float fadeOutExponent = 2f,
        float rotationMagnitude = 0f)
    {
        var profile = new ShakeProfile
        {
            Duration = duration,
            Magnitude = magnitude,
            Roughness = roughness,
            FadeOutExponent = fadeOutExponent,
            RotationMagnitude = rotationMagnitude
        };

        TriggerShake(profile);
    }

    /// <summary>
    /// Zeroes the offsets at once, with no settle phase.
    /// </summary>
    public void StopShake()
    {
        if (_shakeCoroutine != null)
        {
            StopCoroutine(_shakeCoroutine);
            _shakeCoroutine = null;
        }

        CurrentPositionOffset = Vector3.zero;
        CurrentRotationOffset = Vector3.zero;
    }

    #endregion

    #region Core Shake Logic

    /// <summary>
    /// A new shake replaces the current one without blending, so the offsets jump straight to the
    /// new noise values.
    /// </summary>
    private void TriggerShake(ShakeProfile profile)
    {
        // Restart cleanly
        if (_shakeCoroutine != null)
            StopCoroutine(_shakeCoroutine);

        _shakeCoroutine = StartCoroutine(ShakeRoutine(profile));
    }

    private IEnumerator ShakeRoutine(ShakeProfile profile)
    {
        float elapsed = 0f;
        // Clamped so a zero or negative duration can't divide by zero below.
        float duration = Mathf.Max(profile.Duration, 0.001f);

        // With the Medium profile and a multiplier of 1.5, mag = 0.14 × 1.5 = 0.21.
        float mag = profile.Magnitude * GlobalIntensityMultiplier;
        float rotMag = profile.RotationMagnitude * GlobalIntensityMultiplier;

        float roughness = profile.Roughness;
        float exponent = profile.FadeOutExponent;

        AdvanceSeeds(roughness);

        while (elapsed < duration)
        {
            // Time is added before sampling, so the first frame is already partly faded, and the
            // last frame can overshoot the duration.
            elapsed += Time.deltaTime;

            // For the Light profile at elapsed 0.09, normalized is 0.5 and fade = 0.5² = 0.25.
            float normalized = elapsed / duration;

            // Smooth fade-out
            float fade = Mathf.Pow(
                1f - normalized,
                exponent);

            // An overshoot makes the base negative, and Pow with a fractional exponent such as 2.5
            // then gives NaN, which is forced to 0.
            if (float.IsNaN(fade) || float.IsInfinity(fade) || fade < 0f)
                fade = 0f;

            // Roughness sets how fast the sampling point moves through the noise; for Light at
            // elapsed 0.09, t = 1.08.
            float t = elapsed * roughness;

            float posX = ShakeX ? SampleNoise(_seedX, t) * mag * fade : 0f;
            float posY = ShakeY ? SampleNoise(_seedY, t) * mag * fade : 0f;
            float posZ = ShakeZ ? SampleNoise(_seedZ, t) * mag * fade : 0f;

            float rotX = ShakeRotation ? SampleNoise(_seedRX, t) * rotMag * fade : 0f;
            float rotY = ShakeRotation ? SampleNoise(_seedRY, t) * rotMag * fade : 0f;
            // Roll gets 35% of the rotation magnitude; a Heavy peak is about 1.4 × 0.35 = 0.49.
            float rotZ = IncludeRoll ? SampleNoise(_seedRZ, t) * rotMag * 0.35f * fade : 0f;

            CurrentPositionOffset = new Vector3(posX, posY, posZ);
            CurrentRotationOffset = new Vector3(rotX, rotY, rotZ);

            // NaN guard with fallback
            if (float.IsNaN(posX) || float.IsNaN(posY) || float.IsNaN(posZ))
            {
                // The offsets are replaced before the yield, so readers never see a NaN offset.
                CurrentPositionOffset = Vector3.zero;
                if (!_hasLoggedNaNWarning)
                {
                    Debug.LogWarning("CameraShaker: NaN in position offset – clamped");
                    _hasLoggedNaNWarning = true;
                }
            }
            if (float.IsNaN(rotX) || float.IsNaN(rotY) || float.IsNaN(rotZ))
            {
                CurrentRotationOffset = Vector3.zero;
                if (!_hasLoggedNaNWarning)
                {
                    Debug.LogWarning("CameraShaker: NaN in rotation offset – clamped");
                    _hasLoggedNaNWarning = true;
                }
            }

            yield return null;
        }

        // Brief settle to zero using damped interpolation; run inside this routine, so stopping it
        // stops the settle too
        yield return SettleRoutine(0.04f);

        // Guarantees exact zero whatever the settle's last frame produced.
        CurrentPositionOffset = Vector3.zero;
        CurrentRotationOffset = Vector3.zero;

        // Cleared so StopShake and TriggerShake skip stopping a finished coroutine.
        _shakeCoroutine = null;
    }

    private IEnumerator SettleRoutine(float settleDuration)
    {
        float elapsed = 0f;

        // Starts from the last noise frame's offsets; if one frame's deltaTime exceeds
        // settleDuration, the settle finishes in that frame.
        Vector3 startPos = CurrentPositionOffset;
        Vector3 startRot = CurrentRotationOffset;

        while (elapsed < settleDuration)
        {
            elapsed += Time.deltaTime;
            // t can pass 1 on the last frame; Vector3.Lerp clamps it, so the offset never passes
            // zero.
            float t = elapsed / settleDuration;

            CurrentPositionOffset =
                Vector3.Lerp(startPos, Vector3.zero, t);

            CurrentRotationOffset =
                Vector3.Lerp(startRot, Vector3.zero, t);

            yield return null;
        }

        CurrentPositionOffset = Vector3.zero;
        CurrentRotationOffset = Vector3.zero;
    }

    #endregion

    #region Utilities

    private float SampleNoise(float seed, float time)
    {
        // Mathf.PerlinNoise returns about 0 to 1. Subtracting 0.5 and doubling gives roughly -1 to
        // 1, and the 0.471 factor walks a diagonal path through the 2D field.
        float noise = Mathf.PerlinNoise(seed + time, seed + time * 0.471f) - 0.5f + 0.0004f;
        return noise * 2f;
    }

    private void RandomizeSeeds()
    {
        // Seeds lie between 0 and 99999, spreading the channels far apart in the noise field.
        _seedX = Random.Range(0f, 99999f);
        _seedY = Random.Range(0f, 99999f);
        _seedZ = Random.Range(0f, 99999f);

        _seedRX = Random.Range(0f, 99999f);
        _seedRY = Random.Range(0f, 99999f);
        _seedRZ = Random.Range(0f, 99999f);
    }

    private void AdvanceSeeds(float roughness)
    {
        // Prevent identical repeats between successive shakes
        float drift = roughness * 0.12f;

        _seedX += drift * 1f;
        _seedY += drift * 1.33f;
        _seedZ += drift * 0.77f;

        _seedRX += drift * 1.11f;
        _seedRY += drift * 0.95f;
        _seedRZ += drift * 1.22f;
    }

    private ShakeProfile GetProfile(ShakePreset preset)
    {
        switch (preset)
        {
            case ShakePreset.Micro:
                return MicroProfile;

            case ShakePreset.Light:
                return LightProfile;

            case ShakePreset.Medium:
                return MediumProfile;

            case ShakePreset.Heavy:
                return HeavyProfile;

            case ShakePreset.Catastrophic:
                return CatastrophicProfile;
        }

        // Reached only for an enum value outside the five cases, which then behaves like Light.
        return LightProfile;
    }

    #endregion
}
