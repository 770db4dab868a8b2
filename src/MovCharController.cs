using UnityEngine;

namespace GENX.Controls
{
    /// <summary>
    /// The player's movement component. PlayerController hands it the world-space walk direction
    /// and the jump press once a frame; it walks the CharacterController, turns the player toward
    /// the walk direction, applies gravity and allows a jump plus one mid-air jump ("Jump &amp;
    /// double jump" in the onboarding prompts).
    /// </summary>
    public class MovCharController : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("Animator on the player's model; AssetController also drives its asset triggers.")]
        public Animator PlayerAnimator;
        [Tooltip("Found on this object when left empty.")]
        public CharacterController Controller;

        [Header("Movement")]
        public float MoveSpeed = 6f;
        [Tooltip("Degrees per second the player turns toward the walk direction")]
        public float TurnSpeed = 720f;

        [Header("Jump")]
        public float JumpHeight = 1.5f;
        public float Gravity = -25f;
        [Tooltip("Jumps allowed before landing (2 = double jump)")]
        public int MaxJumps = 2;

        public bool IsGrounded { get; private set; } = true;

        private float _verticalSpeed;
        private int _jumpsUsed;

        void Awake()
        {
            if (Controller == null) Controller = GetComponent<CharacterController>();
        }

        /// <summary>
        /// One frame of movement. move is a world-space direction on the ground plane of length
        /// 0..1 (stick deflection scales the speed); faceMove turns the player toward it, which the
        /// caller switches off while aiming.
        /// </summary>
        public void Tick(Vector3 move, bool jump, bool faceMove)
        {
            if (Controller == null) return;
            float dt = Time.deltaTime;

            // A small downward speed keeps the controller pressed on the ground so isGrounded holds.
            if (IsGrounded && _verticalSpeed <= 0f) { _verticalSpeed = -2f; _jumpsUsed = 0; }

            if (jump && _jumpsUsed < MaxJumps)
            {
                // v = sqrt(2gh) reaches JumpHeight at the top of the arc.
                _verticalSpeed = Mathf.Sqrt(2f * JumpHeight * -Gravity);
                _jumpsUsed++;
                if (PlayerAnimator != null) PlayerAnimator.SetTrigger("Jump");
            }
            _verticalSpeed += Gravity * dt;

            Vector3 step = move * MoveSpeed * dt;
            step.y = _verticalSpeed * dt;
            Controller.Move(step);
            IsGrounded = Controller.isGrounded;

            if (faceMove && move.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation,
                    Quaternion.LookRotation(move), TurnSpeed * dt);

            if (PlayerAnimator != null)
            {
                PlayerAnimator.SetFloat("Speed", move.magnitude);
                PlayerAnimator.SetBool("Grounded", IsGrounded);
            }
        }
    }
}
