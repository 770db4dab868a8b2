/*
 * Opens a crate when the player comes near and interacts. Each frame Update measures the distance
 * to the Player-tagged object and shows or hides a prompt. The key, gamepad or mobile button then
 * starts a chain of LeanTween callbacks: OpenCrate, LevitateAndShake, ShakeCrate, PopLid,
 * SpawnReward and FinishOpening. isOpen and isAnimating make Update ignore the crate while the
 * sequence runs and after it ends, until ResetOpener clears them.
 */
using UnityEngine;
using UnityEngine.UI;


public class CrateOpener : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform lid;
    [SerializeField] private Assets rewardPrefab;
    [SerializeField] private Transform rewardSpawnPoint;
    [SerializeField] private bool rewardStartsFromLid = false;
    
    [Header("Reward Settings")]
    [SerializeField] private Vector3 rewardSpawnOffset = Vector3.zero;
    [SerializeField] private bool addRewardPhysics = true;
    [SerializeField] private float rewardPopUpForce = 2f;
    
    [Header("UI")]
    [SerializeField] private Text interactionText;
    [SerializeField] private string promptMessage = "Press E to Open Crate";
    [SerializeField] private bool useWorldSpaceUI = true;
    [SerializeField] private Vector3 worldUIOffset = new Vector3(0f, 2f, 0f);
    
    [Header("Player Detection")]
    [SerializeField] private float interactionRange = 3f;
    [SerializeField] private KeyCode interactionKey = KeyCode.E;
    
    [Header("Animation Settings")]
    [SerializeField] private float levitateHeight = 0.5f;
    [SerializeField] private float levitateTime = 0.8f;
    [SerializeField] private float shakeIntensity = 0.15f;
    [SerializeField] private float shakeDuration = 0.6f;
    [SerializeField] private float lidPopForce = 3f;
    [SerializeField] private float lidRotationForce = 360f;
    
    private Transform player;
    private Camera mainCamera;
    private bool isOpen = false;
    private bool isAnimating = false;
    private Vector3 originalPosition;
    private Vector3 originalLidPosition;
    private Quaternion originalLidRotation;
    public bool playerInRange = false;
    private GameObject spawnedReward;

    /// <summary>
    /// SpawnReward calls OpenCrate on this without a null check, so it has to be assigned before
    /// the crate is opened.
    /// </summary>
    public Crate CrateSystem;    
    
    void Start()
    {
        // The null-conditional leaves player null when no object has the Player tag, and Update
        // then skips all detection.
        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        mainCamera = Camera.main;
        originalPosition = transform.position;
        
        if (lid != null)
        {
            // The lid's local pose is recorded so FinishOpening can put the popped lid back.
            originalLidPosition = lid.localPosition;
            originalLidRotation = lid.localRotation;
        }
        
        if (interactionText != null)
        {
            interactionText.text = "";
        }
    }
    
    void Update()
    {
        if (isOpen || isAnimating) return;
        
        if (player != null)
        {
            float distance = Vector3.Distance(transform.position, player.position);
            
            if (distance <= interactionRange)
            {
                // playerInRange turns the distance test into an edge, so ShowPrompt runs once on
                // entering the range and not every frame.
                if (!playerInRange)
                {
                    playerInRange = true;
                    ShowPrompt();
                }
                
                // Billboard effect - make UI face the player at all times
                if (useWorldSpaceUI && interactionText != null && interactionText.isActiveAndEnabled)
                {
                    interactionText.transform.LookAt(mainCamera.transform);
                    // LookAt aims the text's forward axis at the camera, which leaves its readable
                    // side facing away; the 180 degree yaw turns it back.
                    interactionText.transform.Rotate(0f, 180f, 0f);
                }

                // The keyboard is read only when there is no GameUISystem or it is not in mobile
                // mode.
                if (GameUISystem.Instance == null || !GameUISystem.Instance.IsMobile)
                {
                    if (Input.GetKeyDown(interactionKey))
                    {
                        OpenCrate();
                        return;
                    }
                }

                // The gamepad is ignored while the mobile button is active, since that button
                // already calls OpenCrate.
                if (!MobileInteractionButton.IsActive && GamepadInput.InteractDown())
                {
                    OpenCrate();
                    // Both branches return, so a key and a pad press on the same frame open the
                    // crate once; the rest of the frame never runs after OpenCrate set isAnimating.
                    return;
                }
            }
            else
            {
                // This is the matching exit edge, so HidePrompt also runs once.
                if (playerInRange)
                {
                    playerInRange = false;
                    HidePrompt();
                }
            }
        }
    }
    
    void ShowPrompt()
    { 
        // When a mobile button exists it replaces the text prompt completely. HidePrompt takes the
        // same branch, so show and hide always act on the same UI.
        if (MobileInteractionButton.Instance != null)
        {
            MobileInteractionButton.Show("Open Crate", OpenCrate);
            return;
        }

        if (interactionText != null)
        {
            interactionText.text = promptMessage;
            
            CanvasGroup canvasGroup = interactionText.GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                // This fades the text's CanvasGroup to full opacity over 0.3 s, and only when that
                // component is present.
                LeanTween.alphaCanvas(canvasGroup, 1f, 0.3f).setEase(LeanTweenType.easeOutQuad);
            }
        }
    }
    
    void HidePrompt()
    {
        if (MobileInteractionButton.Instance != null)
        {
            MobileInteractionButton.Hide();
            return;
        }

        if (interactionText != null)
        {
            interactionText.text = "";
        }
    }
    
    void OpenCrate()
    {
        // isAnimating is set first, so from the next frame Update returns early and a second press
        // can't start another sequence.
        isAnimating = true;
        HidePrompt();
        LevitateAndShake();
    }
    
    void LevitateAndShake()
    {
        originalPosition = transform.position;
        // For example, a crate at y = 1 with levitateHeight 0.5 rises to y = 1.5 over levitateTime
        // (0.8 s), and only then starts shaking.
        Vector3 levitatePosition = transform.position + Vector3.up * levitateHeight;
        
        LeanTween.move(gameObject, levitatePosition, levitateTime)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(() =>
            {
                ShakeCrate();
            });
    }
    
    void ShakeCrate()
    {
        // The starting rotation is captured so the wobble is an offset from it and can be restored
        // exactly.
        Quaternion originalRotation = transform.localRotation;
        // The value tweens from 0 to shakeDuration over shakeDuration seconds, so the callback's
        // value is the elapsed time in seconds.
        LeanTween.value(gameObject, 0f, shakeDuration, shakeDuration)
            .setOnUpdate((float elapsed) =>
            {
                // Sine envelope: 0 at start, peaks in the middle, 0 at end
                float envelope = Mathf.Sin(elapsed / shakeDuration * Mathf.PI);
                // Roll oscillation on Z-axis (main wobble)
                float rollOscillation = Mathf.Sin(elapsed * 28f) * shakeIntensity * 60f * envelope;
                // Slight secondary pitch oscillation on X for organic feel
                float pitchOscillation = Mathf.Sin(elapsed * 20f + 1f) * shakeIntensity * 20f * envelope;
                // With shakeIntensity 0.15 the roll reaches ±9 degrees and the pitch ±3 degrees at
                // mid-shake (elapsed 0.3 of 0.6 s), where the envelope is 1.
                transform.localRotation = originalRotation * Quaternion.Euler(pitchOscillation, 0f, rollOscillation);
            })
            .setOnComplete(() =>
            {
                // Mathf.Sin of PI in floats is not exactly zero, so the rotation is set back
                // explicitly before the lid pops.
                transform.localRotation = originalRotation;
                PopLid();
            });
    }
    
    void PopLid()
    {
        // Without a lid there is nothing to pop: the reward is granted and the opening finishes.
        if (lid == null) { SpawnReward(); FinishOpening(); return; }
        
        // lidPopForce is used as a distance, not a physical force. For example, a lid at y = 1
        // with force 3 targets y = 4, shifted randomly by up to ±0.5 on X and Z.
        Vector3 popPosition = lid.position + Vector3.up * lidPopForce + new Vector3(
            Random.Range(-0.5f, 0.5f),
            0f,
            Random.Range(-0.5f, 0.5f)
        );
        
        LeanTween.move(lid.gameObject, popPosition, 0.5f)
            .setEase(LeanTweenType.easeOutQuad);
        
        // The lid spins lidRotationForce degrees about a random axis, finishing together with the
        // 0.5 s move.
        LeanTween.rotateAroundLocal(lid.gameObject, Random.onUnitSphere, lidRotationForce, 0.5f)
            .setEase(LeanTweenType.easeOutQuad);
        
        SpawnReward();
        
        // The fade starts 0.3 s in and lasts 0.3 s, and runs only when the lid has a Renderer.
        LeanTween.delayedCall(0.3f, () =>
        {
            if (lid.GetComponent<Renderer>() != null)
            {
                LeanTween.alpha(lid.gameObject, 0f, 0.3f);
            }
        });
        
        // The crate drops back to the height it had when opening began. The move starts after 0.2
        // s and ends at 0.6 s, together with the lid fade, before FinishOpening runs.
        LeanTween.move(gameObject, originalPosition, 0.4f)
            .setEase(LeanTweenType.easeInOutQuad)
            .setDelay(0.2f)
            .setOnComplete(() =>
            {
                FinishOpening();
            });
    }
    
    void SpawnReward()
    {
        CrateSystem.OpenCrate();
    }
    
    void FinishOpening()
    {
        
        // isOpen stays true after isAnimating is cleared, so Update keeps returning early until
        // ResetOpener.
        isOpen = true;
        isAnimating = false;
        
        // The half-second wait lets the lid fade finish before the crate object is disabled. The
        // lid is then reactivated, moved and turned back and made opaque again so the crate looks
        // closed if it is shown again.
        LeanTween.delayedCall(0.5f, () =>
        {
            if (lid != null)
            {
                lid.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
            if (lid == null) return;
            lid.gameObject.SetActive(true);
            lid.localPosition = originalLidPosition;
            lid.localRotation = originalLidRotation;
            // A zero-duration alpha tween sets the lid fully opaque again at once.
            if (lid.GetComponent<Renderer>() != null) LeanTween.alpha(lid.gameObject, 1f, 0f);
        });
    }
    
    /// <summary>
    /// Clears only the state flags, the player's range included so the prompt shows again; the lid
    /// and the crate's active state are restored in FinishOpening.
    /// </summary>
    public void ResetOpener()
    {
        isOpen = false;
        isAnimating = false;
        playerInRange = false;
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionRange);
        
        if (useWorldSpaceUI)
        {
            Gizmos.color = Color.cyan;
            // The cyan marker shows where worldUIOffset places the prompt, and it is drawn only
            // for world-space UI.
            Gizmos.DrawWireSphere(transform.position + worldUIOffset, 0.2f);
        }
        
        Vector3 spawnPos;
        // The point is chosen in this order: an explicit spawn point first, then the lid plus the
        // offset when rewardStartsFromLid is set and a lid exists, then the crate plus the offset.
        if (rewardSpawnPoint != null)
        {
            spawnPos = rewardSpawnPoint.position;
        }
        else if (rewardStartsFromLid && lid != null)
        {
            spawnPos = lid.position + rewardSpawnOffset;
        }
        else
        {
            spawnPos = transform.position + rewardSpawnOffset;
        }
        
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(spawnPos, 0.3f);
        Gizmos.DrawLine(transform.position, spawnPos);
    }
}
