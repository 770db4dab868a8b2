// Stand-in for TMPro text (TextMesh Pro package): TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset and the style enums; text state plus a plain size estimate, nothing is rendered.
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16,
        SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
    public enum TextWrappingModes { NoWrap = 0, Normal = 1, PreserveWhitespace = 2, PreserveWhitespaceNoWrap = 3 }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMin = 18f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] bool m_enableWordWrapping = true;
        [SerializeField] TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] float m_lineSpacing;
        [SerializeField] float m_characterSpacing;
        [SerializeField] float m_wordSpacing;
        [SerializeField] Vector4 m_margin;
        [SerializeField] bool m_isRichText = true;
        [SerializeField] int m_maxVisibleCharacters = 99999;
        [SerializeField] Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] float m_outlineWidth;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public TextWrappingModes textWrappingMode
        {
            // This stub keeps only a wrap flag, so setting PreserveWhitespace reads back as Normal
            // and PreserveWhitespaceNoWrap reads back as NoWrap, while TextMesh Pro stores the
            // mode that was set.
            get => m_enableWordWrapping ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
            set => m_enableWordWrapping = value == TextWrappingModes.Normal || value == TextWrappingModes.PreserveWhitespace;
        }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float wordSpacing { get => m_wordSpacing; set => m_wordSpacing = value; }
        public Vector4 margin { get => m_margin; set => m_margin = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public Color32 outlineColor { get => m_outlineColor; set => m_outlineColor = value; }
        public float outlineWidth { get => m_outlineWidth; set => m_outlineWidth = value; }

        /// <summary>
        /// This method does nothing in this stub, while in TextMesh Pro it regenerates the text
        /// mesh and character info, so nothing here depends on calling it.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        // ---- plain size estimate: a glyph is about half an em wide, a line 1.2 em tall ----

        float EffectiveSize => m_enableAutoSizing ? m_fontSizeMax : m_fontSize;
        float CharWidth => EffectiveSize * (0.55f + m_characterSpacing * 0.01f);
        float LineHeight => EffectiveSize * (1.2f + m_lineSpacing * 0.01f);

        /// <summary>
        /// This stub sizes text from the character count instead of the font's glyph metrics as
        /// TextMesh Pro does; for example, 10 characters at size 36 with no spacing or margin give
        /// 10 × 36 × 0.55 = 198.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in displayText.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * CharWidth + m_margin.x + m_margin.z;
            }
        }

        public float preferredHeight
        {
            get
            {
                string s = displayText;
                if (s.Length == 0) return m_margin.y + m_margin.w;
                var rt = rectTransform;
                float avail = (rt != null ? rt.rect.width : 0f) - m_margin.x - m_margin.z;
                int lines = 0;
                foreach (var para in s.Split('\n'))
                    lines += m_enableWordWrapping && avail > 1f ? Math.Max(1, (int)Math.Ceiling(para.Length * CharWidth / avail)) : 1;
                return lines * LineHeight + m_margin.y + m_margin.w;
            }
        }

        // What the player reads: tags removed when rich text is on, case styles and the visible-character limit applied.
        internal string displayText
        {
            get
            {
                string s = m_text ?? "";
                if (m_isRichText && s.IndexOf('<') >= 0) s = Regex.Replace(s, "<[^>]+>", "");
                if ((m_fontStyle & FontStyles.UpperCase) != 0 || (m_fontStyle & FontStyles.SmallCaps) != 0) s = s.ToUpperInvariant();
                else if ((m_fontStyle & FontStyles.LowerCase) != 0) s = s.ToLowerInvariant();
                if (m_maxVisibleCharacters >= 0 && s.Length > m_maxVisibleCharacters) s = s.Substring(0, m_maxVisibleCharacters);
                return s;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
