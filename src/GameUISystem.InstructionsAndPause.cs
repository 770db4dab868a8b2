/*
 * Builds and animates the controls panel and the pause menu. BuildInstructions creates the
 * controls panel once, in one of two layouts. On mobile it is a bottom sheet that slides
 * vertically; on desktop it is a top-right card that slides horizontally. Either way it stores the
 * panel's hidden and shown offsets and records rows that have gamepad equivalents in _instrRows.
 * OpenInstructions and CloseInstructions tween between those offsets, and
 * ApplyInstructionInputMode swaps each recorded row's key text and colour for the current input
 * device. OpenPause sets timeScale to 0, fades in a backdrop and slides _pmRT in; ClosePause
 * reverses this, so every tween ignores time scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using LeTai.TrueShadow;
using BrunoMikoski.AnimationSequencer;
using System;
using System.Collections.Generic;

public partial class GameUISystem : MonoBehaviour
{
    /// <summary>
    /// Must run before OpenInstructions or CloseInstructions, which use _instrRT, _instrHidden and
    /// _instrShown. Each call creates a new panel and appends its rows to _instrRows.
    /// </summary>
    void BuildInstructions()
    {
        // Key-tile accents are dimmed to 75% of their value while DarkMode is set.
        Color DarkenForLight(Color c) =>
            DarkMode ? new Color(c.r * 0.75f, c.g * 0.75f, c.b * 0.75f, c.a) : c;

        // The mobile layout is built entirely inside this branch and returns early, so the desktop
        // code below runs only when IsMobile is false.
        if (IsMobile)
        {
            // Rows with the same sec in a row share one section header. pad holds the gamepad
            // glyphs whose labels replace key when a gamepad is active.
            var mobileRows = new (string sec, string key, string label, Color col, GamepadIconFactory.Glyph[] pad)[] {
                ("MOVEMENT","L.STICK","Drag the left stick to move",          new Color(0.22f,0.74f,0.96f),
                    new[]{ GamepadIconFactory.Glyph.LeftStick }),
                ("CAMERA",  "PINCH",  "Pinch to zoom in / out",               new Color(0.98f,0.72f,0.11f),
                    new[]{ GamepadIconFactory.Glyph.DPadUp }),
                ("CAMERA",  "SWIPE",  "Swipe to rotate the camera",           new Color(0.54f,0.38f,0.98f),
                    new[]{ GamepadIconFactory.Glyph.LB, GamepadIconFactory.Glyph.RB }),
                ("COMBAT",  "R.STICK","Drag the right stick to aim and shoot",new Color(0.96f,0.27f,0.30f),
                    new[]{ GamepadIconFactory.Glyph.RT }),
                ("COMBAT",  "TAP",    "Tap the context button to interact",   new Color(0.36f,0.82f,0.40f),
                    new GamepadIconFactory.Glyph[1]),
                ("ABILITIES","ABILITY","Tap an ability icon at the bottom",
                    new Color(0.17f,0.83f,0.52f),
                    new[]{ GamepadIconFactory.Glyph.Y, GamepadIconFactory.Glyph.X, GamepadIconFactory.Glyph.B }),
                ("ABILITIES","PAUSE",  "Pause button is top-right",
                    new Color(0.42f,0.47f,0.56f),
                    new[]{ GamepadIconFactory.Glyph.Start }),
                ("ABILITIES","TAP",    "Tap an intel toast to read it",
                    new Color(0.42f,0.47f,0.56f),
                    new[]{ GamepadIconFactory.Glyph.Back }),
            };
            // The height is computed before layout: 57 for the header, 28 per section change, 65
            // per row and 16 of bottom padding. With four sections and eight rows: 57 + 4×28 +
            // 8×65 + 16 = 705.
            float MH = 57f; string cur = "";
            foreach (var r in mobileRows) { if (r.sec != cur) { MH += 28f; cur = r.sec; } MH += 65f; }
            MH += 16f;

            // The panel stretches across the bottom edge with a bottom pivot. A y of -(MH +
            // ToastMargin) puts it fully below the screen. The shown y of 120 + SidebarGap lifts
            // it above the bottom.
            _instrRT = R("Instructions", _canvas.transform, Vector2.zero);
            _instrRT.anchorMin = V2(0f,0f); _instrRT.anchorMax = V2(1f,0f);
            _instrRT.pivot = V2(0.5f,0f); _instrRT.sizeDelta = new Vector2(0f, MH);
            _instrHidden = -(MH + ToastMargin);
            _instrShown  = 120f + SidebarGap;
            _instrRT.anchoredPosition = new Vector2(0f, _instrHidden);

            // The background uses the rounded sprite and gets the shared blur treatment.
            _instrPanel = FillImg(_instrRT, L_Sur, _round);
            ApplyBlur(_instrPanel);

            // Header
            var H = R("Title", _instrRT, Vector2.zero);
            // The title strip is 56 high and pinned to the top. Rows start at 57, just below the
            // 1-unit divider at -56.
            AnchorPivot(H, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
            H.sizeDelta = new Vector2(0, 56f);
            _instrTitleLbl = Lbl("L", H, "Controls", 20, FontStyles.Bold, L_Ttl, F.Heading);
            Stretch(_instrTitleLbl.rectTransform, V2(0,0), V2(0,0));
            // Zeroing both offsets after Stretch makes the label fill the strip exactly.
            _instrTitleLbl.rectTransform.offsetMax = _instrTitleLbl.rectTransform.offsetMin = Vector2.zero;
            _instrTitleLbl.alignment = TextAlignmentOptions.Center;

            // The 40-unit close button sits 16 in from the right and 8 down. Its click runs
            // CloseInstructions.
            var closeBt = IconBtn("CloseX", _instrRT, 40f, "✕", L_Bdy, null);
            AnchorPivot(closeBt.rectTransform, V2(1f,1f), V2(1f,1f), V2(1f,1f));
            closeBt.rectTransform.anchoredPosition = new Vector2(-16f,-8f);
            var closeBtn = closeBt.rectTransform.gameObject.AddComponent<Button>();
            StyleBtn(closeBtn, closeBt); closeBtn.onClick.AddListener(CloseInstructions);

            var titleDiv = R("Div", _instrRT, Vector2.zero);
            AnchorPivot(titleDiv, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
            titleDiv.anchoredPosition = new Vector2(0f,-56f); titleDiv.sizeDelta = new Vector2(0,1);
            _instrDivImg = titleDiv.gameObject.AddComponent<Image>(); _instrDivImg.color = L_Div;

            // === Layout rows in flat flow ===
            float RY = 57f;
            // Resetting cur makes this pass produce the same section breaks the height pass
            // counted, so the rows fill exactly MH.
            cur = "";
            foreach (var r in mobileRows) {
                // A section header is 28 high, inset 24 on each side, at the current RY. RY then
                // grows by the same 28 the height pass added.
                if (r.sec != cur) {
                    var SH = R("Sec_"+r.sec, _instrRT, Vector2.zero);
                    AnchorPivot(SH, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
                    SH.offsetMin = new Vector2(24f, 0); SH.offsetMax = new Vector2(-24f, 0);
                    SH.sizeDelta = new Vector2(0, 28f); SH.anchoredPosition = new Vector2(0, -RY);
                    var lbl = Lbl("S", SH, r.sec, 9, FontStyles.Bold, L_Lo, F.Sub);
                    Stretch(lbl.rectTransform, V2(0,0), V2(0,0)); lbl.rectTransform.offsetMax = lbl.rectTransform.offsetMin = Vector2.zero;
                    lbl.alignment = TextAlignmentOptions.Center; lbl.characterSpacing = 2;
                    cur = r.sec;
                    RY += 28f;
                }

                var Rrt = R("Row_"+r.key, _instrRT, Vector2.zero);
                AnchorPivot(Rrt, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
                // Each row spans from -RY down to -RY-64. RY advances by 65, matching the height
                // pass.
                Rrt.offsetMin = new Vector2(0f, -RY-64f); Rrt.offsetMax = new Vector2(0f, -RY);

                float padL = 16f, textW = 480f;
                // The key tag (100 wide), the gap (16) and the text (480) form a 596-wide group
                // centred on the row. With ox = -298, the tag starts at -298 and the text at -182.
                float ox = -(100f + padL + textW)/2f;

                var KbTag = R("Key", Rrt, new Vector2(100f, 48f));
                AnchorPivot(KbTag, V2(0.5f,0.5f), V2(0.5f,0.5f), V2(0.0f,0.5f));
                KbTag.anchoredPosition = new Vector2(ox, 0);
                // The darkened accent is reused for the key background and for KbAccent, with
                // alpha forced to 1.
                var bDark = DarkenForLight(r.col);
                var KBg = FillImg(KbTag, new Color(bDark.r,bDark.g,bDark.b,1f), MkRound(CornerTex, CornerTex, 10));
                var KLbl = Lbl("K", KbTag, r.key, 11, FontStyles.Bold, Color.white, F.Sub);
                AnchorPivot(KLbl.rectTransform, V2(0,0), V2(1,1), V2(0.5f,0.5f));
                KLbl.rectTransform.offsetMin = new Vector2(6f, 0f); KLbl.rectTransform.offsetMax = new Vector2(-6f, 0f);
                KLbl.alignment = TextAlignmentOptions.Center; KLbl.enableWordWrapping = false;
                // Only rows with at least one gamepad glyph go into _instrRows. GpKey joins each
                // glyph's GlyphLabel with "/", so the ABILITIES row gets three labels separated by
                // two slashes.
                if (r.pad != null && r.pad.Length > 0)
                    _instrRows.Add(new InstrRow {
                        KeyLbl = KLbl, KeyBg = KBg, KbKey = r.key,
                        KbAccent = new Color(bDark.r,bDark.g,bDark.b,1f),
                        GpKey = string.Join("/", Array.ConvertAll(r.pad, GlyphLabel)),
                        GpAccent = GamepadAccent });

                float textX = ox + 100f + padL;
                // The description has a fixed width of 480 and doesn't wrap, so long labels
                // overflow rather than grow the row.
                var DTxt = Lbl("M", Rrt, r.label, 14, FontStyles.Normal, L_Bdy);
                AnchorPivot(DTxt.rectTransform, V2(0.5f,0.5f), V2(0.5f,0.5f), V2(0.0f,0.5f));
                DTxt.rectTransform.sizeDelta = new Vector2(textW, 64f);
                DTxt.rectTransform.anchoredPosition = new Vector2(textX, 0f);
                DTxt.alignment = TextAlignmentOptions.MidlineLeft; DTxt.enableWordWrapping = false;

                // A 1-unit divider sits at the bottom of every row, inset 24, including the last
                // row.
                var Div = R("D", Rrt, Vector2.zero);
                AnchorPivot(Div, V2(0f,0), V2(1f,0), V2(0.5f,0));
                Div.offsetMin = new Vector2(24f, 0); Div.offsetMax = new Vector2(-24f, 0);
                Div.sizeDelta = new Vector2(Div.sizeDelta.x, 1f);
                Div.gameObject.AddComponent<Image>().color = L_Div;

                RY += 65f;
            }
            // The panel is built hidden; OpenInstructions activates it.
            _instrRT.gameObject.SetActive(false);
            return;
        }

        // The desktop card is 40 wider than the pause panel.
        float PW = PauseW + 40f;

        // Desktop: objective rows (every active prompt but the last) + weapon footer.
        int nObj = _activePrompts.Length - 1;
        // If _activePrompts is empty, nObj is -1 and the loop adds nothing. Extra desktop prompts
        // always follow the copied objectives.
        var desRows = new List<ObPrompt>();
        for (int i = 0; i < nObj; i++) desRows.Add(_activePrompts[i]);
        desRows.AddRange(_instrExtraDesktop);
        int numObj = desRows.Count;
        var weaponRows = new (string key, string msg, Color col)[] {
            ("1","Switch to first weapon",  new Color(0.22f,0.74f,0.96f)),
            ("2","Switch to second weapon", new Color(0.17f,0.83f,0.52f)),
        };
        // The height is 61 for the header and divider, 48 per objective, 1 for the weapon divider,
        // 48 per weapon row and 24 of padding. With three objectives: 61 + 144 + 1 + 96 + 24 =
        // 326.
        float DH = 61f + numObj*48f + 1f + weaponRows.Length*48f + 24f;

        _instrRT = R("Instructions", _canvas.transform, new Vector2(PW, DH));
        // The card is anchored and pivoted top-right. A hidden x of PW + 8 leaves its left edge 8
        // past the screen's right edge. The shown x is 18 + PauseW + 12 in from that edge, and y
        // stays at -18.
        AnchorPivot(_instrRT, V2(1f,1f), V2(1f,1f), V2(1f,1f));
        _instrHidden = PW + 8f;
        _instrShown  = -18f - PauseW - 12f;
        _instrRT.anchoredPosition = new Vector2(_instrHidden, -18f);
        _instrPanel = FillImg(_instrRT, L_Bg, _round);
        ApplyBlur(_instrPanel);

        // Header
        var HRT = R("Title", _instrRT, Vector2.zero);
        AnchorPivot(HRT, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
        // The header is 60 high, and its label is sized to the full card width so centring spans
        // the card.
        HRT.sizeDelta = new Vector2(0, 60f);
        _instrTitleLbl = Lbl("L", HRT, "Controls", 16, FontStyles.Bold, L_Ttl, F.Heading);
        _instrTitleLbl.rectTransform.sizeDelta = new Vector2(PW, 60f);
        _instrTitleLbl.alignment = TextAlignmentOptions.Center;

        // The 28-unit close button is 14 from the right and 16 down, wired to CloseInstructions
        // like the mobile one.
        float bw = 28f; const float xGap = 14f;
        var xBt = IconBtn("CloseX", _instrRT, bw, "✕", L_Bdy, null);
        AnchorPivot(xBt.rectTransform, V2(1f,1f), V2(1f,1f), V2(1f,1f));
        xBt.rectTransform.anchoredPosition = new Vector2(-xGap,-16f);
        var xBtn = xBt.rectTransform.gameObject.AddComponent<Button>();
        StyleBtn(xBtn, xBt); xBtn.onClick.AddListener(CloseInstructions);

        var div = R("Div", _instrRT, Vector2.zero);
        AnchorPivot(div, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
        // This divider sits at -60, which is why objective rows start at rowY = 61.
        div.anchoredPosition = new Vector2(0f,-60f); div.sizeDelta = new Vector2(0,1);
        _instrDivImg = div.gameObject.AddComponent<Image>(); _instrDivImg.color = L_Div;

        // Objective rows.
        float rowY = 61f;
        // Each objective row is 48 high. The 60×38 key tag sits 16 from the left, and the message
        // runs from 90 to 14 short of the right edge.
        for (int i = 0; i < numObj; i++) {
            var op = desRows[i];
            float ry = -rowY;
            var rt = R($"Row{i}", _instrRT, Vector2.zero);
            AnchorPivot(rt, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
            rt.offsetMin = new Vector2(0,  ry-48); rt.offsetMax = new Vector2(0, ry);
            var KbTag = R("Key", rt, new Vector2(60f, 38f));
            AnchorPivot(KbTag, V2(0f,0.5f), V2(0f,0.5f), V2(0f,0.5f));
            KbTag.anchoredPosition = new Vector2(16f, 0);
            // Each objective's own accent is darkened in dark mode, the same way the mobile rows
            // are.
            var bDarkO = DarkenForLight(op.Accent);
            var KBg = FillImg(KbTag, new Color(bDarkO.r,bDarkO.g,bDarkO.b,1f), MkRound(CornerTex, CornerTex, 8));
            var KLbl = Lbl("K", KbTag, op.Key, 10, FontStyles.Bold, Color.white, F.Sub);
            AnchorPivot(KLbl.rectTransform, V2(0,0), V2(1,1), V2(0.5f,0.5f));
            KLbl.rectTransform.offsetMin = new Vector2(4f,0); KLbl.rectTransform.offsetMax = new Vector2(-4f,0);
            KLbl.alignment = TextAlignmentOptions.Center; KLbl.enableWordWrapping = false;
            // As on mobile, only prompts with gamepad glyphs are registered for input-mode
            // swapping.
            if (op.Gamepad != null && op.Gamepad.Length > 0)
                _instrRows.Add(new InstrRow {
                    KeyLbl = KLbl, KeyBg = KBg, KbKey = op.Key,
                    KbAccent = new Color(bDarkO.r,bDarkO.g,bDarkO.b,1f),
                    GpKey = string.Join("/", Array.ConvertAll(op.Gamepad, GlyphLabel)),
                    GpAccent = GamepadAccent });
            var DTxt = Lbl("M", rt, op.Message, 11, FontStyles.Normal, L_Bdy);
            AnchorPivot(DTxt.rectTransform, V2(0f,0.5f), V2(1f,0.5f), V2(0f,0.5f));
            DTxt.rectTransform.offsetMin = new Vector2(90f,0); DTxt.rectTransform.offsetMax = new Vector2(-14f,0);
            DTxt.rectTransform.sizeDelta = new Vector2(DTxt.rectTransform.sizeDelta.x, 48f);
            DTxt.alignment = TextAlignmentOptions.MidlineLeft; DTxt.enableWordWrapping = false;
            // Dividers go only between objective rows. The weapon divider below closes the last
            // one.
            if (i < numObj - 1) {
                var Div = R("D", rt, Vector2.zero);
                AnchorPivot(Div, V2(0f,0), V2(1f,0), V2(0.5f,0));
                Div.offsetMin = new Vector2(16f, 0); Div.offsetMax = new Vector2(-16f, 0);
                Div.sizeDelta = new Vector2(Div.sizeDelta.x, 1f);
                Div.gameObject.AddComponent<Image>().color = L_Div;
            }
            rowY += 48f;
        }

        // Weapon rows.
        var wDiv = R("WeaponDiv", _instrRT, Vector2.zero);
        // The weapon divider is placed at the running rowY. The 1 added afterwards is the 1 in DH.
        AnchorPivot(wDiv, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
        wDiv.anchoredPosition = new Vector2(0f,-rowY); wDiv.sizeDelta = new Vector2(0,1);
        wDiv.gameObject.AddComponent<Image>().color = L_Div; rowY += 1;
        // Weapon rows share the objective layout but are never added to _instrRows, so their
        // number keys stay the same in gamepad mode.
        for (int i = 0; i < weaponRows.Length; i++) {
            var (key, msg, col) = weaponRows[i];
            float ry = -rowY;
            var rt = R($"WeaponRow{i}", _instrRT, Vector2.zero);
            AnchorPivot(rt, V2(0f,1f), V2(1f,1f), V2(0.5f,1f));
            rt.offsetMin = new Vector2(0, ry-48); rt.offsetMax = new Vector2(0, ry);
            var KbTag = R("Key", rt, new Vector2(60f, 38f));
            AnchorPivot(KbTag, V2(0f,0.5f), V2(0f,0.5f), V2(0f,0.5f));
            KbTag.anchoredPosition = new Vector2(16f, 0);
            var bDark = DarkenForLight(col);
            // The background image isn't kept because no InstrRow refers to it.
            FillImg(KbTag, new Color(bDark.r,bDark.g,bDark.b,1f), MkRound(CornerTex, CornerTex, 8));
            var KLbl = Lbl("K", KbTag, key, 10, FontStyles.Bold, Color.white, F.Sub);
            AnchorPivot(KLbl.rectTransform, V2(0,0), V2(1,1), V2(0.5f,0.5f));
            KLbl.rectTransform.offsetMin = new Vector2(4f,0); KLbl.rectTransform.offsetMax = new Vector2(-4f,0);
            KLbl.alignment = TextAlignmentOptions.Center; KLbl.enableWordWrapping = false;

            var DTxt = Lbl("M", rt, msg, 11, FontStyles.Normal, L_Bdy);
            AnchorPivot(DTxt.rectTransform, V2(0f,0.5f), V2(1f,0.5f), V2(0f,0.5f));
            DTxt.rectTransform.offsetMin = new Vector2(90f,0); DTxt.rectTransform.offsetMax = new Vector2(-14f,0);
            DTxt.rectTransform.sizeDelta = new Vector2(DTxt.rectTransform.sizeDelta.x, 48f);
            DTxt.alignment = TextAlignmentOptions.MidlineLeft; DTxt.enableWordWrapping = false;
            if (i < weaponRows.Length - 1) {
                var Div = R("D", rt, Vector2.zero);
                AnchorPivot(Div, V2(0f,0), V2(1f,0), V2(0.5f,0));
                Div.offsetMin = new Vector2(16f, 0); Div.offsetMax = new Vector2(-16f, 0);
                Div.sizeDelta = new Vector2(Div.sizeDelta.x, 1f);
                Div.gameObject.AddComponent<Image>().color = L_Div;
            }
            rowY += 48f;
        }
        // The desktop card also starts inactive until OpenInstructions shows it.
        _instrRT.gameObject.SetActive(false);
    }

    /// <summary>Re-reads key vs gamepad and pushes each row's current glyph
    /// and accent.</summary>
    void ApplyInstructionInputMode()
    {
        // The input mode is read once per call. Only registered rows change, and each gets either
        // both gamepad values or both keyboard values.
        bool gp = GamepadInput.Enabled;
        foreach (var r in _instrRows) {
            r.KeyLbl.text = gp ? r.GpKey : r.KbKey;
            r.KeyBg.color = gp ? r.GpAccent : r.KbAccent;
        }
    }

    void OpenInstructions()
    {
        // The open flag stops a second call from restarting the slide.
        if (_instrOpen) return; _instrOpen = true;
        ApplyPauseTheme();   // refresh colour from current theme at open time
        ApplyInstructionInputMode();
        // The panel is activated before tweening so the slide is visible from its first frame.
        _instrRT.gameObject.SetActive(true);
        // Cancelling stops a running close tween, so its completion callback can't deactivate the
        // panel while it opens.
        LeanTween.cancel(_instrRT.gameObject);
        if (IsMobile) {
            // The panel snaps to the hidden y, then eases up to the shown y over 0.38 s. SetAY
            // changes only y.
            _instrRT.anchoredPosition = new Vector2(0f, _instrHidden);
            LeanTween.value(_instrRT.gameObject, _instrHidden, _instrShown, 0.38f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float y) => SetAY(_instrRT, y));
        } else {
            // The desktop slide keeps y at -18 and tweens only x, from off the right edge to the
            // shown offset.
            _instrRT.anchoredPosition = new Vector2(_instrHidden, -18f);
            LeanTween.value(_instrRT.gameObject, _instrHidden, _instrShown, 0.38f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float x) => SetAX(_instrRT, x));
        }
    }

    void CloseInstructions()
    {
        // This is a no-op when closed, which lets ClosePause call it unconditionally.
        if (!_instrOpen) return; _instrOpen = false;
        // Cancelling stops the open tween so the two don't fight over the position.
        LeanTween.cancel(_instrRT.gameObject);
        if (IsMobile) {
            // The slide starts from _instrShown, not the current position, and deactivates the
            // panel when it completes. Closing uses a shorter 0.26 s ease-in.
            LeanTween.value(_instrRT.gameObject, _instrShown, _instrHidden, 0.26f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo)
                .setOnUpdate((float y) => SetAY(_instrRT, y))
                .setOnComplete(() => _instrRT.gameObject.SetActive(false));
        } else {
            // The desktop close slides x back off the right edge, then deactivates the panel.
            LeanTween.value(_instrRT.gameObject, _instrShown, _instrHidden, 0.26f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo)
                .setOnUpdate((float x) => SetAX(_instrRT, x))
                .setOnComplete(() => _instrRT.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// _reopenDomeOnSidebarClose is assigned after the toggle, so it holds the new paused state.
    /// </summary>
    void TogglePause() { if (_pmOpen) ClosePause(); else OpenPause(); _reopenDomeOnSidebarClose = _pmOpen; }

    /// <summary>
    /// Unlike OpenInstructions, this has no open-flag guard, so a repeat call restarts both
    /// animations from their hidden states.
    /// </summary>
    void OpenPause()
    {
        _pmOpen = true;
        // Setting timeScale to 0 freezes gameplay. Every tween here uses setIgnoreTimeScale(true)
        // so the UI still animates.
        Time.timeScale = 0f;
        ApplyPauseTheme();   // refresh colour from current theme at open time
        _backdrop.gameObject.SetActive(true);
        LeanTween.cancel(_backdrop.gameObject);
        // The alpha is reset to 0 so the fade always starts transparent, even if a closing fade
        // was still running.
        _backdrop.color = new Color(0f,0f,0f,0f);
        // The backdrop fades to 0.72 in dark mode or 0.45 otherwise, over 0.32 s.
        LeanTween.value(_backdrop.gameObject, 0f, DarkMode ? 0.72f : 0.45f, 0.32f)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float a) => SetAlpha(_backdrop, a));

        // The pause panel follows the same activate, cancel, snap and slide order as the
        // instructions panel, using _pmHidden and _pmShown.
        _pmRT.gameObject.SetActive(true);
        LeanTween.cancel(_pmRT.gameObject);
        if (IsMobile) {
            _pmRT.anchoredPosition = new Vector2(0f, _pmHidden);
            LeanTween.value(_pmRT.gameObject, _pmHidden, _pmShown, 0.38f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float y) => SetAY(_pmRT, y));
        } else {
            _pmRT.anchoredPosition = new Vector2(_pmHidden, -18f);
            LeanTween.value(_pmRT.gameObject, _pmHidden, _pmShown, 0.38f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float x) => SetAX(_pmRT, x));
        }
    }

    // Close the panel, dropping the controls and quit-confirm panels first; each
    // guards on its own open flag. keepPaused=true leaves timeScale at 0.
    void ClosePause(bool keepPaused = false)
    {
        // The flag clears first, so a TogglePause that follows sees the menu as closed.
        _pmOpen = false;
        _reopenDomeOnSidebarClose = keepPaused;   // only the dome hand-off (row 3) keeps the sidebar's return to the dome
        // With keepPaused, the game stays frozen after the menu leaves.
        if (!keepPaused) Time.timeScale = 1f;
        // The child panels close first. Each checks its own flag, so calling them when they're
        // closed does nothing.
        CloseInstructions();
        CloseQuitConfirm();

        LeanTween.cancel(_backdrop.gameObject);
        // The fade starts from the backdrop's current alpha, so closing mid-open fades from
        // wherever it had reached, then deactivates.
        LeanTween.value(_backdrop.gameObject, _backdrop.color.a, 0f, 0.22f)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float a) => SetAlpha(_backdrop, a))
            .setOnComplete(() => _backdrop.gameObject.SetActive(false));

        // Cancelling stops an unfinished open slide before the close slide starts.
        LeanTween.cancel(_pmRT.gameObject);
        if (IsMobile) {
            // The mobile panel slides down from _pmShown to _pmHidden, and the object is
            // deactivated once the tween completes.
            LeanTween.value(_pmRT.gameObject, _pmShown, _pmHidden, 0.26f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo)
                .setOnUpdate((float y) => SetAY(_pmRT, y))
                .setOnComplete(() => _pmRT.gameObject.SetActive(false));
        } else {
            // The desktop panel slides back along x to _pmHidden and is deactivated when it
            // finishes.
            LeanTween.value(_pmRT.gameObject, _pmShown, _pmHidden, 0.26f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo)
                .setOnUpdate((float x) => SetAX(_pmRT, x))
                .setOnComplete(() => _pmRT.gameObject.SetActive(false));
        }
    }
}
