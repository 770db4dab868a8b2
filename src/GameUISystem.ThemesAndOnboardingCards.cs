/*
 * Recolours each UI group (sidebar, learn-more and quiz panels, pause and instructions menus, dome
 * panel, game-over and win cards, modal) from theme colours chosen by DarkMode and IsMobile, and
 * builds the overlay canvas plus two hidden onboarding cards, a controls hint and a farewell card.
 * Each Apply method first checks its root image and returns if it is null, so it can run before
 * its group is built. Several child fields are then written without a null check, so they must
 * exist whenever the root does. BuildCanvas must run before BuildOnboarding, because both cards
 * are parented to _canvas.transform. Both cards start inactive with CanvasGroup alpha 0, so
 * showing one needs both reactivating it and raising the alpha.
 */
using LeTai.TrueShadow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class GameUISystem : MonoBehaviour
{
    private void ApplySidebarTheme()
    {
        // _sTitle, _sSec, _sBody, _sCloseImg and _sCloseLbl are assigned below without null
        // checks, so they must be built whenever _sPanel is.
        if (_sPanel == null) return;
        _sPanel.color = IsMobile ? T_Sur : T_Bg;
        if (IsMobile)
        {
            // The shadow colour is a half-transparent grey in dark mode and black at 0.35 alpha in
            // light mode. Only panels that carry a TrueShadow component are changed, and null
            // panels are skipped.
            Color shadow = DarkMode ? new Color(0.15f, 0.15f, 0.15f, 0.5f) : new Color(0f, 0f, 0f, 0.35f);
            var mobilePanels = new Image[] { _sPanel, _lmPanel, _qzPanel, _pmPanel, _instrPanel };
            foreach (var panel in mobilePanels)
            {
                if (panel == null) continue;
                var ts = panel.GetComponent<TrueShadow>();
                if (ts != null) ts.Color = shadow;
            }
        }
        if (_sEdge    != null) _sEdge.color    = T_Div;
        if (_sDivImg  != null) _sDivImg.color  = T_Div;
        _sTitle.color    = T_Ttl;
        _sSec.color      = T_Lo;
        _sBody.color     = T_Bdy;
        _sCloseImg.color = T_Act;
        _sCloseLbl.color = Color.white;
        if (_sLearnMoreImg != null) _sLearnMoreImg.color = T_Gst;
        if (_sLearnMoreLbl != null) _sLearnMoreLbl.color = T_Ttl;
        if (_lmPanel  != null) _lmPanel.color  = T_Sur;
        if (_lmTitle  != null) _lmTitle.color  = T_Ttl;
        if (_lmBody   != null) _lmBody.color   = T_Bdy;

        if (_qzPanel     != null) _qzPanel.color     = T_Sur;
        if (_qzProgress  != null) _qzProgress.color  = T_Lo;
        if (_qzQuestion  != null) _qzQuestion.color  = T_Ttl;
        if (_qzFeedbackLbl != null)
        {
            _qzFeedbackLbl.color = T_Bdy;
            // The Color32 alpha of 120 out of 255 gives an outline at about 47% opacity.
            _qzFeedbackLbl.outlineColor = new Color32(0, 0, 0, 120);
        }
        // This assumes _qzOptBgs and _qzOptLbls each hold at least four slots; a shorter array
        // throws IndexOutOfRangeException even if its entries are null.
        for (int i = 0; i < 4; i++)
        {
            if (_qzOptBgs[i]  != null) _qzOptBgs[i].color  = T_Rsd;
            if (_qzOptLbls[i] != null) _qzOptLbls[i].color = T_Ttl;
        }
    }

    private void ApplyPauseTheme()
    {
        // _pmTitleLbl and the _pmRowDivs array are used without checks once _pmPanel exists.
        if (_pmPanel == null) return;
        _pmPanel.color         = T_Bg;
        _pmTitleLbl.color      = T_Ttl;
        if (_pmTopDivImg != null) _pmTopDivImg.color = T_Div;
        foreach (var d in _pmRowDivs) if (d != null) d.color = T_Div;
        // The loop is bounded by _pmBtnBgs, so _pmBtnLbls must be at least as long.
        for (int i = 0; i < _pmBtnBgs.Length; i++)
        {
            if (_pmBtnBgs[i]  != null) _pmBtnBgs[i].color  = T_Bg;
            if (_pmBtnLbls[i] != null) _pmBtnLbls[i].color = T_Ttl;
        }
        if (_pauseBtnImg != null)
            _pauseBtnImg.color = DarkMode ? D_Sur : Color.white;
        if (_pauseIconImg != null)
            _pauseIconImg.color = (IsMobile && !DarkMode) ? Color.black : Color.white;
        if (_instrPanel    != null) _instrPanel.color    = T_Bg;
        if (_instrTitleLbl != null) _instrTitleLbl.color = T_Ttl;
        if (_instrDivImg   != null) _instrDivImg.color   = T_Div;
    }

    private void ApplyDomeTheme()
    {
        if (_domePanel == null) return;
        _domePanel.color    = T_Bg;
        _domeTitleLbl.color = T_Ttl;
        if (_domeDivImg != null) _domeDivImg.color = T_Div;
    }

    private void ApplyGoTheme()
    {
        if (_goCardImg == null) return;
        _goCardImg.color        = T_Sur;
        // The overlay's current alpha is read back and kept, so a theme change swaps only RGB and
        // leaves any fade in progress untouched.
        var ov = _goOverlayImg.color;
        _goOverlayImg.color = DarkMode
            ? new Color(0.28f, 0.04f, 0.04f, ov.a)
            : new Color(0.85f, 0.12f, 0.12f, ov.a);
        _goHeadLbl.color = A_Red;
        _goSubLbl.color  = T_Bdy;
        // The divider reuses A_Red's RGB at 0.18 alpha, giving a faint red line instead of a solid
        // one.
        if (_goDivImg != null) _goDivImg.color = new Color(A_Red.r, A_Red.g, A_Red.b, 0.18f);
        if (_goBtnImg != null) _goBtnImg.color = A_Red;
        if (_goBtnLbl != null) _goBtnLbl.color = Color.white;
        if (_goFeedbackBtnImg != null) _goFeedbackBtnImg.color = T_Gst;
        if (_goFeedbackLbl != null)    _goFeedbackLbl.color     = T_Ttl;
    }

    private void ApplyWinTheme()
    {
        // _winOverlayImg is read without a check, so it must exist whenever _winCardImg does.
        if (_winCardImg == null) return;
        _winCardImg.color = T_Bg;
        var ov = _winOverlayImg.color;
        _winOverlayImg.color = DarkMode
            ? new Color(0.04f, 0.05f, 0.08f, ov.a)
            : new Color(0.80f, 0.82f, 0.86f, ov.a);

        if (_winHdrDivImg != null) _winHdrDivImg.color = T_Div;
        // _winCellImgs must be non-null, but individual null cells are skipped.
        foreach (var cell in _winCellImgs) if (cell != null) cell.color = T_Sur;
        if (_winBdImg != null) _winBdImg.color = T_Sur;

        if (_winTitleLbl      != null) _winTitleLbl.color      = T_Ttl;
        if (_winSubLbl        != null) _winSubLbl.color        = T_Bdy;
        if (_winBigScoreLbl   != null) _winBigScoreLbl.color   = T_Ttl;
        if (_winScoreEyeLbl   != null) _winScoreEyeLbl.color   = T_Lo;
        if (_winStarCountLbl  != null) _winStarCountLbl.color  = T_Lo;
        if (_winBarLbl        != null) _winBarLbl.color        = T_Lo;
        if (_winBdEyeLbl      != null) _winBdEyeLbl.color      = T_Lo;

        // Three breakdown rows are assumed, so both row arrays need at least three slots.
        for (int i = 0; i < 3; i++)
        {
            if (_winBdRowLbls[i] != null) _winBdRowLbls[i].color = T_Bdy;
            if (_winBdRowVals[i] != null) _winBdRowVals[i].color = T_Ttl;
        }

        if (_winScoreTotalLbl        != null) _winScoreTotalLbl.color        = T_Bdy;
        if (_winScoreTotalVal        != null) _winScoreTotalVal.color        = T_Ttl;
        if (_winScoreTimeVal         != null) _winScoreTimeVal.color         = T_Ttl;
        if (_winScoreTowerHealthVal  != null) _winScoreTowerHealthVal.color  = T_Ttl;
        if (_winScorePlayerHealthVal != null) _winScorePlayerHealthVal.color = T_Ttl;

        if (_winBdTimeVal         != null) _winBdTimeVal.color         = T_Ttl;
        if (_winBdTowerHealthVal  != null) _winBdTowerHealthVal.color  = T_Ttl;
        if (_winBdPlayerHealthVal != null) _winBdPlayerHealthVal.color = T_Ttl;
        if (_winTimeDisplayLbl    != null) _winTimeDisplayLbl.color    = T_Ttl;

        // The score bar takes L_Act, not one of the T_ colours used for the rest of this card.
        if (_winScoreBar != null) _winScoreBar.color = L_Act;

        if (_winReplayBtnImg != null)
            _winReplayBtnImg.color = DarkMode ? new Color(1f, 1f, 1f, 0.07f) : new Color(0f, 0f, 0f, 0.08f);
        if (_winFeedbackBtnImg != null) _winFeedbackBtnImg.color = A_Gold;
        if (_winFeedbackLbl    != null) _winFeedbackLbl.color    = Color.white;
    }

    private void ApplyModalTheme()
    {
        // _amCardBd, _amTitle and _amBody are assigned without checks, so they must be built with
        // _amCard.
        if (_amCard == null) return;
        bool dark = DarkMode;
        _amCard.color   = T_Sur;
        _amCardBd.color = dark
            ? new Color(0f, 0f, 0f, 0.45f)
            : new Color(0f, 0f, 0f, 0.12f);
        _amTitle.color  = T_Ttl;
        // The body colour has three cases: dark mode uses a fixed near-white, light mobile uses a
        // fixed dark slate, and light desktop falls back to T_Bdy. The second body row shares the
        // result.
        Color bodyColor = dark
            ? new Color(0.9f,  0.91f, 0.94f, 1f)
            : (IsMobile
                ? new Color(0.20f, 0.22f, 0.28f, 1f)
                : T_Bdy);
        _amBody.color   = bodyColor;
        if (_amBodyRow2 != null) _amBodyRow2.color = bodyColor;
        if (_amDivImg   != null) _amDivImg.color  = T_Div;
        if (_amBtnImg   != null) _amBtnImg.color   = T_Act;
        if (_amBtnLbl   != null) _amBtnLbl.color   = Color.white;
        // The close button background and its label are both translucent and flip between white
        // and black tints by mode.
        if (_amXBgImg   != null)
            _amXBgImg.color = dark
                ? new Color(1f,1f,1f,0.08f)
                : new Color(0f,0f,0f,0.055f);
        if (_amXLbl     != null)
            _amXLbl.color = dark
                ? new Color(1f,1f,1f,0.45f)
                : new Color(0f,0f,0f,0.42f);
    }

// ─────────────────────────────────────────────────────
    // CANVAS
    // ─────────────────────────────────────────────────────
    private void BuildCanvas()
    {
        var go = new GameObject("GameUICanvas");
        // The canvas is parented under this component's object, so it is destroyed with it.
        go.transform.SetParent(transform);
        _canvas                       = go.AddComponent<Canvas>();
        _canvas.renderMode            = RenderMode.ScreenSpaceOverlay;
        // A sorting order of 20 draws this overlay above screen-space overlay canvases with a
        // lower order.
        _canvas.sortingOrder          = 20;
        var sc                        = go.AddComponent<CanvasScaler>();
        sc.uiScaleMode                = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        sc.referenceResolution        = new Vector2(1920, 1080);
        // A match of 0 scales by width alone, while 0.5 blends width and height logarithmically.
        // On a 960x1080 screen, mobile scales by 960/1920 = 0.5, and desktop gives 2^((log2 0.5 +
        // log2 1)/2) ≈ 0.707.
        sc.matchWidthOrHeight         = IsMobile ? 0f : 0.5f;
        go.AddComponent<GraphicRaycaster>();
    }

    // ─────────────────────────────────────────────────────
    // ONBOARDING
    // ─────────────────────────────────────────────────────
    private void BuildOnboarding()
    {
        float w = IsMobile ? 600f : 360f;
        float h = IsMobile ? 140f : 88f;
        float pad = IsMobile ? 22f : 14f;
        int   rad = IsMobile ? 22 : 16;

        _obRT = R("Onboarding", _canvas.transform, new Vector2(w, h));
        AnchorPivot(_obRT, V2(0.5f, 0.5f), V2(0.5f, 0.5f), V2(0.5f, 0f));
        _obRT.anchoredPosition = Vector2.zero;
        _obCG = _obRT.gameObject.AddComponent<CanvasGroup>();
        // The card is hidden twice, by zero alpha here and by deactivation at the end of this
        // method.
        _obCG.alpha = 0f;

        _obCardBg = FillImg(_obRT, new Color(0.09f, 0.10f, 0.14f, 0.94f),
                            MkRound(CornerTex, CornerTex, rad));

        // The border is the same size as the card and added after the fill, so it draws on top as
        // an 8% white overlay.
        var obBorder = R("Border", _obRT, new Vector2(w, h));
        AnchorPivot(obBorder, V2(0.5f, 0.5f), V2(0.5f, 0.5f), V2(0.5f, 0.5f));
        obBorder.anchoredPosition = Vector2.zero;
        var obBorderImg = obBorder.gameObject.AddComponent<Image>();
        obBorderImg.sprite = MkRound(CornerTex, CornerTex, rad);
        obBorderImg.type   = Image.Type.Sliced;
        obBorderImg.color  = new Color(1f, 1f, 1f, 0.08f);

        float pillW = IsMobile ? 110f : 72f;
        // The pill height is the card height minus top and bottom padding: 88 − 28 = 60 on desktop
        // and 140 − 44 = 96 on mobile.
        float pillH = h - pad * 2f;
        var pillRT = R("Pill", _obRT, new Vector2(pillW, pillH));
        AnchorPivot(pillRT, V2(0f, 0.5f), V2(0f, 0.5f), V2(0f, 0.5f));
        pillRT.anchoredPosition = new Vector2(pad, 0f);
        _obKeyBg = FillImg(pillRT, new Color(0.22f, 0.74f, 0.96f),
                           MkRound(CornerTex, CornerTex, 10));

        int keyFs    = IsMobile ? 16 : 13;
        _obKeyLbl    = Lbl("Key", pillRT, "WASD", keyFs, FontStyles.Bold, Color.white,
                           GameUISystem.F.Heading);
        AnchorPivot(_obKeyLbl.rectTransform, V2(0f, 0f), V2(1f, 1f), V2(0.5f, 0.5f));
        // These offsets inset the key label 4 units from each edge of the pill.
        _obKeyLbl.rectTransform.offsetMin = new Vector2(4f, 4f);
        _obKeyLbl.rectTransform.offsetMax = new Vector2(-4f, -4f);
        _obKeyLbl.alignment      = TextAlignmentOptions.Center;
        _obKeyLbl.enableWordWrapping = false;

        float gpBadge = IsMobile ? 34f : 24f;
        // The badge holder is 4 larger than its icon and is shifted by 42% of the badge size, 24 ×
        // 0.42 = 10.08 on desktop and 14.28 on mobile. It stays inactive until something enables
        // it.
        var gpBadgeRT = R("GamepadBadge", pillRT, new Vector2(gpBadge + 4f, gpBadge + 4f));
        AnchorPivot(gpBadgeRT, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
        gpBadgeRT.anchoredPosition = new Vector2(gpBadge * 0.42f, gpBadge * 0.42f);
        var gpBadgeBg = gpBadgeRT.gameObject.AddComponent<Image>();
        // The radius argument is half the badge size plus 2, so 12 + 2 = 14 on desktop for a
        // 28-unit holder.
        gpBadgeBg.sprite               = MkRound(CornerTex, CornerTex, Mathf.RoundToInt(gpBadge * 0.5f) + 2);
        gpBadgeBg.color                = new Color(0.09f, 0.10f, 0.14f, 1f);
        gpBadgeBg.raycastTarget        = false;

        var gpIconRT = R("Icon", gpBadgeRT, new Vector2(gpBadge, gpBadge));
        AnchorPivot(gpIconRT, V2(0.5f, 0.5f), V2(0.5f, 0.5f), V2(0.5f, 0.5f));
        gpIconRT.anchoredPosition = Vector2.zero;
        _obGamepadBadge = gpIconRT.gameObject.AddComponent<Image>();
        _obGamepadBadge.raycastTarget = false;
        gpBadgeRT.gameObject.SetActive(false);

        // The worked desktop layout is innerLeft = 14 + 72 + 14 = 100, innerWidth = 360 − 100 − 14
        // = 246, msgTop = 16 and msgY = 16 + 16 + 4 = 36. On mobile, innerLeft = 154 and
        // innerWidth = 424.
        float innerLeft  = pad + pillW + pad;
        float innerWidth = w - innerLeft - pad;
        float eyebrowH   = IsMobile ? ToastMargin : 16f;
        float msgTop     = pad + 2f;
        float msgY       = msgTop + eyebrowH + (IsMobile ? 6f : 4f);

        var obEyebrowLbl = Lbl("Eye", _obRT, "CONTROLS",
            IsMobile ? 9 : 7, FontStyles.Bold,
            new Color(0.22f, 0.74f, 0.96f), GameUISystem.F.Sub);
        AnchorPivot(obEyebrowLbl.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        obEyebrowLbl.rectTransform.sizeDelta        = new Vector2(innerWidth, eyebrowH);
        // The y offset is negative because the label hangs downward from the card's top edge.
        obEyebrowLbl.rectTransform.anchoredPosition = new Vector2(innerLeft, -msgTop);
        obEyebrowLbl.alignment                       = TextAlignmentOptions.Left;
        obEyebrowLbl.characterSpacing                = 2.2f;
        obEyebrowLbl.enableWordWrapping              = false;

        // The height leaves 16 units at the bottom for the dots row, which gives 88 − 36 − 14 − 16
        // = 22 on desktop.
        var msgRT = R("Msg", _obRT, new Vector2(innerWidth, h - msgY - pad - 16f));
        AnchorPivot(msgRT, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        msgRT.anchoredPosition = new Vector2(innerLeft, -msgY);
        _obMsgLbl = msgRT.gameObject.AddComponent<TextMeshProUGUI>();
        _obMsgLbl.font                 = Font(GameUISystem.F.Body);
        _obMsgLbl.fontSize             = IsMobile ? 18f : 13f;
        _obMsgLbl.color                = new Color(0.92f, 0.93f, 0.96f);
        _obMsgLbl.alignment            = TextAlignmentOptions.TopLeft;
        _obMsgLbl.enableWordWrapping   = true;
        _obMsgLbl.lineSpacing          = 4f;
        _obMsgLbl.fontStyle            = FontStyles.Normal;

        // The Dots rect gets no component here. It sits 8 units above the card's bottom, aligned
        // with the message column.
        var obDotsRT = R("Dots", _obRT, new Vector2(innerWidth, 12f));
        AnchorPivot(obDotsRT, V2(0f, 0f), V2(0f, 0f), V2(0f, 0f));
        obDotsRT.anchoredPosition = new Vector2(innerLeft, 8f);
        // A clear colour and zero size keep the step label invisible while it can still hold text.
        _obStepLbl = Lbl("Step", _obRT, "",
            8, FontStyles.Normal, Color.clear,
            GameUISystem.F.Sub);
        _obStepLbl.rectTransform.sizeDelta = Vector2.zero;

        _obRT.gameObject.SetActive(false);

        // The farewell card is built in the same pass, so it has the same requirement that _canvas
        // exists.
        BuildFarewellCard();
    }

    private void BuildFarewellCard()
    {
        float w = IsMobile ? 520f : 320f;
        float h = IsMobile ? 240f : 160f;
        int   rad = IsMobile ? 22 : 16;
        float accentH = 6f;
        float innerPad = IsMobile ? 24f : 18f;

        _obFwRT = R("ObFarewell", _canvas.transform, new Vector2(w, h));
        AnchorPivot(_obFwRT, V2(0.5f, 0.5f), V2(0.5f, 0.5f), V2(0.5f, 0f));
        _obFwRT.anchoredPosition = Vector2.zero;
        _obFwCG = _obFwRT.gameObject.AddComponent<CanvasGroup>();
        _obFwCG.alpha = 0f;

        _obFwCardBg = FillImg(_obFwRT, new Color(0.09f, 0.10f, 0.14f, 0.94f),
                              MkRound(CornerTex, CornerTex, rad));

        var fwBorder = R("Border", _obFwRT, new Vector2(w, h));
        AnchorPivot(fwBorder, V2(0.5f, 0.5f), V2(0.5f, 0.5f), V2(0.5f, 0.5f));
        fwBorder.anchoredPosition = Vector2.zero;
        var fwBorderImg = fwBorder.gameObject.AddComponent<Image>();
        fwBorderImg.sprite = MkRound(CornerTex, CornerTex, rad);
        fwBorderImg.type   = Image.Type.Sliced;
        fwBorderImg.color  = new Color(1f, 1f, 1f, 0.08f);

        // The strip is narrowed by the corner radius on each side, for example 320 − 32 = 288 on
        // desktop.
        var strip = R("Strip", _obFwRT, new Vector2(w - rad * 2f, accentH));
        AnchorPivot(strip, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f));
        strip.anchoredPosition = Vector2.zero;
        _obFwAccentBar   = strip.gameObject.AddComponent<Image>();
        _obFwAccentBar.color  = Color.white;
        // With accentH fixed at 6, the condition always takes 4 and the radius argument is 3.
        _obFwAccentBar.sprite = MkRound(CornerTex,
            accentH > 8f ? (int)accentH : 4,
            (int)(accentH / 2f));
        _obFwAccentBar.type   = Image.Type.Sliced;

        // The heading starts below the accent strip, at 6 + 14 = 20 on desktop.
        float headTop = accentH + (IsMobile ? 24f : 14f);
        _obFwHeadLbl = Lbl("Head", _obFwRT, "",
            IsMobile ? 20 : 15, FontStyles.Bold, Color.white, GameUISystem.F.Heading);
        AnchorPivot(_obFwHeadLbl.rectTransform, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        _obFwHeadLbl.rectTransform.offsetMin = new Vector2(innerPad, 0f);
        _obFwHeadLbl.rectTransform.offsetMax = new Vector2(-innerPad, 0f);
        // The offsets stretch the heading horizontally, and this then sets only its height while
        // keeping the width already derived.
        _obFwHeadLbl.rectTransform.sizeDelta = new Vector2(_obFwHeadLbl.rectTransform.sizeDelta.x, IsMobile ? 36f : 22f);
        _obFwHeadLbl.rectTransform.anchoredPosition = new Vector2(0f, -headTop);
        _obFwHeadLbl.alignment            = TextAlignmentOptions.Center;
        _obFwHeadLbl.enableWordWrapping   = true;

        // On desktop, subTop = 20 + 22 + 6 = 48 and subHeight = 160 − 48 − 30 = 82. On mobile, the
        // gap comes from ToastGap instead of 6.
        float subTop   = headTop + (IsMobile ? 36f : 22f) + (IsMobile ? ToastGap : 6f);
        float subHeight = h - subTop - 30f;
        var subRT = R("Sub", _obFwRT, new Vector2(w - innerPad * 2f, subHeight));
        AnchorPivot(subRT, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f));
        subRT.anchoredPosition = new Vector2(0f, -subTop);
        _obFwSubLbl = subRT.gameObject.AddComponent<TextMeshProUGUI>();
        _obFwSubLbl.font          = Font(GameUISystem.F.Body);
        _obFwSubLbl.fontSize      = IsMobile ? 16f : 11f;
        _obFwSubLbl.color         = new Color(0.72f, 0.74f, 0.80f);
        _obFwSubLbl.alignment     = TextAlignmentOptions.Center;
        _obFwSubLbl.enableWordWrapping = true;
        _obFwSubLbl.lineSpacing   = 4f;

        // This dots rect spans the full card width but is offset by innerPad, so it runs past the
        // right edge by that amount.
        var obFwDotsRT = R("Dots", _obFwRT, new Vector2(w, 12f));
        AnchorPivot(obFwDotsRT, V2(0f, 0f), V2(0f, 0f), V2(0f, 0f));
        obFwDotsRT.anchoredPosition = new Vector2(innerPad, 8f);

        // The farewell card stays hidden until it is both activated and faded in from alpha 0.
        _obFwRT.gameObject.SetActive(false);
    }
}
