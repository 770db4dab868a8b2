/*
 * Builds gamepad icons pixel by pixel. Each glyph gets a 96×96 RGBA buffer cleared to transparent,
 * and shape helpers blend antialiased discs and rounded rectangles into it while a small
 * line-based font writes labels. Antialiasing turns the distance past an edge into a 0–1 coverage
 * over roughly one pixel. Blend composites that coverage onto what the buffer already holds, so
 * draw order sets layering. Get draws each glyph once and keeps the sprite in a static cache; row
 * 0 is the texture's bottom, so stroke coordinates with y = 1 are at the top.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws Xbox-style gamepad icons (ABXY, bumpers, triggers, Start/Back,
/// D-pad and sticks) programmatically into small Texture2D/Sprite assets.
///
/// Face buttons are a colored disc with a bold white letter in the center;
/// the other glyphs use a neutral dark shape with a white label or mark.
/// Icons are cached after first generation.
/// </summary>
public static class GamepadIconFactory
{
    public enum Glyph
    {
        A,
        B,
        X,
        Y,
        LB,
        RB,
        LT,   // Left Trigger (drawn as a rounded pill with label)
        RT,   // Right Trigger
        Start,
        Back,
        DPadUp,
        DPadDown,
        LeftStick,
        RightStick,
    }

    /// <summary>
    /// Every texture and pixel loop uses this edge length; buffer index is y * Size + x.
    /// </summary>
    const int Size = 96;

    /// <summary>
    /// One sprite per glyph, reused by all later Get calls.
    /// </summary>
    static readonly Dictionary<Glyph, Sprite> _cache = new Dictionary<Glyph, Sprite>();

    static readonly Color ColA = new Color(0.29f, 0.62f, 0.29f);
    static readonly Color ColB = new Color(0.75f, 0.20f, 0.20f);
    static readonly Color ColX = new Color(0.16f, 0.38f, 0.71f);
    static readonly Color ColY = new Color(0.86f, 0.71f, 0.10f);
    static readonly Color ColNeutral = new Color(0.16f, 0.16f, 0.18f);
    static readonly Color ColStroke = Color.white;

    public static Sprite Get(Glyph g)
    {
        // The null test also catches a cached sprite that Unity has destroyed, which then gets
        // drawn again.
        if (_cache.TryGetValue(g, out var existing) && existing != null)
            return existing;

        var sprite = Draw(g);
        _cache[g] = sprite;
        return sprite;
    }

    static Sprite Draw(Glyph g)
    {
        // The false argument creates the texture without mipmaps.
        var tex = new Texture2D(Size, Size, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        tex.wrapMode = TextureWrapMode.Clamp;

        var px = new Color32[Size * Size];
        // Starting fully transparent is what lets Blend's first branch take the fill color
        // directly.
        for (int i = 0; i < px.Length; i++) px[i] = new Color32(0, 0, 0, 0);

        switch (g)
        {
            case Glyph.A:  DrawFilledCircleLetter(px, ColA, 'A'); break;
            case Glyph.B:  DrawFilledCircleLetter(px, ColB, 'B'); break;
            case Glyph.X:  DrawFilledCircleLetter(px, ColX, 'X'); break;
            case Glyph.Y:  DrawFilledCircleLetter(px, ColY, 'Y'); break;
            case Glyph.LB: DrawBumper(px, "LB"); break;
            case Glyph.RB: DrawBumper(px, "RB"); break;
            case Glyph.LT: DrawTrigger(px, "LT"); break;
            case Glyph.RT: DrawTrigger(px, "RT"); break;
            case Glyph.Start:  DrawStartSelect(px, true); break;
            case Glyph.Back:   DrawStartSelect(px, false); break;
            case Glyph.DPadUp: DrawDPad(px, true); break;
            case Glyph.DPadDown: DrawDPad(px, false); break;
            case Glyph.LeftStick: DrawStick(px, "L"); break;
            case Glyph.RightStick: DrawStick(px, "R"); break;
        }

        tex.SetPixels32(px);
        tex.Apply();

        // At 100 pixels per unit the sprite spans 0.96 world units, pivoted at its center.
        return Sprite.Create(tex, new Rect(0, 0, Size, Size), new Vector2(0.5f, 0.5f), 100f);
    }

    // ---- rendering helpers ----

    static void DrawFilledCircleLetter(Color32[] px, Color fill, char letter)
    {
        // With Size 96: center 48, radius 40.32 pixels.
        float cx = Size / 2f, cy = Size / 2f, r = Size * 0.42f;
        for (int y = 0; y < Size; y++)
        {
            for (int x = 0; x < Size; x++)
            {
                float dx = x - cx, dy = y - cy;
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                // Coverage ramps over 1.4 pixels: distance 38.92 gives 1, 39.62 gives 0.5, 40.32
                // and beyond give 0.
                float a = Mathf.Clamp01((r - d) / 1.4f);
                if (a > 0f)
                    px[y * Size + x] = Blend(px[y * Size + x], fill, a);
            }
        }
        // The letter is drawn over the disc at height 40.32 × 0.62 ≈ 25 pixels.
        DrawGlyphLetter(px, letter, ColStroke, cx, cy, r);
    }

    static void DrawBumper(Color32[] px, string label)
    {
        // Example: w 82.56, h 38.4, origin (6.72, 28.8) and corner radius 13.44, giving a wide
        // centered pill.
        float w = Size * 0.86f, h = Size * 0.40f;
        float x0 = (Size - w) / 2f, y0 = (Size - h) / 2f;
        DrawRoundedRect(px, x0, y0, w, h, h * 0.35f, ColNeutral);
        // Label height 38.4 × 0.55 ≈ 21.1 pixels, centered on the bar.
        DrawGlyphText(px, label, ColStroke, Size / 2f, y0 + h * 0.5f, h * 0.55f);
    }

    static void DrawTrigger(Color32[] px, string label)
    {
        float w = Size * 0.62f, h = Size * 0.6f;
        float x0 = (Size - w) / 2f, y0 = (Size - h) / 2f;
        // Near-square 59.5 × 57.6 box with a 16.7-pixel corner radius; the label is about 19.6
        // pixels tall.
        DrawRoundedRect(px, x0, y0, w, h, w * 0.28f, ColNeutral);
        DrawGlyphText(px, label, ColStroke, Size / 2f, Size / 2f, h * 0.34f);
    }

    static void DrawStartSelect(Color32[] px, bool filled)
    {
        float w = Size * 0.50f, h = Size * 0.50f;
        float x0 = (Size - w) / 2f, y0 = (Size - h) / 2f;
        // Radius min(48, 48) × 0.5 = 24 is half the box, so the rounded rect becomes a 48-pixel
        // circle.
        DrawRoundedRect(px, x0, y0, w, h, Mathf.Min(w, h) * 0.5f, ColNeutral);

        float ccx = Size / 2f, ccy = Size / 2f;
        if (filled)
        {
            for (int y = 0; y < Size; y++)
            for (int x = 0; x < Size; x++)
            {
                // Local units are 13.44 pixels (w × 0.28) in each axis around the center.
                float fx = (x - ccx) / (w * 0.28f);
                float fy = (y - ccy) / (h * 0.28f);
                // Filled region spans fx from -0.6 to 0.7, with half-height shrinking from 1.17 to
                // 0, which draws a triangle pointing toward +x.
                if (fx > -0.6f && fx < 0.7f && Mathf.Abs(fy) < (0.7f - fx) * 0.9f)
                    px[y * Size + x] = ColStroke;
            }
        }
        else
        {
            // Three white bars at offsets -1, 0 and 1 times h × 0.18 ≈ 8.6 pixels, each 21.1 wide
            // and 5 tall.
            for (int i = -1; i <= 1; i++)
            {
                float yy = ccy + i * h * 0.18f;
                DrawRoundedRect(px, ccx - w * 0.22f, yy - 2.5f, w * 0.44f, 5f, 2.5f, ColStroke);
            }
        }
    }

    static void DrawDPad(Color32[] px, bool up)
    {
        float cx = Size / 2f, cy = Size / 2f;
        // Arm 28.8 and thickness 19.2 pixels; the two rects below overlap into a plus shape.
        float arm = Size * 0.30f, thick = Size * 0.20f;
        DrawRoundedRect(px, cx - thick * 0.5f, cy - arm, thick, arm * 2f, thick * 0.25f, ColNeutral);
        DrawRoundedRect(px, cx - arm, cy - thick * 0.5f, arm * 2f, thick, thick * 0.25f, ColNeutral);

        // Up places the marker above center, because buffer rows grow upward.
        float ay = up ? cy + arm * 0.55f : cy - arm * 0.55f;
        // White marker 13.4 wide by about 24.2 tall, centered on the chosen arm.
        DrawRoundedRect(px, cx - thick * 0.35f, ay - arm * 0.42f, thick * 0.7f, arm * 0.84f, thick * 0.2f, ColStroke);
    }

    static void DrawStick(Color32[] px, string label)
    {
        float cx = Size / 2f, cy = Size / 2f;
        float r = Size * 0.40f;
        for (int y = 0; y < Size; y++)
        for (int x = 0; x < Size; x++)
        {
            float dx = x - cx, dy = y - cy;
            float d = Mathf.Sqrt(dx * dx + dy * dy);
            // Same 1.4-pixel edge ramp as the face-button disc, with radius 38.4.
            float a = Mathf.Clamp01((r - d) / 1.4f);
            if (a > 0f)
                px[y * Size + x] = Blend(px[y * Size + x], ColNeutral, a);
        }
        // Label height 38.4 × 0.62 ≈ 23.8 pixels.
        DrawGlyphText(px, label, ColStroke, cx, cy, r * 0.62f);
    }

    static void DrawRoundedRect(Color32[] px, float x0, float y0, float w, float h, float r, Color fill)
    {
        // Clamping to half the shorter side keeps the four corner arcs from crossing; a larger
        // request yields a full pill end.
        r = Mathf.Min(r, Mathf.Min(w, h) * 0.5f);
        for (int y = 0; y < Size; y++)
        for (int x = 0; x < Size; x++)
        {
            float lx = x - x0, ly = y - y0;
            // Scans the whole texture and skips pixels outside the box, so each call costs Size²
            // iterations.
            if (lx < 0 || ly < 0 || lx > w || ly > h) continue;

            float a = 1f;
            // Only the four corner squares use circle coverage; straight edges get full coverage
            // without an antialiasing ramp.
            if (lx < r && ly < r) a = InCircle(lx, ly, r, r, r);
            else if (lx > w - r && ly < r) a = InCircle(lx, ly, w - r, r, r);
            else if (lx < r && ly > h - r) a = InCircle(lx, ly, r, h - r, r);
            else if (lx > w - r && ly > h - r) a = InCircle(lx, ly, w - r, h - r, r);

            if (a > 0f)
                px[y * Size + x] = Blend(px[y * Size + x], fill, a);
        }
    }

    static float InCircle(float x, float y, float cx, float cy, float r)
    {
        float d = Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
        // Edge ramp is 1.2 pixels wide here.
        return Mathf.Clamp01((r - d) / 1.2f);
    }

    static Color32 Blend(Color32 under, Color over, float a)
    {
        // Over a transparent pixel, color channels are scaled by coverage and alpha equals
        // coverage; white at a = 0.5 gives (127, 127, 127, 127).
        if (under.a == 0)
            return new Color32(
                (byte)(over.r * 255f * a), (byte)(over.g * 255f * a), (byte)(over.b * 255f * a), (byte)(a * 255f));

        // Otherwise channels are mixed by coverage, and alpha keeps the larger value, so stacking
        // never lowers opacity.
        float inv = 1f - a;
        return new Color32(
            (byte)(over.r * 255f * a + under.r * inv),
            (byte)(over.g * 255f * a + under.g * inv),
            (byte)(over.b * 255f * a + under.b * inv),
            (byte)Mathf.Max(under.a, a * 255f));
    }

    // ---- simple bitmap font that writes letters into `px` ----

    static void DrawGlyphLetter(Color32[] px, char c, Color col, float cx, float cy, float scale)
    {
        DrawGlyphText(px, c.ToString(), col, cx, cy, scale * 0.62f);
    }

    static void DrawGlyphText(Color32[] px, string text, Color col, float cx, float cy, float h)
    {
        float glyphW = h * 0.66f;
        float spacing = h * 0.18f;
        // Example "LB" at h 21.12: glyph width 13.94, spacing 3.80, total 31.68, so the first
        // glyph starts at x 32.16.
        float totalW = text.Length * glyphW + Mathf.Max(0, text.Length - 1) * spacing;
        float x0 = cx - totalW * 0.5f;

        for (int i = 0; i < text.Length; i++)
        {
            float gx = x0 + i * (glyphW + spacing);
            // Top-left y is cy - h/2, so text is vertically centered; lowercase maps to the
            // uppercase strokes.
            DrawStroke(px, char.ToUpperInvariant(text[i]), col, gx, cy - h * 0.5f, glyphW, h);
        }
    }

    /// <summary>
    /// Stroke thickness is h × 0.14 but never under 2.2 pixels; a 21.12-pixel label gets about
    /// 2.96.
    /// </summary>
    static void DrawStroke(Color32[] px, char ch, Color col, float x0, float y0, float w, float h)
    {
        // Very small procedural glyph set sufficient for 1-2 letter labels plus ABXY.
        float t = Mathf.Max(2.2f, h * 0.14f);

        // Maps unit-square coordinates, (0, 0) at the glyph box's bottom-left, into buffer pixels.
        void Line(float ax, float ay, float bx, float by)
        {
            var a = new Vector2(x0 + ax * w, y0 + ay * h);
            var b = new Vector2(x0 + bx * w, y0 + by * h);
            DrawThickLine(px, a, b, t, col);
        }

        switch (ch)
        {
            case 'A':
                Line(0.50f, 1.00f, 0.00f, 0.00f);
                Line(0.50f, 1.00f, 1.00f, 0.00f);
                Line(0.18f, 0.38f, 0.82f, 0.38f);
                break;
            case 'B':
                Line(0.10f, 0.00f, 0.10f, 1.00f);
                Line(0.10f, 1.00f, 0.65f, 1.00f);
                Line(0.65f, 1.00f, 0.85f, 0.78f);
                Line(0.85f, 0.78f, 0.65f, 0.55f);
                Line(0.10f, 0.55f, 0.65f, 0.55f);
                Line(0.65f, 0.55f, 0.85f, 0.32f);
                Line(0.85f, 0.32f, 0.65f, 0.00f);
                Line(0.10f, 0.00f, 0.65f, 0.00f);
                break;
            case 'X':
                Line(0.00f, 0.00f, 1.00f, 1.00f);
                Line(0.00f, 1.00f, 1.00f, 0.00f);
                break;
            case 'Y':
                Line(0.00f, 1.00f, 0.50f, 0.50f);
                Line(1.00f, 1.00f, 0.50f, 0.50f);
                Line(0.50f, 0.50f, 0.50f, 0.00f);
                break;
            case 'L':
                Line(0.15f, 1.00f, 0.15f, 0.00f);
                Line(0.15f, 0.00f, 0.85f, 0.00f);
                break;
            case 'R':
                Line(0.10f, 0.00f, 0.10f, 1.00f);
                Line(0.10f, 1.00f, 0.65f, 1.00f);
                Line(0.65f, 1.00f, 0.85f, 0.70f);
                Line(0.85f, 0.70f, 0.65f, 0.50f);
                Line(0.10f, 0.50f, 0.65f, 0.50f);
                Line(0.40f, 0.50f, 0.85f, 0.00f);
                break;
            case 'S':
                Line(0.90f, 1.00f, 0.10f, 1.00f);
                Line(0.10f, 1.00f, 0.10f, 0.55f);
                Line(0.10f, 0.55f, 0.90f, 0.55f);
                Line(0.90f, 0.55f, 0.90f, 0.00f);
                Line(0.90f, 0.00f, 0.10f, 0.00f);
                break;
            case 'T':
                Line(0.05f, 1.00f, 0.95f, 1.00f);
                Line(0.50f, 1.00f, 0.50f, 0.00f);
                break;
            // Any character outside A, B, X, Y, L, R, S and T draws only this short diagonal mark.
            default: // fallback: small dot
                Line(0.45f, 0.45f, 0.55f, 0.55f);
                break;
        }
    }

    static void DrawThickLine(Color32[] px, Vector2 a, Vector2 b, float thickness, Color col)
    {
        float len = Vector2.Distance(a, b);
        // One step per pixel of length keeps stamped dots at most a pixel apart; a zero-length
        // segment still stamps steps + 1 = 2 dots at one spot.
        int steps = Mathf.Max(1, Mathf.CeilToInt(len));
        for (int i = 0; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(a, b, (float)i / steps);
            StampDot(px, p, thickness * 0.5f, col);
        }
    }

    static void StampDot(Color32[] px, Vector2 center, float radius, Color col)
    {
        // The box is padded by one pixel for the soft edge and clamped to the texture, so dots
        // near the border are clipped rather than wrapped.
        int xmin = Mathf.Max(0, Mathf.FloorToInt(center.x - radius - 1));
        int xmax = Mathf.Min(Size - 1, Mathf.CeilToInt(center.x + radius + 1));
        int ymin = Mathf.Max(0, Mathf.FloorToInt(center.y - radius - 1));
        int ymax = Mathf.Min(Size - 1, Mathf.CeilToInt(center.y + radius + 1));
        for (int y = ymin; y <= ymax; y++)
        for (int x = xmin; x <= xmax; x++)
        {
            float d = Vector2.Distance(new Vector2(x, y), center);
            // Dot edges fade over 1.1 pixels.
            float a = Mathf.Clamp01((radius - d) / 1.1f);
            if (a > 0f)
                px[y * Size + x] = Blend(px[y * Size + x], col, a);
        }
    }
}
