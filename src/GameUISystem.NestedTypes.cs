using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial popups plus in-gameplay entity/asset info cards and the win screen.
/// </summary>
public partial class GameUISystem : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned icons referenced by EntityInfo.Icon / AssetInfo.Name
    /// keys.
    /// </summary>
    [System.Serializable]
    public class UIIcons
    {
        /// <summary>
        /// Each Header labels the Inspector group for the sprites declared on its line; it has no
        /// effect on how the fields serialize.
        /// </summary>
        [Header("HUD")]       public Sprite PauseButton, CloseButton;
        [Header("Entities")]  public Sprite LogicBomb, Drone, Trojan;
        [Header("Pause")]     public Sprite Resume, Restart, Mute, Unmute,
                                            KnowledgeDome, DarkModeOn, DarkModeOff;
        [Header("Game Over")] public Sprite GameOverSkull;
        [Header("Confidentiality")] public Sprite SecretVault, PIIDataDrive, CrownJewel;
        [Header("Integrity")]       public Sprite AncientScrolls, TrustworthyMap,
                                                  Crown, AssetArmorModeler;
        [Header("Availability")]    public Sprite RoyalCommunicationDevice, DigitalWand,
                                                  NetworkRouter;

        /// <summary>
        /// Tooltips appear only when hovering the field in the Inspector and have no effect at
        /// runtime.
        /// </summary>
        [Header("Win Screen")]
        [Tooltip("Trophy icon shown in the win card centre cell.")]
        public Sprite WinTrophy;
        [Tooltip("Filled star (earned).")]
        public Sprite WinStarFilled;
        [Tooltip("Empty star (not earned).")]
        public Sprite WinStarEmpty;
        [Tooltip("Clock / timer icon used in the Completion Time bento tile.")]
        public Sprite WinTimeClock;
        [Tooltip("Medal / time-bonus icon used in the Time Score bento tile.")]
        public Sprite WinTimeMedal;
        [Tooltip("Shield icon used in the Tower Health bento tile and score breakdown row.")]
        public Sprite WinShield;
        [Tooltip("Heart icon used in the Player Health bento tile.")]
        public Sprite WinPlayerHeart;

        [Header("Pause Extra")]
        [Tooltip("Icon for the Instructions button in the pause menu.")]
        public Sprite Instructions;
        [Tooltip("Icon for the Quit Game button in the pause menu.")]
        public Sprite Quit;
        [Tooltip("Icon for the Give Feedback button in the pause menu and game over screen.")]
        public Sprite Feedback;

        [Header("Cybersec Concepts")]
        [Tooltip("Icon for the Virus knowledge dome entry.")]
        public Sprite Virus;
        [Tooltip("Icon for the Confidentiality knowledge dome entry.")]
        public Sprite ConfidentialityConcept;
        [Tooltip("Icon for the Authentication knowledge dome entry.")]
        public Sprite Authentication;
        [Tooltip("Icon for the Encryption knowledge dome entry.")]
        public Sprite Encryption;
        [Tooltip("Icon for the Integrity concept knowledge dome entry.")]
        public Sprite IntegrityConcept;
        [Tooltip("Icon for the Availability concept knowledge dome entry.")]
        public Sprite AvailabilityConcept;

        [Header("Fallback")]  public Sprite UnknownEntity, UnknownAsset;
    }

    // --- Entity + asset info content ----------------------------------------

    enum Kind { Enemy, Asset }

    /// <summary>
    /// Content for one enemy or asset card. It is a class so that the card and whatever built it
    /// share a single instance, which lets IconSprite be filled in later.
    /// </summary>
    class EInfo
    {
        public string Title, Eyebrow, Tag, Icon, SecHdr, Body;
        public string MoreBody;                  // optional second body paragraph
        public Color Accent, Dim;
        public Sprite      IconSprite;   // from UIIcons by Icon key; null until applied
        public QuizQ[]     Quiz;         // optional; null/empty = no quiz
    }

    /// <summary>
    /// Because this is a struct, copying a QuizQ still shares its Options array, so editing the
    /// options through one copy changes every copy.
    /// </summary>
    struct QuizQ
    {
        public string   Question;
        public string[] Options;
        public int      Answer;
    }

    /// <summary>
    /// One row of the instructions popout: a key badge with a keyboard payload
    /// (<see cref="KbKey"/>) and a gamepad payload (<see cref="GpKey"/>), each
    /// with its own accent colour.
    /// </summary>
    struct InstrRow
    {
        /// <summary>
        /// The struct copies only the references to the label and background, so writing through
        /// any copy of a row changes the same UI objects.
        /// </summary>
        public TextMeshProUGUI KeyLbl;
        public Image           KeyBg;
        public string          KbKey;      // e.g. "{ICON_ZoomOut}" / "Z" / "{IconLB}/{IconRB}"
        public Color           KbAccent;
        public string          GpKey;      // e.g. "{IconX}" / "{IconA}+{IconY}"  (id, not a name)
        public Color           GpAccent;
    }

    /// <summary>
    /// One stacked, close-on-tap connection prompt.
    /// </summary>
    struct ObPrompt
    {
        public string Key;        // unique identity for dedupe (channel / action:target / connector)
        public string Message;    // instruction shown to the player
        public Color  Accent;     // accent for the prompt border
        // Gamepad-mode chip(s); empty for prompts that don't have a 1:1
        // gamepad mapping.
        public GamepadIconFactory.Glyph[] Gamepad;
    }

    /// <summary>
    /// Live state for one toast card. It is a class so that the coroutine, target position and
    /// content can be replaced on the card that is already showing.
    /// </summary>
    class ToastCard
    {
        public RectTransform RT;
        public Image         Bg, TileBg, Fill;
        public TextMeshProUGUI TileIcon, Eyebrow, Title, Hint;
        public Image TileImg;
        public Image GamepadBadge;   // mode-indicator chip
        /// <summary>
        /// Handle of the coroutine currently animating this card. A running coroutine can only be
        /// stopped through this handle on the MonoBehaviour that started it.
        /// </summary>
        public Coroutine Co;
        public EInfo Info;           // content the live card was built from
        public string Key;           // entity/asset identity
        public float TargetY;        // rest position
    }

    // --- Win screen score -----------------------------------------------------

    struct WinScore
    {
        public int   TimePoints;
        public int   TowerHealthPoints;
        public int   PlayerHealthPoints;
        public int   Total;
        public float ElapsedSeconds;
    }
}
