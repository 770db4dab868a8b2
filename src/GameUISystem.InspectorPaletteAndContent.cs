/*
 * Holds the settings, palette, text content and per-instance state for GameUISystem, and declares
 * no methods. Public fields are serialized by Unity, so values set in the Inspector replace the
 * defaults written here once the component is loaded. Static colors and prompt tables are built
 * once per class, before any instance exists, which lets the instance-level intel dictionary below
 * use the palette constants in its initializer. The arrays and lists near the top are fixed-size
 * slots and collections that the class's methods fill and index, and their sizes set how many quiz
 * options, buttons, rows and stars can be addressed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Coffee.UIEffects;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LeTai.TrueShadow;

/// <summary>
/// GameUISystem — unified Prompts + Toasts + Overlays.
/// </summary>
public partial class GameUISystem : MonoBehaviour
{
    #region Inspector

    /// <summary>
    /// Unity draws a Header label above the field it decorates, so each Header here starts a
    /// labelled group in the Inspector. The default of 7 applies only until the serialized value is
    /// loaded.
    /// </summary>
    [Header("Prompt")]
    public float PromptLifetime = 7f;
    /// <summary>
    /// Prompt card size in pixels, shown in the Inspector under the Prompt heading together with
    /// the lifetime above.
    /// </summary>
    [Header("Prompt")] public float PromptW = 340f;     
    [Header("Prompt")] public float PromptH = 113f;
    /// <summary>
    /// SidebarSlide is a plain float with no Range attribute, so the Inspector accepts any value,
    /// including zero or negative ones.
    /// </summary>
    [Header("Sidebars")] public float SidebarW = 480f;
    [Header("Sidebars")] public float SidebarSlide = 0.40f;

    /// <summary>Width of the Knowledge Dome panel (px).</summary>
    [Header("Sidebars")] public float DomeW     = 440f;

    /// <summary>
    /// Range only limits the Inspector slider to 0.5–1; assignments from code are not clamped. As a
    /// worked value, the default 0.76 against the 1080 reference height named in the tooltip gives
    /// about 821 px.
    /// </summary>
    [Tooltip("Height of the intel sidebar, Learn More, and Quiz panels as a fraction of 1080p (e.g. 0.76 = 76%).")]
    [Range(0.5f, 1f)]
    public float SidebarHeightFraction = 0.76f;

    /// <summary>
    /// The gap is in pixels and has no Range attribute, so nothing stops a negative value from
    /// being entered.
    /// </summary>
    [Tooltip("Gap in pixels between each nested sidebar panel.")]
    public float SidebarGap = 16f;

    /// <summary>
    /// The tooltip ties this one value to text in three panels, so changing it resizes body text in
    /// all of them rather than in the intel sidebar alone.
    /// </summary>
    [Tooltip("Font size for body text in the intel sidebar. Also drives text sizing in nested Learn More and Quiz panels.")]
    public float SidebarBodyFontSize = 14f;

    /// <summary>
    /// Range keeps the Inspector value between 1 and 2. Per the tooltip, 2 doubles the option
    /// button height, so the default 1 leaves buttons at their base size.
    /// </summary>
    [Tooltip("Size multiplier for quiz answer option buttons (1.0 = default, 2.0 = double height).")]
    [Range(1f, 2f)]
    public float QuizOptionScale = 1f;

    /// <summary>
    /// This body size is set separately from SidebarBodyFontSize, so changing one leaves the other
    /// panel's text unchanged.
    /// </summary>
    [Header("Asset Modal")]
    [Tooltip("Font size for body text in the Asset Modal panel.")]
    public float AssetModalBodyFontSize = 20f;

    /// <summary>
    /// HideInInspector removes the field from the Inspector, but because it is public it is still
    /// serialized. The default of 1 acts as a neutral multiplier until code assigns another value.
    /// </summary>
    [HideInInspector] public float MobileScale = 1f;
    /// <summary>
    /// Fixed pixel sizes and offsets for the Asset Modal when it uses its mobile layout. Each can
    /// be tuned in the Inspector without touching code.
    /// </summary>
    [Header("Asset Modal — Mobile Layout")]
    public float AssetModalMobileHeight       = 700f;
    public float AssetModalMobileTitleFontSize = 32f;
    public float AssetModalMobileTitleY       = 32f;
    public float AssetModalMobileBodyHeight   = 340f;
    public float AssetModalMobileButtonHeight = 72f;
    public float AssetModalMobileButtonFontSize = 24f;
    public float AssetModalMobileButtonY      = 28f;
    public float AssetModalMobileButtonInset  = 32f;

    /// <summary>
    /// Pixel sizes for the mobile Game Over layout. The large inset of 190 next to a gap of 10 sets
    /// how far buttons sit from the panel edges compared with how far they sit from each other.
    /// </summary>
    [Header("Game Over — Mobile Layout")]
    public float GameOverMobileHeight       = 660f;
    public float GameOverMobileHeadFontSize = 42f;
    public float GameOverMobileSubFontSize  = 18f;
    public float GameOverMobileScoreFontSize = 88f;
    public float GameOverMobileScorePad     = 32f;
    public float GameOverMobileButtonY      = 20f;
    public float GameOverMobileButtonHeight = 72f;
    public float GameOverMobileButtonFontSize = 22f;
    public float GameOverMobileButtonInset  = 190f;
    public float GameOverMobileButtonGap    = 10f;

    /// <summary>
    /// Both strings are ordinary serialized fields, so the value entered in the Inspector replaces
    /// the default for that component instance.
    /// </summary>
    [Header("Win Screen")]
    [Tooltip("URL to open when 'See Leaderboard' button is clicked.")]
    public string LeaderboardURL = "https://example.com/leaderboard";
    [Tooltip("Endpoint the feedback form POSTs its JSON to.")] public string FeedbackURL = "https://feedback.example/api/feedback";
    /// <summary>
    /// One attribute on a multi-field declaration applies to every declarator, so both CardW and
    /// CardH are hidden from the Inspector and both stay serialized.
    /// </summary>
    [HideInInspector] public float CardW = 1440f, CardH = 900f;
    /// <summary>
    /// Per the tooltip, this multiplier scales every piece of content inside the Dome. The default
    /// 1.8 therefore makes that content 80% larger than base.
    /// </summary>
    [Header("Knowledge Dome")]
    [Tooltip("Size multiplier for all content inside the Dome (1.0 = base, 1.8 = 80% larger).")]
    public float DomeContentScale = 1.8f;

    /// <summary>
    /// Spacing in pixels between Dome cards. It is independent of DomeContentScale, so a larger
    /// scale does not widen these gaps.
    /// </summary>
    [Tooltip("Gap in pixels between each card in the Knowledge Dome list.")]
    public float DomeCardSpacing = 8f;

    /// <summary>
    /// Range on an int field makes Unity show an integer slider. The default radius of 32 sits
    /// inside 2–64, and the default texture size of 128 sits inside 64–256.
    /// </summary>
    [Header("Pause")] public float PauseW  = 280f;
    [Header("Corners")] [Range(2f,64f)] public int CornerR   = 32;
    [Range(64f,256f)] public int CornerTex = 128;
    /// <summary>
    /// The durations array has five entries, the same count as each of the onboarding prompt arrays
    /// below. Changing the number of prompts without changing this array breaks that match.
    /// </summary>
    [Header("Onboarding")]
    [Tooltip("Duration in seconds each prompt is displayed before advancing.")]
    public float[] OnboardingDurations = { 4f, 4f, 4f, 4f, 6f };
    /// <summary>
    /// This offset is in world units, not pixels, so the card's height above the player does not
    /// change with screen resolution.
    /// </summary>
    [Tooltip("World-space units above the player's pivot where the prompt card floats.")]
    public float OnboardingHeadOffset = 2.6f;
    [Tooltip("Seconds the card takes to fade in and slide up on entry.")]
    public float OnboardingFadeIn = 0.35f;
    [Tooltip("Seconds the card takes to fade out and slide up on exit.")]
    public float OnboardingFadeOut = 0.28f;
    /// <summary>
    /// With the default true, the tooltip states the onboarding sequence does not replay after a
    /// scene reload.
    /// </summary>
    [Tooltip("When true the full sequence plays only once — it won't replay on scene reload.")]
    public bool OnboardingOnce = true;

    #endregion

    /// <summary>
    /// The list reference is readonly, but its contents can still be added to and removed from.
    /// Only reassigning the field is blocked.
    /// </summary>
    private readonly List<ToastCard> _toasts = new();
    /// <summary>
    /// The three quiz arrays are parallel, each with four slots, so index i in each refers to the
    /// background, label and rect of the same answer option. Any index of 4 or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    private Image[]    _qzOptBgs  = new Image[4];
    private TextMeshProUGUI[] _qzOptLbls = new TextMeshProUGUI[4];
    private RectTransform[]   _qzOptRTs  = new RectTransform[4];
    /// <summary>
    /// Three parallel arrays with eight slots each, where one index selects a background, a label
    /// and a row divider together. They support at most eight entries.
    /// </summary>
    private Image[]    _pmBtnBgs  = new Image[8];
    private TextMeshProUGUI[] _pmBtnLbls = new TextMeshProUGUI[8];
    private Image[]    _pmRowDivs = new Image[8];
    /// <summary>
    /// Unlike the fixed arrays, this list grows with the rows added to it, so its length is not
    /// capped.
    /// </summary>
    private List<InstrRow> _instrRows = new();

    /// <summary>
    /// Six image cells, then three label/value pairs and three star image/label pairs. Each group
    /// is parallel by index, and each array is fixed at its declared length.
    /// </summary>
    private Image[]    _winCellImgs  = new Image[6];
    private TextMeshProUGUI[] _winBdRowLbls = new TextMeshProUGUI[3];
    private TextMeshProUGUI[] _winBdRowVals = new TextMeshProUGUI[3];
    private Image[]    _winStarImgs  = new Image[3];
    private TextMeshProUGUI[] _winStarLbls  = new TextMeshProUGUI[3];
    /// <summary>
    /// These two values start at -1, which no measured pixel height takes, so they read as not yet
    /// recorded until code first stores a real measurement.
    /// </summary>
    private float _fbLastKbPx    = -1f;
    private float _fbLastCanvasH = -1f;
    /// <summary>
    /// The tween id also starts at -1 until a scroll tween is tracked.
    /// </summary>
    private int   _fbScrollTweenId = -1;
    private string   _fbGender    = "";
    private string   _fbAgeGroup  = "";
    private string   _fbGamingFreq = "";
    /// <summary>
    /// Seven rating slots, each starting at 0 by C# default initialization.
    /// </summary>
    private int[]    _fbRatings   = new int[7];

    // ---- Palette (accent tokens are dark-mode values on dark surfaces) -----

    // Unified tri-accent palette — used in both modes
    private static readonly Color A_Red    = new Color(0.96f,0.27f, 0.30f, 1f);
    /// <summary>
    /// Each D-suffixed color keeps the exact RGB of its base accent and lowers alpha to 0.14, or
    /// 0.18 for Slate and Gold, giving a translucent tint of the same hue.
    /// </summary>
    private static readonly Color A_RedD   = new Color(0.96f,0.27f, 0.30f, 0.14f);
    private static readonly Color A_Amber  = new Color(0.98f,0.72f, 0.11f, 1f);
    private static readonly Color A_AmberD = new Color(0.98f,0.72f, 0.11f, 0.14f);
    private static readonly Color A_Blue   = new Color(0.28f,0.74f, 0.98f, 1f);
    private static readonly Color A_BlueD  = new Color(0.28f,0.74f, 0.98f, 0.14f);
    private static readonly Color A_Green  = new Color(0.17f,0.83f, 0.52f, 1f);
    private static readonly Color A_GreenD = new Color(0.17f,0.83f, 0.52f, 0.14f);
    private static readonly Color A_Slate  = new Color(0.42f,0.47f, 0.56f, 1f);
    private static readonly Color A_SlateD = new Color(0.42f,0.47f, 0.56f, 0.18f);
    /// <summary>
    /// Violet is the accent used by the Authentication and Encryption concept entries in the
    /// dictionary below.
    /// </summary>
    private static readonly Color A_Violet = new Color(0.54f,0.38f, 0.98f, 1f);   // authentication
    private static readonly Color A_VioletD= new Color(0.54f,0.38f, 0.98f, 0.14f);
    /// <summary>
    /// Gold is close to Amber but has different RGB values, so the two do not produce identical
    /// colors.
    /// </summary>
    private static readonly Color A_Gold   = new Color(0.92f,0.72f, 0.12f, 1f);
    private static readonly Color A_GoldD  = new Color(0.92f,0.72f, 0.12f, 0.18f);

    // Light mode
    private static readonly Color L_Bg  = new Color(0.965f,0.965f,0.968f);
    /// <summary>
    /// The Color constructor with three arguments sets alpha to 1, so every light-mode token here
    /// is opaque except the divider, which is black at 10% alpha.
    /// </summary>
    private static readonly Color L_Sur = new Color(1f,    1f,    1f);
    private static readonly Color L_Rsd = new Color(0.94f, 0.94f, 0.945f);
    private static readonly Color L_Ttl = new Color(0.09f, 0.09f, 0.11f);
    private static readonly Color L_Bdy = new Color(0.33f, 0.33f, 0.355f);
    private static readonly Color L_Lo  = new Color(0.55f, 0.56f, 0.58f);
    private static readonly Color L_Div = new Color(0f,    0f,    0f,    0.10f);
    /// <summary>
    /// The light and dark action colors have identical values, so the action color does not change
    /// between modes.
    /// </summary>
    private static readonly Color L_Act = new Color(0.22f, 0.42f, 0.96f);
    private static readonly Color L_Gst = new Color(0.88f, 0.885f,0.90f);

    // Dark mode
    private static readonly Color D_Bg  = new Color(0.11f, 0.11f, 0.125f);
    /// <summary>
    /// The dark surfaces rise in lightness from Bg to Sur to Rsd, while the text tokens run the
    /// opposite way from Ttl to Bdy to Lo. The divider is white at 10% alpha, mirroring the black
    /// light-mode divider.
    /// </summary>
    private static readonly Color D_Sur = new Color(0.17f, 0.17f, 0.19f);
    private static readonly Color D_Rsd = new Color(0.215f,0.215f,0.24f);
    private static readonly Color D_Ttl = new Color(0.96f, 0.96f, 0.975f);
    private static readonly Color D_Bdy = new Color(0.64f, 0.64f, 0.68f);
    private static readonly Color D_Lo  = new Color(0.40f, 0.405f,0.44f);
    private static readonly Color D_Div = new Color(1f,    1f,    1f,    0.10f);
    private static readonly Color D_Act = new Color(0.22f, 0.42f, 0.96f);
    private static readonly Color D_Gst = new Color(0.26f, 0.265f,0.295f);

    /// <summary>
    /// GamepadAccent is a separate green from A_Green, with different RGB values.
    /// </summary>
    private static readonly Color GamepadAccent = new Color(0.36f, 0.82f, 0.40f);

    /// <summary>
    /// OrdinalIgnoreCase makes lookups ignore case, so "logicbomb" finds the "LogicBomb" entry.
    /// Entries are added with indexer syntax, so a repeated key replaces the earlier value instead
    /// of throwing. Lookups go by key, not Title, so the "Drone" key returns the entry titled
    /// "Worm". Each entry pairs an Accent with its translucent Dim twin. Entries fall into three
    /// groups: threats, assets and concepts. The threats use the Threat Detected eyebrow, except
    /// the Firewall, Honeypot and IDS entries in that group, which use Asset Acquired. The assets
    /// use Asset Acquired, and the concepts use Cybersec Concept, each group with its own section
    /// header.
    /// </summary>
    private readonly Dictionary<string,EInfo> _db = new(StringComparer.OrdinalIgnoreCase)
    {
        // -- Threat actor objects --
        ["LogicBomb"]    = new EInfo { Title="Logic Bomb",    Eyebrow="Threat Detected", Tag="TIME-DELAYED PAYLOAD",  Icon="💣", SecHdr="Threat Brief",
            Body="Logic Bombs are sneaky threats that hide quietly inside a system, waiting for a specific event to happen before they 'explode'. For example, a bad guy might set a Logic Bomb to sabotage the Asset Armor Modeler on the Queen's birthday.\n\nThey don't cause trouble right away; they wait for the perfect moment to cause a fault and disrupt our routine operations.",
            Accent=A_Red,   Dim=A_RedD },
        ["Drone"]        = new EInfo { Title="Worm",      Eyebrow="Threat Detected", Tag="SELF-REPLICATING",       Icon="🚁", SecHdr="Threat Brief",
            Body="Worms are pesky digital pests that spread from one system to another, just like a cold spreads between people. They attach themselves to 'healthy' kingdom programs and start making copies of themselves.\n\nOnce they spread, they can delete files, slow down our towers, or even crash the Network Router. Defenders must use their Digital Wand to scan for these worms and stop the infection before it spreads!",
            Accent=A_Amber, Dim=A_AmberD},
        ["Trojan"]       = new EInfo { Title="Trojan Horse",   Eyebrow="Threat Detected", Tag="DISGUISED THREAT",       Icon="🐴", SecHdr="Threat Brief",
            Body="A Trojan Horse is a trickster! It looks like a cool new game or a helpful tool (like a fake Digital Wand), but it's actually hiding a nasty surprise inside.\n\nOnce a defender lets the Trojan into the kingdom, it opens a 'backdoor' for threat actors to enter. Remember: just because something looks fun or useful on the outside doesn't mean it's safe for the kingdom!",
            Accent=A_Red,   Dim=A_RedD },
        ["Firewall"]     = new EInfo { Title="Firewall",         Eyebrow="Asset Acquired", Tag="PERIMETER DEFENSE",    Icon="🔥", SecHdr="Asset Overview",
            Body="A rule-based packet filter at your network boundary. Inspects all traffic against a policy table and drops anything outside allowed parameters.\n\nReliable against known signatures, but blind to encrypted or polymorphic payloads.",
            Accent=A_Blue,  Dim=A_BlueD },
        ["Honeypot"]     = new EInfo { Title="Honeypot",         Eyebrow="Asset Acquired", Tag="DECEPTION TRAP",       Icon="🍯", SecHdr="Asset Overview",
            Body="A decoy system designed to lure and trap attackers. Any traffic reaching a honeypot is anomalous by definition — near-zero false positives.\n\nReveals attacker tactics with high confidence, but covers only the decoy while real assets stay exposed.",
            Accent=A_Blue,  Dim=A_BlueD },
        ["IDS"]          = new EInfo { Title="IDS Sensor",       Eyebrow="Asset Acquired", Tag="INTRUSION DETECTION",  Icon="📡", SecHdr="Asset Overview",
            Body="Monitors network and host activity against a library of known attack signatures. Raises alerts but does not block traffic.\n\nBroad passive visibility across all traffic layers, though it requires tuning to reduce false positives.",
            Accent=A_Blue,  Dim=A_BlueD },


        // -- Assets --
        ["SecretVault"]     = new EInfo { Title="Secret Vault", Eyebrow="Asset Acquired", Tag="CONFIDENTIALITY", Icon="🔒", SecHdr="Asset Overview",
            Body="The Secret Vault is the kingdom's ultimate safe! It hides our most sensitive secrets and technological blueprints.\n\nIf a threat actor cracks the vault, our strengths are revealed, and the kingdom could fall. To keep our secrets safe, we must secure this treasure in the appropriate tower.",
            Accent=A_Blue,  Dim=A_BlueD},
        ["PIIDataDrive"]     = new EInfo { Title="PII Data Drive", Eyebrow="Asset Acquired", Tag="CONFIDENTIALITY", Icon="💾", SecHdr="Asset Overview",
            Body="PII stands for 'Personally Identifiable Information.' This drive holds the private names and details of everyone in the kingdom.\n\nIf a thief steals this data, they could hurt our citizens. We store this drive in the appropriate tower to ensure only authorized users can access it.",
            Accent=A_Blue,  Dim=A_BlueD },
        ["CrownJewel"]     = new EInfo { Title="Crown Jewel", Eyebrow="Asset Acquired", Tag="CONFIDENTIALITY", Icon="💎", SecHdr="Asset Overview",
            Body="The Crown Jewel represents the kingdom's most valuable and critical treasure. It contains the knowledge, power, and secrets that make the kingdom strong and prosperous.\n\nThe secret within the Crown Jewel is what is needed to hatch the Royal Golden Egg. Threat actors are always trying to steal or expose it — if revealed, the kingdom could lose its greatest advantage.",
            Accent=A_Blue,  Dim=A_BlueD },
        ["AncientScrolls"]     = new EInfo { Title="Ancient Scrolls", Eyebrow="Asset Acquired", Tag="INTEGRITY", Icon="📜", SecHdr="Asset Overview",
            Body="These scrolls are the 'Rulebook' of the kingdom. They contain our laws, ancestor rules, and policies.\n\nIf a hacker changes the words on these scrolls, everyone will get confused and start fighting! We must keep the scrolls in the appropriate tower so the information remains exactly as written.",
            Accent=A_Amber,  Dim=A_AmberD },
        ["TrustworthyMap"]     = new EInfo { Title="Trustworthy Map", Eyebrow="Asset Acquired", Tag="INTEGRITY", Icon="🗺️", SecHdr="Asset Overview",
            Body="The Trustworthy Map shows you exactly where the kingdom's treasures are hidden. If a threat actor draws fake paths on the map, you'll get lost, and the kingdom will be in trouble!\n\nWe must secure the map in the appropriate tower so the directions stay 100% accurate.",
            Accent=A_Amber,  Dim=A_AmberD },
        ["Crown"]     = new EInfo { Title="Crown", Eyebrow="Asset Acquired", Tag="INTEGRITY", Icon="👑", SecHdr="Asset Overview",
            Body="The Crown represents the kingdom's leadership and authority. If someone steals the Crown, they could pretend to rule the kingdom.\n\nIf it is damaged or altered, its value and meaning would be reduced. A fake Crown could mislead the entire kingdom and cause great confusion. The Crown's true power lies in being genuine and untampered.",
            Accent=A_Amber,  Dim=A_AmberD },
        ["AssetArmorModeler"]     = new EInfo { Title="Asset Armor Modeler", Eyebrow="Asset Acquired", Tag="TOWER CONSTRUCTION", Icon="🏗️", SecHdr="Asset Overview",
            Body="Before we can protect anything, we need the right buildings! The Asset Armor Modeler is the tool you use to build the three CIA Towers: Confidentiality, Integrity, and Availability.\n\nOnce you build the towers, you can start moving your other treasures inside them to keep them safe.",
            Accent=A_Amber,  Dim=A_AmberD },
        ["RoyalCommunicationDevice"]     = new EInfo { Title="Royal Communication Device", Eyebrow="Asset Acquired", Tag="AVAILABILITY", Icon="📻", SecHdr="Asset Overview",
            Body="This device is like the kingdom's walkie-talkie. It's how the Queen sends you alerts and instructions!\n\nIf the device is blocked or broken, you won't know what to do when danger arrives. It must stay in the appropriate tower so it's always ready to go.",
            Accent=A_Green,  Dim=A_GreenD },
        ["DigitalWand"]     = new EInfo { Title="Digital Wand", Eyebrow="Asset Acquired", Tag="AVAILABILITY", Icon="🪄", SecHdr="Asset Overview",
            Body="The Digital Wand is a 'treasure detector.' It helps defenders find all the hidden treasures in the kingdom. Remember: you can't protect what you can't find!\n\nSince defenders need to use it at any moment to find treasures, we keep it in the appropriate tower.",
            Accent=A_Green,  Dim=A_GreenD },
        ["NetworkRouter"]     = new EInfo { Title="Network Router", Eyebrow="Asset Acquired", Tag="AVAILABILITY", Icon="📡", SecHdr="Asset Overview",
            Body="The Network Router produces the wireless signal that enables communication between the Queen and the Defenders across the kingdom.\n\nIf the router stops working or becomes unavailable, communication across the kingdom could be disrupted. It must be protected in the appropriate tower to ensure continuous communication.",
            Accent=A_Green,  Dim=A_GreenD },

        // -- Cybersec concept cards --
        ["Virus"] = new EInfo {
            Title="Virus", Eyebrow="Cybersec Concept", Tag="MALICIOUS CODE",
            Icon="🦠", SecHdr="Concept Brief",
            Body="A virus is a hidden malicious code that needs a host to survive and spread. In the kingdom, the virus attached itself to the kingdom's defense system and stayed hidden until the defenders were activated.\n\nJust like the flu spreads through contact, this virus spread when infected systems or updates were shared across the kingdom. Once activated, it took control and caused the kingdom's own defenders to attack GenX Defenders instead of the enemy.",
            Accent=A_Red, Dim=A_RedD },
        ["Confidentiality"] = new EInfo {
            Title="Confidentiality", Eyebrow="Cybersec Concept", Tag="CIA TRIAD",
            Icon="🔐", SecHdr="Concept Brief",
            Body="Confidentiality means making sure that only the right people can see important or private information. It is all about keeping things secret and safe from people who should not have access.\n\nThink of a diary with a lock — you keep the key hidden and only open it when you are alone. In computers, confidentiality protects your passwords, messages, and personal information so strangers cannot see them.\n\nA simple way to remember it: \"Keep it secret, keep it safe.\"",
            Accent=A_Blue, Dim=A_BlueD },
        ["Authentication"] = new EInfo {
            Title="Authentication", Eyebrow="Cybersec Concept", Tag="ACCESS CONTROL",
            Icon="🪪", SecHdr="Concept Brief",
            Body="Authentication means proving that you are really who you say you are. It is the way a system checks your identity before letting you in.\n\nImagine a clubhouse where the door guard asks for a password or a special badge. If you give the correct password, they know it is really you.\n\nIn computers, authentication is used when you enter a password, use your fingerprint, or type in a code sent to your phone. It stops strangers from pretending to be you.\n\nA simple way to remember it: \"Show me it's really you.\"",
            Accent=A_Violet, Dim=A_VioletD },
        ["Encryption"] = new EInfo {
            Title="Encryption", Eyebrow="Cybersec Concept", Tag="DATA PROTECTION",
            Icon="🔑", SecHdr="Concept Brief",
            Body="Encryption means turning information into a secret code so that only the right person can understand it. Even if someone else sees the message, they cannot read it without the key.\n\nFor example: \"MEET ME AFTER SCHOOL\" becomes \"PHHW PH DIWHU VFKRRO\". Your friend knows the secret rule to decode it, but no one else does.\n\nEncryption protects confidentiality — even if a hacker gets the data, they cannot read it without the special key to unlock it.\n\nA simple way to remember it: \"Turn it into a secret code.\"",
            Accent=A_Violet, Dim=A_VioletD },
        ["Integrity"] = new EInfo {
            Title="Integrity", Eyebrow="Cybersec Concept", Tag="CIA TRIAD",
            Icon="✅", SecHdr="Concept Brief",
            Body="Integrity means making sure that information stays correct and is not changed by someone who is not supposed to change it. It is about keeping information accurate and trustworthy.\n\nImagine leaving your homework on your desk. When you come back, you want it exactly as you left it. If someone changed your answers, your work would no longer have integrity.\n\nIn computers, integrity ensures data are not secretly changed. Even small changes can cause big problems — like if someone altered numbers in a bank account.\n\nA simple way to remember it: \"Keep it correct, keep it unchanged.\"",
            Accent=A_Amber, Dim=A_AmberD },
        ["Availability"] = new EInfo {
            Title="Availability", Eyebrow="Cybersec Concept", Tag="CIA TRIAD",
            Icon="📶", SecHdr="Concept Brief",
            Body="Availability means making sure that information and systems are working and ready to use whenever people need them.\n\nThink of a school library — if you want to borrow a book, the library should be open and the books should be on the shelves. If it is closed all the time, it does not have availability.\n\nIn computers, availability means  systems are working so people can use them at any time. They are protected so they do not crash, get overloaded, or get blocked by attacks.\n\nA simple way to remember it: \"Always there when you need it.\"",
            Accent=A_Green, Dim=A_GreenD },
    };

    // ---- Onboarding prompts --------------------------------------------------

    private static readonly ObPrompt[] _obPrompts =
    {
        new ObPrompt { Key="WASD",   Message="Move around",          Accent=new Color(0.22f,0.74f,0.96f), Gamepad=new[]{ GamepadIconFactory.Glyph.LeftStick } },
        new ObPrompt { Key="SPACE",  Message="Jump & double jump",   Accent=new Color(0.17f,0.83f,0.52f), Gamepad=new[]{ GamepadIconFactory.Glyph.A } },
        new ObPrompt { Key="Q / E",  Message="Rotate camera",        Accent=new Color(0.54f,0.38f,0.98f), Gamepad=new[]{ GamepadIconFactory.Glyph.LB, GamepadIconFactory.Glyph.RB } },
        new ObPrompt { Key="SCROLL", Message="Zoom in / out",        Accent=new Color(0.98f,0.72f,0.11f), Gamepad=new[]{ GamepadIconFactory.Glyph.DPadUp } },
        new ObPrompt { Key="  ",     Message="Aim with the mouse cursor.\nClick to shoot.", Accent=new Color(0.96f,0.27f,0.30f), Gamepad=new[]{ GamepadIconFactory.Glyph.RT } },
    };

    /// <summary>
    /// The mobile prompt table has five entries, the same count as the desktop table above, so the
    /// same five onboarding durations line up with either table. Each prompt's Gamepad array can
    /// hold more than one glyph. Here the ABILITY prompt lists three and the camera prompt lists
    /// two.
    /// </summary>
    private static readonly ObPrompt[] _obPromptsMobile =
    {
        new ObPrompt { Key="L.STICK", Message="Drag the left stick to move your character", Accent=new Color(0.22f,0.74f,0.96f), Gamepad=new[]{ GamepadIconFactory.Glyph.LeftStick } },
        new ObPrompt { Key="PINCH",   Message="Pinch the screen to zoom in and out",        Accent=new Color(0.98f,0.72f,0.11f), Gamepad=new[]{ GamepadIconFactory.Glyph.DPadUp } },
        new ObPrompt { Key="SWIPE",   Message="Swipe to rotate the camera",                 Accent=new Color(0.54f,0.38f,0.98f), Gamepad=new[]{ GamepadIconFactory.Glyph.LB, GamepadIconFactory.Glyph.RB } },
        new ObPrompt { Key="R.STICK", Message="Drag the right stick to aim and shoot",      Accent=new Color(0.96f,0.27f,0.30f), Gamepad=new[]{ GamepadIconFactory.Glyph.RT } },
        new ObPrompt { Key="ABILITY", Message="Tap an ability icon to activate tower powers.\nGood luck, Defender!", Accent=new Color(0.17f,0.83f,0.52f), Gamepad=new[]{ GamepadIconFactory.Glyph.Y, GamepadIconFactory.Glyph.X, GamepadIconFactory.Glyph.B } },
    };

    /// <summary>
    /// Three extra desktop instruction rows, using the same ObPrompt shape as the onboarding
    /// prompts. Their Key strings combine several keys separated by slashes.
    /// </summary>
    private static readonly ObPrompt[] _instrExtraDesktop =
    {
        new ObPrompt { Key="R/Z/E", Message="Place asset / scan / open crate", Accent=new Color(0.36f,0.82f,0.40f), Gamepad=new[]{ GamepadIconFactory.Glyph.A } },
        new ObPrompt { Key="Y/X/B", Message="Activate tower abilities",        Accent=new Color(0.17f,0.83f,0.52f), Gamepad=new[]{ GamepadIconFactory.Glyph.Y, GamepadIconFactory.Glyph.X, GamepadIconFactory.Glyph.B } },
        new ObPrompt { Key="CLICK", Message="Read intel toast",                Accent=new Color(0.42f,0.47f,0.56f), Gamepad=new[]{ GamepadIconFactory.Glyph.Back } },
    };

    /// <summary>
    /// Each of these six names matches a key in the intel dictionary above, so a lookup with any of
    /// them finds an entry. Because the dictionary ignores case, a differently cased name would
    /// also match.
    /// </summary>
    private static readonly string[] BeginnerIntel = { "Virus", "Confidentiality", "Authentication", "Encryption", "Integrity", "Availability" };

    /// <summary>
    /// Shader.PropertyToID returns an integer id for the property name. Caching it in a static
    /// field performs that name lookup once per class, so material calls can pass the int instead
    /// of the string.
    /// </summary>
    private static readonly int RectSizePropertyID = Shader.PropertyToID("_RectSize");

    // ---- Unity ---------------------------------------------------------------
    #region Unity

    readonly HashSet<string> _seen = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Both sets ignore case like the intel dictionary, so keys differing only in case count as one
    /// entry. HashSet.Add returns false for a duplicate, which lets a single call both record a key
    /// and report whether it was already present.
    /// </summary>
    readonly HashSet<string> _answeredQuestions = new(StringComparer.OrdinalIgnoreCase);

    #endregion
}
