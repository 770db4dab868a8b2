/*
 * Builds and runs two screen-space UI panels: a sliding list of gathered entries (the "dome") and
 * a hidden game-over card. OpenDome records whether time was already stopped, rebuilds the rows
 * from _seen and _db, then slides the panel in. CloseDome slides it back out and either restores
 * the time scale or reopens the pause menu, depending on that recorded flag. Tapping a row closes
 * the dome with keepPaused and hands that row's entry to OpenSidebar. BuildGameOver lays out the
 * card top-down by adding up running y offsets, wires its three buttons, and leaves the overlay
 * inactive.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class GameUISystem : MonoBehaviour {
    void OpenDome() {
        // Returning early while already open also keeps _domeWasPaused from being overwritten by a
        // later call.
        if (_domeOpen) return;

        // Remember whether the game was already paused (e.g. its own pause
        // menu up) so closing the dome restores that instead of forcing play.
        _domeWasPaused = Time.timeScale == 0f;

        // Rows are rebuilt before the panel becomes active, so entries added to _seen since the
        // last open show up.
        RebuildDome();
        ApplyDomeTheme();

        _domeRT.gameObject.SetActive(true);
        _domeOpen = true;

        // Cancels any close tween still running on the panel, so its OnComplete cannot deactivate
        // the panel right after it reopens.
        LeanTween.cancel(_domeRT.gameObject);
        // Snapping to the hidden x means the slide always starts off-screen, even if a close was
        // interrupted halfway.
        _domeRT.anchoredPosition = new Vector2(_domeHidden, 0f);
        // setIgnoreTimeScale keeps the slide moving when Time.timeScale is 0; otherwise a paused
        // game would freeze the panel off-screen.
        LeanTween.value(_domeRT.gameObject, _domeHidden, _domeShown, SidebarSlide)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutExpo)
            .setOnUpdate((float x) => {
                // Only x is tweened; y is read back each frame so any vertical offset on the panel
                // is kept.
                Vector2 pos = _domeRT.anchoredPosition;
                pos.x = x;
                _domeRT.anchoredPosition = pos;
            });
    }

    void CloseDome(bool keepPaused = false) {
        if (!_domeOpen) return;
        // The flag is cleared at once, not on completion, so a second close during the slide-out
        // is ignored and OpenDome may start again immediately.
        _domeOpen = false;
        // Un-pause only if the dome itself paused the game on the way in; if
        // the game was already paused before, the dome leaves it that way.
        // keepPaused lets the detail sidebar take over while still paused.
        if (!keepPaused && !_domeWasPaused) Time.timeScale = 1f;

        // Stops a still-running open slide so the two tweens don't fight over anchoredPosition.
        LeanTween.cancel(_domeRT.gameObject);
        LeanTween.value(_domeRT.gameObject, _domeShown, _domeHidden, 0.26f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeInExpo)
            .setOnUpdate((float x) => {
                Vector2 pos = _domeRT.anchoredPosition;
                pos.x = x;
                _domeRT.anchoredPosition = pos;
            })
            .setOnComplete(() => {
                // The panel is deactivated only after it has fully left the screen. The pause menu
                // is reopened here, after the slide, only when the dome was opened over an
                // already-paused game and no other panel is taking over.
                _domeRT.gameObject.SetActive(false);
                if (!keepPaused && _domeWasPaused) OpenPause();
            });
    }

    void RebuildDome() {
        // Clear previous rows
        var stale = new System.Collections.Generic.List<Transform>();
        // Children are first copied into a list because destroying them while enumerating the
        // transform would change the collection being walked.
        foreach (Transform ch in _domeList) stale.Add(ch);
        // DestroyImmediate removes the old rows in this frame, so they don't count when the layout
        // is forced to rebuild at the end of this method.
        foreach (var ch in stale) DestroyImmediate(ch.gameObject);

        // With nothing seen, one centred placeholder row is shown instead of the list, and the
        // method stops before any row layout.
        if (_seen.Count == 0) {
            RectTransform ph = R("Empty", _domeList, new Vector2(0, 120));
            ph.anchorMin = new Vector2(0f, 1f); ph.anchorMax = new Vector2(1f, 1f); ph.pivot = new Vector2(0.5f, 1f); ph.sizeDelta = new Vector2(0, 120);
            Lbl("T", ph, "No intelligence gathered yet.\nScan threats or acquire assets.", Mathf.RoundToInt(12 * DomeContentScale), FontStyles.Normal, T_Lo, F.Sub).alignment = TextAlignmentOptions.Center;
            return;
        }

        // Scaled layout metrics
        float tileSize = 46f * DomeContentScale;
        // Horizontal metrics are not scaled, only the tile and the vertical ones. With
        // DomeContentScale = 1: tileSize 46, textLeft 16 + 46 + 14 = 76, rowHeight 72.
        float tileLeft = 16f;
        float textLeft  = tileLeft + tileSize + 14f;
        float rightPad  = 16f;
        float rowHeight = 72f * DomeContentScale;
        float topPad    = 14f * DomeContentScale;
        float gap       = 12f * DomeContentScale;
        int titleMax    = Mathf.RoundToInt(12 * DomeContentScale);
        // The minimum title size never drops below 8, however small the scale.
        int titleMin    = Mathf.Max(8, Mathf.RoundToInt(8 * DomeContentScale));
        int tagMax      = Mathf.RoundToInt(7 * DomeContentScale);

        // Divide the row's inner height among title, advisory, and padding
        float inner    = rowHeight - topPad - gap;
        // With scale 1, inner = 72 − 14 − 12 = 46, giving titleH ≈ 26.7, tagH ≈ 12.9 and edgeH ≈
        // 2.8. The three shares add up to 0.92, leaving 8% of inner unused at the bottom.
        float titleH   = inner * 0.58f;
        float tagH     = inner * 0.28f;
        float edgeH    = inner * 0.06f;

        // Names are sorted so the row order is stable between rebuilds, whatever the iteration
        // order of _seen.
        foreach (string name in _seen.OrderBy(k => k)) {
            _db.TryGetValue(name, out EInfo info);
            // A name missing from _db, or mapped to null, still gets a row built from Fallback
            // with Kind.Enemy.
            if (info == null) info = Fallback(name, Kind.Enemy);

            // Row container (dark, tappable)
            RectTransform row = R(name, _domeList, new Vector2(0, rowHeight));
            row.anchorMin = new Vector2(0, 1); row.anchorMax = new Vector2(1, 1);
            row.pivot = new Vector2(0.5f, 1f);
            row.sizeDelta = new Vector2(0, rowHeight);
            row.anchoredPosition = Vector2.zero;
            // The LayoutElement fixes the row at rowHeight, so any parent layout cannot stretch or
            // squash it.
            var rle = row.gameObject.AddComponent<LayoutElement>();
            rle.minHeight = rowHeight; rle.preferredHeight = rowHeight;
            var rimg = row.gameObject.AddComponent<Image>();
            rimg.color = T_Sur; rimg.sprite = _round; rimg.type = Image.Type.Sliced;

            // Icon tile
            RectTransform tile = R("Tile", row, new Vector2(tileSize, tileSize));
            AnchorPivot(tile, new Vector2(0, 0.5f), new Vector2(0, 0.5f), new Vector2(0, 0.5f));
            tile.anchoredPosition = new Vector2(tileLeft, 0);
            FillImg(tile, info.Accent, MkRound(CornerTex, CornerTex, 12));
            // A sprite icon is preferred. Only when IconSprite is null is the text glyph info.Icon
            // drawn in the tile instead.
            if (info.IconSprite != null) {
                var iconGo = new GameObject("I");
                iconGo.transform.SetParent(tile, false);
                var iRT = iconGo.AddComponent<RectTransform>();
                iRT.anchorMin = iRT.anchorMax = iRT.pivot = new Vector2(0.5f, 0.5f);
                // The sprite is inset by 7 on each side of the tile; preserveAspect keeps
                // non-square icons undistorted.
                iRT.sizeDelta = new Vector2(tileSize - 14, tileSize - 14);
                iRT.anchoredPosition = Vector2.zero;
                var iImg = iconGo.AddComponent<Image>();
                iImg.sprite = info.IconSprite; iImg.preserveAspect = true; iImg.color = Color.white;
            } else {
                var glyph = Lbl("I", tile, info.Icon, Mathf.RoundToInt(ToastMargin * DomeContentScale), FontStyles.Normal, Color.white, F.Sub);
                glyph.rectTransform.sizeDelta = new Vector2(tileSize, tileSize);
                glyph.alignment = TextAlignmentOptions.Center;
            }

            // Title (entity name) — fills the top sub-rect, never overflows
            var titleGo = new GameObject("Title");
            titleGo.transform.SetParent(row, false);
            var tRT = titleGo.AddComponent<RectTransform>();
            tRT.anchorMin = new Vector2(0, 1); tRT.anchorMax = new Vector2(1, 1); tRT.pivot = new Vector2(0f, 1f);
            // Both edges are top-anchored. With scale 1 the title spans from 14 to about 40.7
            // below the row top, between x = 76 and 16 from the right.
            tRT.offsetMin = new Vector2(textLeft, -(topPad + titleH));
            tRT.offsetMax = new Vector2(-rightPad, -topPad);
            var titleTMP = titleGo.AddComponent<TextMeshProUGUI>();
            titleTMP.font = Font(F.Heading);
            titleTMP.text = info.Title;
            titleTMP.color = T_Ttl;
            titleTMP.fontStyle = FontStyles.Bold;
            // Bottom alignment keeps a one-line title against the advisory line beneath it.
            // Wrapping plus auto-size lets long names shrink between titleMax and titleMin before
            // they are cut with an ellipsis.
            titleTMP.alignment = TextAlignmentOptions.BottomLeft;
            titleTMP.enableWordWrapping = true;
            titleTMP.overflowMode = TextOverflowModes.Ellipsis;
            titleTMP.enableAutoSizing = true;
            titleTMP.fontSizeMax = titleMax;
            titleTMP.fontSizeMin = titleMin;

            // Advisory / master tag
            var tagGo = new GameObject("Tag");
            tagGo.transform.SetParent(row, false);
            var tagRT = tagGo.AddComponent<RectTransform>();
            tagRT.anchorMin = new Vector2(0, 1); tagRT.anchorMax = new Vector2(1, 1); tagRT.pivot = new Vector2(0f, 1f);
            // The tag begins after the title plus the edge gap. With scale 1 that is 14 + 26.7 +
            // 2.8 ≈ 43.4, ending about 56.3 below the top.
            float tagTop = topPad + titleH + edgeH;
            tagRT.offsetMin = new Vector2(textLeft, -(tagTop + tagH));
            tagRT.offsetMax = new Vector2(-rightPad, -tagTop);
            var tagTMP = tagGo.AddComponent<TextMeshProUGUI>();
            tagTMP.font = Font(F.Sub);
            tagTMP.text = info.Tag;
            tagTMP.color = new Color(info.Accent.r, info.Accent.g, info.Accent.b, 0.75f);
            tagTMP.fontStyle = FontStyles.Normal;
            tagTMP.alignment = TextAlignmentOptions.TopLeft;
            tagTMP.enableWordWrapping = false;
            tagTMP.overflowMode = TextOverflowModes.Ellipsis;
            tagTMP.enableAutoSizing = true;
            tagTMP.fontSizeMax = tagMax;
            // The tag may shrink at most 2 points below tagMax and never under 6. For example,
            // scale 1 gives a maximum of 7 and a minimum of 6.
            tagTMP.fontSizeMin = Mathf.Max(6, tagMax - 2);
            tagTMP.characterSpacing = 1.2f;

            // Accent bar on the left edge
            RectTransform bar = R("Bar", row, new Vector2(3, rowHeight * 0.5f));
            AnchorPivot(bar, new Vector2(0, 0.5f), new Vector2(0, 0.5f), new Vector2(0, 0.5f));
            bar.anchoredPosition = new Vector2(6, 0);
            var bimg = bar.gameObject.AddComponent<Image>();
            bimg.color = new Color(info.Accent.r, info.Accent.g, info.Accent.b, 0.55f);
            bimg.sprite = MkRound(6, 6, 3); bimg.type = Image.Type.Sliced;

            // Hairline divider at the bottom of the row content
            RectTransform div = R("Div", row, Vector2.zero);
            AnchorPivot(div, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0));
            div.offsetMin = new Vector2(textLeft, 0);
            div.offsetMax = new Vector2(-rightPad, 0);
            // Anchors are bottom-left and bottom-right with a bottom pivot. Setting only
            // sizeDelta.y after the offsets leaves the horizontal insets in place and makes a
            // 1-unit line along the row's bottom edge.
            div.sizeDelta = new Vector2(div.sizeDelta.x, 1f);
            div.gameObject.AddComponent<Image>().color = T_Div;

            // The listener reads this per-row local, so each button opens its own entry.
            var capturedInfo = info;
            var btn = row.gameObject.AddComponent<Button>();
            StyleBtn(btn, rimg);
            // keepPaused lets the sidebar open without CloseDome restoring the time scale or
            // reopening the pause menu.
            btn.onClick.AddListener(() => { CloseDome(keepPaused: true); OpenSidebar(capturedInfo); });
        }
        // The layout is rebuilt, the canvases are updated, then the layout is rebuilt again, so
        // the sizes produced in the same frame by the new rows are settled before the list is
        // drawn.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_domeList.GetComponent<RectTransform>());
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_domeList.GetComponent<RectTransform>());
    }

    void BuildGameOver() {
        // Stretch-to-fill overlay.
        _goRT = R("GameOver", _canvas.transform, Vector2.zero);
        Stretch(_goRT); _goRT.sizeDelta = Vector2.zero;
        // Dimming overlay; starts fully transparent.
        _goOverlayImg = _goRT.gameObject.AddComponent<Image>();
        // The overlay colour starts at alpha 0, so activating the object alone does not dim the
        // screen.
        _goOverlayImg.color = new Color(0.85f, 0.85f, 0.87f, 0f);

        float cardWidth = IsMobile ? 1000f : 480f;
        float cardHeight = IsMobile ? GameOverMobileHeight : 548f;
        // Pivot (0.5,1) on centre anchors: anchoredPosition.y is the card's TOP
        // edge, placed half the card height above centre so the card is centred.
        RectTransform card = R("Card", _goRT, new Vector2(cardWidth, cardHeight));
        card.anchorMin = card.anchorMax = new Vector2(0.5f, 0.5f);
        card.pivot = new Vector2(0.5f, 1f);
        // On desktop the card is 548 tall, so its top sits 274 above centre and its bottom 274
        // below.
        card.anchoredPosition = new Vector2(0f, cardHeight * 0.5f);
        // Frosted-glass card.
        _goCardImg = FillImg(card, L_Sur, _roundLg);
        ApplyBlur(_goCardImg);
        _goCardRT = card;

        // Icon tile (pivot-top, inset)
        float tileSize = IsMobile ? 140f : 80f;
        RectTransform tile = R("Tile", card, new Vector2(tileSize, tileSize));
        AnchorPivot(tile, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f));
        // The tile hangs 44 below the card's top edge. tileBottom below adds the tile height and
        // ToastMargin to place the heading under it.
        tile.anchoredPosition = new Vector2(0f, -44f);
        _goTileBg = FillImg(tile, A_Red, _round);
        _goTileIcon = Lbl("Ico", tile, "☠", 38, FontStyles.Normal, Color.white, F.Sub);
        _goTileIcon.rectTransform.sizeDelta = new Vector2(tileSize, tileSize);
        _goTileIcon.alignment = TextAlignmentOptions.Center;
        var goTileImg = new GameObject("TileImg");
        goTileImg.transform.SetParent(tile, false);
        var gtRT = goTileImg.AddComponent<RectTransform>();
        gtRT.anchorMin = gtRT.anchorMax = gtRT.pivot = new Vector2(0.5f, 0.5f);
        gtRT.sizeDelta = new Vector2(tileSize - ToastMargin, tileSize - ToastMargin);
        gtRT.anchoredPosition = Vector2.zero;
        _goTileImg = goTileImg.AddComponent<Image>();
        _goTileImg.preserveAspect = true;
        _goTileImg.color = Color.white;
        // Exactly one of the two tile visuals stays active: the skull sprite when Icons provides
        // one, otherwise the text glyph.
        if (Icons?.GameOverSkull != null) {
            _goTileImg.sprite = Icons.GameOverSkull;
            _goTileIcon.gameObject.SetActive(false);
        } else {
            goTileImg.SetActive(false);
        }

        float tileBottom = 44f + tileSize + ToastMargin;
        _goHeadLbl = Lbl("Head", card, "System Compromised", IsMobile ? Mathf.RoundToInt(GameOverMobileHeadFontSize) : 26,
            FontStyles.Bold, A_Red, F.Heading);
        AnchorPivot(_goHeadLbl.rectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        _goHeadLbl.rectTransform.offsetMin = new Vector2(32f, 0); _goHeadLbl.rectTransform.offsetMax = new Vector2(-32f, 0);
        _goHeadLbl.rectTransform.sizeDelta = new Vector2(0, IsMobile ? 60f : 40);
        _goHeadLbl.rectTransform.anchoredPosition = new Vector2(0f, -tileBottom);
        _goHeadLbl.alignment = TextAlignmentOptions.Center;

        // Each block's top is the previous top plus that block's height and a gap. The 40/60 here
        // must match the heading's sizeDelta height above, or the sub line will overlap it or
        // drift away from it.
        float subTop = tileBottom + (IsMobile ? 60f : 40f) + ToastGap;
        _goSubLbl = Lbl("Sub", card, "All defense systems offline · Breach confirmed", IsMobile ? Mathf.RoundToInt(GameOverMobileSubFontSize) : 11,
            FontStyles.Normal, L_Bdy, F.Sub);
        AnchorPivot(_goSubLbl.rectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        _goSubLbl.rectTransform.offsetMin = new Vector2(32f, 0); _goSubLbl.rectTransform.offsetMax = new Vector2(-32f, 0);
        _goSubLbl.rectTransform.sizeDelta = new Vector2(0, IsMobile ? 36f : 22);
        _goSubLbl.rectTransform.anchoredPosition = new Vector2(0f, -subTop);
        _goSubLbl.alignment = TextAlignmentOptions.Center;

        // y is the divider's top: the bottom of the subtitle plus 24.
        float y = subTop + (IsMobile ? 36f : 22f) + 24f;
        // Divider
        RectTransform div1 = R("Div1", card, Vector2.zero);
        AnchorPivot(div1, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        div1.offsetMin = new Vector2(24f, 0f); div1.offsetMax = new Vector2(-24f, 0);
        div1.sizeDelta = new Vector2(0, 1);
        div1.anchoredPosition = new Vector2(0f, -y);
        _goDivImg = div1.gameObject.AddComponent<Image>();
        _goDivImg.color = new Color(A_Red.r, A_Red.g, A_Red.b, 0.18f);

        float scorePad = IsMobile ? GameOverMobileScorePad : ToastMargin;
        float sLabelH = IsMobile ? 18f : ToastGap;
        // sNumH sets the height of the score row, and every element below the score is placed from
        // that height.
        float sNumH   = IsMobile ? GameOverMobileScoreFontSize : 58f;
        float sGap    = IsMobile ? ToastGap : 6f;

        // The extra 1 skips the 1-unit divider before the score padding starts.
        float labelTop = y + 1f + scorePad;
        float numTop   = labelTop + sLabelH + sGap;

        // The eyebrow label's font size equals its row height. Its rect gets 4 extra units so the
        // glyphs aren't clipped.
        _goScoreEyeLbl = Lbl("ScoreEye", card, "FINAL SCORE", (int)sLabelH,
            FontStyles.Bold, A_Red, F.Sub);
        AnchorPivot(_goScoreEyeLbl.rectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        _goScoreEyeLbl.rectTransform.offsetMin = new Vector2(32f, 0); _goScoreEyeLbl.rectTransform.offsetMax = new Vector2(-32f, 0);
        _goScoreEyeLbl.rectTransform.sizeDelta = new Vector2(0, sLabelH + 4f);
        _goScoreEyeLbl.rectTransform.anchoredPosition = new Vector2(0f, -labelTop);
        _goScoreEyeLbl.alignment = TextAlignmentOptions.Center;
        _goScoreEyeLbl.characterSpacing = 2.2f;

        int sNumSize = 56;
        
        float scoreRowTop = numTop;
        float scoreRowH = sNumH;
        
        _goScoreLbl = Lbl("ScoreNum", card, "0", sNumSize,
            FontStyles.Bold, T_Ttl, F.Heading);
        AnchorPivot(_goScoreLbl.rectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        _goScoreLbl.rectTransform.offsetMin = new Vector2(32f, 0); _goScoreLbl.rectTransform.offsetMax = new Vector2(-32f, 0);
        _goScoreLbl.rectTransform.sizeDelta = new Vector2(0, scoreRowH);
        _goScoreLbl.rectTransform.anchoredPosition = new Vector2(0f, -scoreRowTop);
        _goScoreLbl.alignment = TextAlignmentOptions.Center;
        _goScoreLbl.enableWordWrapping = false;

        // Divider
        float div2Y = scoreRowTop + scoreRowH + scorePad;
        RectTransform div2 = R("Div2", card, Vector2.zero);
        AnchorPivot(div2, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        div2.offsetMin = new Vector2(24f, 0); div2.offsetMax = new Vector2(-24f, 0);
        div2.sizeDelta = new Vector2(0, 1);
        div2.anchoredPosition = new Vector2(0f, -div2Y);
        div2.gameObject.AddComponent<Image>().color = new Color(A_Red.r, A_Red.g, A_Red.b, 0.12f);

        // Restart button
        float btnH = IsMobile ? GameOverMobileButtonHeight : 52f;
        float btnGap = IsMobile ? GameOverMobileButtonGap : ToastGap;
        float btnY = div2Y + 1f + (IsMobile ? GameOverMobileButtonY : ToastMargin);
        RectTransform btnRT = R("Btn", card, Vector2.zero);
        AnchorPivot(btnRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        float btnInset = IsMobile ? GameOverMobileButtonInset : 24f;
        // sizeDelta and anchoredPosition are set first. Offsets are then changed only
        // horizontally, keeping their y parts, so the button's height and vertical position
        // survive the side inset.
        btnRT.sizeDelta = new Vector2(0, btnH);
        btnRT.anchoredPosition = new Vector2(0f, -btnY);
        btnRT.offsetMin = new Vector2(btnInset, btnRT.offsetMin.y); btnRT.offsetMax = new Vector2(-btnInset, btnRT.offsetMax.y);
        _goBtnRT = btnRT;
        _goBtnImg = FillImg(btnRT, A_Red, _round);
        DropShadow(btnRT.gameObject, new Vector2(0, -2f));                  // shadow BEFORE text (sibling order)
        _goBtnLbl = Lbl("L", btnRT, "Restart", IsMobile ? Mathf.RoundToInt(GameOverMobileButtonFontSize) : 15,
            FontStyles.Bold, Color.white);
        Stretch(_goBtnLbl.rectTransform); _goBtnLbl.rectTransform.offsetMin = _goBtnLbl.rectTransform.offsetMax = Vector2.zero;
        _goBtnLbl.alignment = TextAlignmentOptions.Center;
        var btn = btnRT.gameObject.AddComponent<Button>();
        StyleBtn(btn, _goBtnImg);
        // The time scale is reset before restarting so the new run doesn't start frozen. Without a
        // GameOverManager instance, the active scene is reloaded by its build index.
        btn.onClick.AddListener(() => {
            Time.timeScale = 1f;
            if (GameOverManager.Instance != null) GameOverManager.Instance.Restart();
            else UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        });

        // Feedback button
        float feedbackY = btnY + btnH + btnGap;
        RectTransform fbRT = R("FeedbackBtn", card, Vector2.zero);
        AnchorPivot(fbRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        fbRT.sizeDelta = new Vector2(0, btnH);
        fbRT.anchoredPosition = new Vector2(0f, -feedbackY);
        fbRT.offsetMin = new Vector2(btnInset, fbRT.offsetMin.y); fbRT.offsetMax = new Vector2(-btnInset, fbRT.offsetMax.y);
        _goFbRT = fbRT;
        _goFeedbackBtnImg = FillImg(fbRT, A_Gold, _round);
        DropShadow(fbRT.gameObject, new Vector2(0, -2f));
        // Star glyph + text.
        TMPro.TextMeshProUGUI star = Lbl("Star", fbRT, "⭐", 15, FontStyles.Normal, Color.clear, F.Sub);
        AnchorPivot(star.rectTransform, new Vector2(0, 0.5f), new Vector2(0, 0.5f), new Vector2(0, 0.5f));
        star.rectTransform.sizeDelta = new Vector2(28f, btnH);
        star.rectTransform.anchoredPosition = new Vector2(ToastMargin, 0);
        star.alignment = TextAlignmentOptions.Center;
        _goFeedbackLbl = Lbl("L", fbRT, "Please Leave Us Some Feedback", IsMobile ? Mathf.RoundToInt(GameOverMobileButtonFontSize) : 13,
            FontStyles.Bold, Color.white);
        Stretch(_goFeedbackLbl.rectTransform); _goFeedbackLbl.rectTransform.offsetMin = _goFeedbackLbl.rectTransform.offsetMax = Vector2.zero;
        _goFeedbackLbl.alignment = TextAlignmentOptions.Center;
        var fbBtn = fbRT.gameObject.AddComponent<Button>();
        StyleBtn(fbBtn, _goFeedbackBtnImg);
        fbBtn.onClick.AddListener(() => {
            // The score is computed when the button is clicked, not when the card is built.
            OpenFeedbackForm(CalculateGameOverScore());
        });

        // Leaderboard button
        float lbY = feedbackY + btnH + btnGap;
        RectTransform lbRT = R("LeaderboardBtn", card, Vector2.zero);
        AnchorPivot(lbRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1));
        lbRT.sizeDelta = new Vector2(0, btnH);
        lbRT.anchoredPosition = new Vector2(0f, -lbY);
        lbRT.offsetMin = new Vector2(btnInset, lbRT.offsetMin.y); lbRT.offsetMax = new Vector2(-btnInset, lbRT.offsetMax.y);
        _goLbRT = lbRT;
        _goLbImg = FillImg(lbRT, L_Gst, _round);
        _goLbLbl = Lbl("L", lbRT, "🏆  See Leaderboard", IsMobile ? Mathf.RoundToInt(GameOverMobileButtonFontSize) : 15,
            FontStyles.Bold, T_Ttl);
        Stretch(_goLbLbl.rectTransform); _goLbLbl.rectTransform.offsetMin = _goLbLbl.rectTransform.offsetMax = Vector2.zero;
        _goLbLbl.alignment = TextAlignmentOptions.Center;
        var lbBtn = lbRT.gameObject.AddComponent<Button>();
        StyleBtn(lbBtn, _goLbImg);
        lbBtn.onClick.AddListener(() => {
            // An empty or null LeaderboardURL makes the button do nothing.
            if (!string.IsNullOrEmpty(LeaderboardURL)) Application.OpenURL(LeaderboardURL);
        });

        // The card is built inactive and stays hidden until something else activates _goRT.
        _goRT.gameObject.SetActive(false);
    }
}
