/*
 * Runs the tutorial overlay and the notification toasts for the game UI. RunOnboarding is a
 * coroutine that walks the active prompt list one step at a time. Each step appears on the compact
 * card, or on the wider card for the last step, with progress dots, a slide-and-fade entrance, a
 * hold and a fade-out. While it runs, UpdateOnboardingPosition keeps the visible card above the
 * player or over an on-screen joystick. ShowWeaponSwitchTip builds a one-off two-row tip that
 * waits for onboarding to end. Toasts are built by BuildToastCard and stacked by
 * ShowPromptInternal with the newest at slot 0. They leave by timer or tap through RemoveToast,
 * which re-packs the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class GameUISystem : MonoBehaviour
{
    /// <summary>
    /// Exits quietly when no object is tagged "Player". This happens before _obActive is set, so
    /// nothing shows and the OnboardingOnce flag is not set. The last step uses the _obFw card set
    /// instead of the compact _ob set.
    /// </summary>
    private IEnumerator RunOnboarding()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        _obTarget = player != null ? player.transform : null;
        if (_obTarget == null) yield break;

        int total        = _activePrompts.Length;
        int lastStep     = total - 1;

        // Per-step hold times come from OnboardingDurations; any step past its length, or every
        // step when it is null, holds 4 seconds. Example: three prompts and {2, 5} give {2, 5, 4}.
        var durations = new float[total];
        for (int s = 0; s < total; s++)
            durations[s] = OnboardingDurations != null && s < OnboardingDurations.Length ? OnboardingDurations[s] : 4f;

        // The dot rows are found by the child name "Dots". If one is absent, its array stays full
        // of nulls, which the highlight loop below skips.
        var dotsContainer   = _obRT.Find("Dots")   as RectTransform;
        var fwDotsContainer = _obFwRT?.Find("Dots") as RectTransform;

        const float dotSize  = 6f;
        const float dotGap   = 11f;
        var dots   = new Image[total];
        var fwDots = new Image[total];

        // Each dot is 6 units wide and sits at d * 11 from the container's left edge, leaving
        // 5-unit gaps. Dot 3, for example, is at x = 33. Both cards get a full row so progress
        // reads the same on either.
        for (int d = 0; d < total; d++)
        {
            if (dotsContainer != null)
            {
                var dt = R("D" + d, dotsContainer, new Vector2(dotSize, dotSize));
                AnchorPivot(dt, V2(0f, .5f), V2(0f, .5f), V2(0f, .5f));
                dt.anchoredPosition = new Vector2(d * dotGap, 0);
                dots[d] = dt.gameObject.AddComponent<Image>();
                dots[d].sprite = _circ;
                dots[d].color  = new Color(1f, 1f, 1f, 0.20f);
            }
            if (fwDotsContainer != null)
            {
                var dt = R("D" + d, fwDotsContainer, new Vector2(dotSize, dotSize));
                AnchorPivot(dt, V2(0f, .5f), V2(0f, .5f), V2(0f, .5f));
                dt.anchoredPosition = new Vector2(d * dotGap, 0);
                fwDots[d] = dt.gameObject.AddComponent<Image>();
                fwDots[d].sprite = _circ;
                fwDots[d].color  = new Color(1f, 1f, 1f, 0.20f);
            }
        }

        var eyeLblComp = _obRT.Find("Eye")?.GetComponent<TextMeshProUGUI>();

        // Setting this flag lets UpdateOnboardingPosition start tracking the card and makes
        // RunWeaponSwitchTip keep waiting.
        _obActive = true;

        for (int step = 0; step < total; step++)
        {
            var prompt   = _activePrompts[step];
            bool isLast  = step == lastStep;

            // Only one card is visible per step; the other is made transparent and deactivated so
            // it cannot flash in.
            var   activeRT  = isLast ? _obFwRT  : _obRT;
            var   activeCG  = isLast ? _obFwCG  : _obCG;
            var   inactiveRT = isLast ? _obRT   : _obFwRT;
            var   inactiveCG = isLast ? _obCG   : _obFwCG;
            var   activeDots = isLast ? fwDots  : dots;

            inactiveCG.alpha = 0f;
            inactiveRT.gameObject.SetActive(false);
            activeRT.gameObject.SetActive(true);

            // Regular steps copy key, message and accent onto the compact card; the Eye label
            // takes the accent at 0.85 alpha. The first gamepad glyph, or null when there is none,
            // is stored before RefreshGamepadBadge runs so the badge matches this step.
            if (!isLast)
            {
                _obKeyLbl.text = prompt.Key;
                _obMsgLbl.text = prompt.Message;
                _obKeyBg.color = prompt.Accent;
                if (eyeLblComp != null)
                    eyeLblComp.color = new Color(prompt.Accent.r, prompt.Accent.g, prompt.Accent.b, 0.85f);

                _obCurrentGlyph = prompt.Gamepad != null && prompt.Gamepad.Length > 0
                    ? (GamepadIconFactory.Glyph?)prompt.Gamepad[0]
                    : null;
                RefreshGamepadBadge();
            }
            else
            {
                if (_obFwAccentBar != null)
                    _obFwAccentBar.color = prompt.Accent;

                if (_obFwHeadLbl != null || _obFwSubLbl != null)
                {
                    // The final card splits the message at newlines: the first trimmed line
                    // becomes the headline, and the remaining lines, each trimmed, are rejoined as
                    // the subline. Example: "Good luck\n Stay sharp \nGo" gives head "Good luck"
                    // and sub "Stay sharp\nGo". A single-line message leaves the subline empty.
                    var parts = prompt.Message.Split('\n');
                    string head = parts[0].Trim();
                    string sub  = parts.Length > 1
                        ? string.Join("\n", System.Array.ConvertAll(parts, x => x.Trim()), 1, parts.Length - 1).Trim()
                        : "";
                    if (_obFwHeadLbl != null) _obFwHeadLbl.text = head;
                    if (_obFwSubLbl  != null) _obFwSubLbl.text  = sub;
                }
            }

            // The dot for the current step takes the prompt accent at 0.95 alpha and every other
            // dot drops to white at 0.18.
            for (int d = 0; d < activeDots.Length; d++)
            {
                if (activeDots[d] == null) continue;
                activeDots[d].color = (d == step)
                    ? new Color(prompt.Accent.r, prompt.Accent.g, prompt.Accent.b, 0.95f)
                    : new Color(1f, 1f, 1f, 0.18f);
            }

            // On mobile, prompts keyed "L.STICK" or "R.STICK" sit above the matching joystick
            // rect. Anything else, or a joystick rect that is unset, follows the player instead.
            // _obSnapRect records the choice so per-frame updates keep using it.
            bool isLeftStick  = IsMobile && prompt.Key == "L.STICK";
            bool isRightStick = IsMobile && prompt.Key == "R.STICK";

            if (isLeftStick && LeftJoystickRect != null)
            {
                _obSnapRect = LeftJoystickRect;
                SnapCardToRect(activeRT, LeftJoystickRect);
            }
            else if (isRightStick && RightJoystickRect != null)
            {
                _obSnapRect = RightJoystickRect;
                SnapCardToRect(activeRT, RightJoystickRect);
            }
            else
            {
                _obSnapRect = null;
                SnapCardToPlayer(activeRT);
            }

            // baseY is read after snapping, so the card starts invisible 18 units below its target
            // and rises into place as it fades in.
            activeCG.alpha = 0f;
            float baseY    = activeRT.anchoredPosition.y;
            float slideAmt = 18f;
            SetAY(activeRT, baseY - slideAmt);

            // Cancelling clears a tween still running on this card from the previous step. Tweens
            // ignore time scale and waits use real time, so onboarding carries on while the game
            // is paused.
            LeanTween.cancel(activeRT.gameObject);
            LeanTween.value(activeRT.gameObject, 0f, 1f, OnboardingFadeIn)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnUpdate((float a) =>
                {
                    activeCG.alpha = a;
                    SetAY(activeRT, Mathf.Lerp(baseY - slideAmt, baseY, a));
                });

            // The wait covers the fade-in plus the step's hold, so the fade-out starts only after
            // the full hold.
            yield return new WaitForSecondsRealtime(OnboardingFadeIn + durations[step]);

            // exitY is read again here because per-frame repositioning may have moved the card
            // during the hold. As alpha falls from 1 to 0, the card drifts up by up to 18 units
            // from there.
            float exitY = activeRT.anchoredPosition.y;
            LeanTween.cancel(activeRT.gameObject);
            LeanTween.value(activeRT.gameObject, 1f, 0f, OnboardingFadeOut)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeInCubic)
                .setOnUpdate((float a) =>
                {
                    activeCG.alpha = a;
                    SetAY(activeRT, exitY + (1f - a) * slideAmt);
                });

            yield return new WaitForSecondsRealtime(OnboardingFadeOut);
        }

        // After the last step, tracking stops and both cards are hidden. With OnboardingOnce set,
        // the session is marked done.
        _obActive     = false;
        _obSnapRect   = null;
        _obRT.gameObject.SetActive(false);
        _obFwRT.gameObject.SetActive(false);
        if (OnboardingOnce) _obSessionDone = true;
    }

    /// <summary>
    /// Projects a point OnboardingHeadOffset above the target into screen space, then into
    /// canvas-local coordinates. The null camera argument is the form used for a Screen Space
    /// Overlay canvas. A point behind the camera (z &lt; 0) leaves the card where it was.
    /// </summary>
    private void SnapCardToPlayer(RectTransform rt)
    {
        if (rt == null || _obTarget == null) return;
        var cam = Camera.main;
        if (cam == null) return;

        var worldPos = _obTarget.position + Vector3.up * OnboardingHeadOffset;
        var screenPos = cam.WorldToScreenPoint(worldPos);

        if (screenPos.z < 0f) return;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _canvas.transform as RectTransform,
            screenPos, null, out var local);

        rt.anchoredPosition = local;
    }

    /// <summary>
    /// Unity returns world corners as bottom-left, top-left, top-right, bottom-right, so the
    /// midpoint of corners 1 and 2 is the top edge's centre. That world point is passed as a screen
    /// point, which lines up on an overlay canvas.
    /// </summary>
    private void SnapCardToRect(RectTransform cardRT, RectTransform targetRT)
    {
        if (cardRT == null || targetRT == null) return;

        var corners = new Vector3[4];
        targetRT.GetWorldCorners(corners);

        Vector2 topCenterWorld = ((Vector2)corners[1] + (Vector2)corners[2]) * .5f;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _canvas.transform as RectTransform,
            topCenterWorld, null, out var local);

        // Raises the card by half its own height plus a margin: 40 on mobile, ToastMargin
        // elsewhere. Example: a 100-tall card on mobile lands 90 above the target's top centre.
        local.y += cardRT.rect.height * .5f + (IsMobile ? 40f : ToastMargin);

        cardRT.anchoredPosition = local;
    }

    /// <summary>
    /// Picks the final-step card when it is active, otherwise the compact one, and always snaps to
    /// the player, ignoring _obSnapRect.
    /// </summary>
    private void UpdateOnboardingPositionImmediate()
    {
        var activeRT = (_obFwRT != null && _obFwRT.gameObject.activeSelf) ? _obFwRT : _obRT;
        SnapCardToPlayer(activeRT);
    }

    /// <summary>
    /// Per-update companion to RunOnboarding; it does nothing outside onboarding and keeps joystick
    /// steps pinned to their joystick.
    /// </summary>
    private void UpdateOnboardingPosition()
    {
        if (!_obActive) return;

        var activeRT = (_obFwRT != null && _obFwRT.gameObject.activeSelf) ? _obFwRT : _obRT;
        if (activeRT == null) return;

        if (_obSnapRect != null)
            SnapCardToRect(activeRT, _obSnapRect);
        else
            SnapCardToPlayer(activeRT);
    }

    /// <summary>
    /// Static entry point. _obWeaponSwitchShown is set before the coroutine starts, so repeated
    /// calls while it stays set start nothing, and nothing happens without an Instance.
    /// </summary>
    public static void ShowWeaponSwitchTip()
    {
        if (Instance == null || _obWeaponSwitchShown) return;
        _obWeaponSwitchShown = true;
        Instance.StartCoroutine(Instance.RunWeaponSwitchTip());
    }

    private IEnumerator RunWeaponSwitchTip()
    {
        // Holds the tip until onboarding is not running so the two cards never show together.
        yield return new WaitUntil(() => !_obActive);

        var player = GameObject.FindGameObjectWithTag("Player");
        _obTarget = player != null ? player.transform : null;

        // The tip is built fresh on the canvas with a bottom-centre pivot, so snapping to the head
        // point puts it above the player. It is placed once and does not follow afterwards.
        var tipRT = R("WeaponSwitchTip", _canvas.transform, new Vector2(360f, 110f));
        AnchorPivot(tipRT, V2(.5f, .5f), V2(.5f, .5f), V2(.5f, 0f));
        if (_obTarget != null) SnapCardToPlayer(tipRT);

        var tipCG = tipRT.gameObject.AddComponent<CanvasGroup>();
        tipCG.alpha = 0f;

        FillImg(tipRT, new Color(0.09f, 0.10f, 0.14f, 0.94f), MkRound(CornerTex, CornerTex, 16));
        var border = R("Border", tipRT, new Vector2(360f, 110f));
        AnchorPivot(border, V2(.5f, .5f), V2(.5f, .5f), V2(.5f, .5f));
        border.anchoredPosition = Vector2.zero;
        var bImg = border.gameObject.AddComponent<Image>();
        bImg.sprite = MkRound(CornerTex, CornerTex, 16);
        bImg.type   = Image.Type.Sliced;
        bImg.color  = new Color(1f, 1f, 1f, 0.08f);

        var eyeLbl = Lbl("Eye", tipRT, "WEAPONS", 7, FontStyles.Bold,
            new Color(0.98f, 0.72f, 0.11f), F.Sub);
        AnchorPivot(eyeLbl.rectTransform, V2(0f, 1f), V2(1f, 1f), V2(.5f, 1f));
        eyeLbl.rectTransform.sizeDelta       = new Vector2(360f - 28f, 16f);
        eyeLbl.rectTransform.anchoredPosition = new Vector2(0f, -16f);
        eyeLbl.alignment     = TextAlignmentOptions.Center;
        eyeLbl.characterSpacing = 2.2f;

        // Rows begin 34 below the tip's top, and each row is 30 tall plus a 6 gap, so the second
        // row starts at 70.
        float rowY = 34f;
        float rowH = 30f;
        float rowGap = 6f;

        foreach (var (key, msg, keyCol) in new[] {
            ("1", "Switch to first weapon",  new Color(0.22f, 0.74f, 0.96f)),
            ("2", "Switch to second weapon", new Color(0.17f, 0.83f, 0.52f)),
        })
        {
            var row = R("Row", tipRT, new Vector2(360f - 28f, rowH));
            AnchorPivot(row, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
            row.anchoredPosition = new Vector2(14f, -rowY);

            // The key box is 28 wide at the row's left; the message label's left offset of 36
            // leaves room for it plus a gap.
            var keyBox = R("Key", row, new Vector2(28f, rowH - 4f));
            AnchorPivot(keyBox, V2(0f, .5f), V2(0f, .5f), V2(0f, .5f));
            keyBox.anchoredPosition = new Vector2(0f, 0f);
            FillImg(keyBox, new Color(keyCol.r, keyCol.g, keyCol.b, 0.22f), MkRound(CornerTex, CornerTex, 8));

            var keyLbl = Lbl("K", keyBox, key, 12, FontStyles.Bold, keyCol, F.Heading);
            AnchorPivot(keyLbl.rectTransform, V2(0f, 0f), V2(1f, 1f), V2(.5f, .5f));
            keyLbl.rectTransform.offsetMin = Vector2.zero;
            keyLbl.rectTransform.offsetMax = Vector2.zero;
            keyLbl.alignment = TextAlignmentOptions.Center;

            var msgLbl = Lbl("Msg", row, msg, 11, FontStyles.Normal, new Color(0.92f, 0.93f, 0.96f));
            AnchorPivot(msgLbl.rectTransform, V2(0f, .5f), V2(1f, .5f), V2(0f, .5f));
            msgLbl.rectTransform.offsetMin = new Vector2(36f, 0f);
            msgLbl.rectTransform.offsetMax = new Vector2(0f, 0f);
            msgLbl.rectTransform.sizeDelta = new Vector2(msgLbl.rectTransform.sizeDelta.x, rowH);
            msgLbl.alignment = TextAlignmentOptions.MidlineLeft;

            rowY += rowH + rowGap;
        }

        float baseY    = tipRT.anchoredPosition.y;
        float slideAmt = 18f;
        SetAY(tipRT, baseY - slideAmt);

        LeanTween.value(tipRT.gameObject, 0f, 1f, OnboardingFadeIn)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic)
            .setOnUpdate((float a) =>
            {
                tipCG.alpha = a;
                SetAY(tipRT, Mathf.Lerp(baseY - slideAmt, baseY, a));
            });

        // The hold borrows the first onboarding duration, or 4 seconds when none is set.
        float hold = OnboardingDurations != null && OnboardingDurations.Length > 0 ? OnboardingDurations[0] : 4f;
        yield return new WaitForSecondsRealtime(OnboardingFadeIn + hold);

        float exitY = tipRT.anchoredPosition.y;
        // Cancelling stops any entrance tween still running before the exit starts. On completion
        // the tip object is destroyed, with a null check in case it was already destroyed.
        LeanTween.cancel(tipRT.gameObject);
        LeanTween.value(tipRT.gameObject, 1f, 0f, OnboardingFadeOut)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInCubic)
            .setOnUpdate((float a) =>
            {
                tipCG.alpha = a;
                SetAY(tipRT, exitY + (1f - a) * slideAmt);
            })
            .setOnComplete(() =>
            {
                if (tipRT != null) Destroy(tipRT.gameObject);
            });
    }

    /// <summary>
    /// The text column starts after the icon plus a 14 gap and keeps a 14 right margin. Example on
    /// desktop: imgX 16 and icon 52 give textX 82 and textW = PromptW - 96.
    /// </summary>
    private ToastCard BuildToastCard(EInfo info)
    {
        float iconSize = IsMobile ? 80f : 52f;
        float imgX     = IsMobile ? ToastMargin : 16f;
        float textX    = imgX + iconSize + 14f;
        float textW    = PromptW - textX - 14f;

        float eyebrowH = IsMobile ? 24f : 16f;
        float titleH   = IsMobile ? 36f : 24f;
        float hintH    = IsMobile ? ToastMargin : 14f;
        float gap      = IsMobile ? 6f : 4f;

        // Vertically centres the eyebrow, title and hint stack in the area above the 3-unit
        // progress track. On desktop the stack is 16 + 4 + 24 + 4 + 14 = 62 tall, so textTopY =
        // (PromptH - 3 - 62) / 2.
        float aboveTrackH = PromptH - 3f;
        float totalTextH = eyebrowH + gap + titleH + gap + hintH;
        float textTopY   = (aboveTrackH - totalTextH) * 0.5f;

        // With a top-left pivot at y = PromptH + 40 above the top anchor, the card's bottom edge
        // sits 40 units above the canvas top, off-screen. New toasts slide in from here.
        _toastHiddenY = PromptH + 40f;

        var card = new ToastCard { Info = info, Key = info.Title };

        var parent = _canvas.transform;
        var cx     = R("Toast_" + info.Title, parent, new Vector2(PromptW, PromptH));
        AnchorPivot(cx, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        cx.anchoredPosition = new Vector2(ToastMargin, _toastHiddenY);
        card.RT = cx;

        var bg = FillImg(cx, IsMobile ? L_Sur : T_Bg, _round);
        ApplyBlur(bg);
        card.Bg = bg;

        float TH          = PromptH - 3f;
        float tilePadTopY = (TH - iconSize) * 0.5f;
        var tileRT        = R("Tile", cx, new Vector2(iconSize, iconSize));
        AnchorPivot(tileRT, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        tileRT.anchoredPosition = new Vector2(imgX, -tilePadTopY);
        card.TileBg = FillImg(tileRT, info.Accent, MkRound(CornerTex, CornerTex, 12));

        // Both an image and a text glyph are made; a provided IconSprite shows the image and hides
        // the glyph, otherwise the glyph stays visible.
        var imgGO = new GameObject("Img");
        imgGO.transform.SetParent(tileRT, false);
        var imgRT = imgGO.AddComponent<RectTransform>();
        imgRT.anchorMin = imgRT.anchorMax = imgRT.pivot = V2(0.5f, 0.5f);
        imgRT.sizeDelta = new Vector2(iconSize - 14f, iconSize - 14f);
        imgRT.anchoredPosition = Vector2.zero;
        card.TileImg = imgGO.AddComponent<Image>();
        card.TileImg.preserveAspect = true;
        card.TileImg.color = Color.white;
        imgGO.SetActive(false);

        card.TileIcon = Lbl("E", tileRT, info.Icon, IsMobile ? 38 : 24, FontStyles.Normal, Color.white, F.Sub);
        card.TileIcon.rectTransform.anchorMin = card.TileIcon.rectTransform.anchorMax = card.TileIcon.rectTransform.pivot = V2(0.5f, 0.5f);
        card.TileIcon.rectTransform.sizeDelta = new Vector2(iconSize, iconSize);
        card.TileIcon.rectTransform.anchoredPosition = Vector2.zero;
        card.TileIcon.alignment = TextAlignmentOptions.Center;

        if (info.IconSprite != null)
        {
            card.TileImg.sprite = info.IconSprite;
            imgGO.SetActive(true);
            card.TileIcon.gameObject.SetActive(false);
        }

        // Eyebrow, title and hint stack downward from textTopY, each offset by the heights above
        // it plus one gap per row.
        card.Eyebrow = Lbl("Eye", cx, info.Eyebrow.ToUpper(), IsMobile ? 14 : 8, FontStyles.Bold, info.Accent, F.Sub);
        AnchorPivot(card.Eyebrow.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        card.Eyebrow.rectTransform.sizeDelta       = new Vector2(textW, eyebrowH);
        card.Eyebrow.rectTransform.anchoredPosition = new Vector2(textX, -textTopY);
        card.Eyebrow.alignment       = TextAlignmentOptions.MidlineLeft;
        card.Eyebrow.characterSpacing = 1.4f;
        card.Eyebrow.enableWordWrapping = false;

        card.Title = Lbl("Title", cx, info.Title, IsMobile ? 18 : 15, FontStyles.Bold, T_Ttl);
        AnchorPivot(card.Title.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        card.Title.rectTransform.sizeDelta       = new Vector2(textW, titleH);
        card.Title.rectTransform.anchoredPosition = new Vector2(textX, -(textTopY + eyebrowH + gap));
        card.Title.alignment       = TextAlignmentOptions.MidlineLeft;
        card.Title.enableWordWrapping = false;
        card.Title.overflowMode    = TextOverflowModes.Ellipsis;

        var hint = Lbl("Hint", cx, "Tap for intel", IsMobile ? 14 : 9, FontStyles.Normal, T_Lo, F.Sub);
        AnchorPivot(hint.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        hint.rectTransform.sizeDelta       = new Vector2(textW, hintH);
        hint.rectTransform.anchoredPosition = new Vector2(textX, -(textTopY + eyebrowH + gap + titleH + gap));
        hint.alignment       = TextAlignmentOptions.MidlineLeft;
        hint.enableWordWrapping = false;
        card.Hint = hint;

        // The badge is about a third of the icon size, anchored at the tile's top-right corner and
        // pushed out by 0.35 of its size so it overhangs that corner. It starts hidden.
        float badgeSize = iconSize * 0.34f;
        var badgeRT = R("GamepadBadge", tileRT, new Vector2(badgeSize + 4f, badgeSize + 4f));
        AnchorPivot(badgeRT, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
        badgeRT.anchoredPosition = new Vector2(badgeSize * 0.35f, badgeSize * 0.35f);

        var badgeBg  = badgeRT.gameObject.AddComponent<Image>();
        badgeBg.sprite = MkRound(CornerTex, CornerTex, Mathf.RoundToInt((badgeSize + 4f) * 0.5f));
        badgeBg.color  = new Color(0.09f, 0.10f, 0.14f, 1f);
        badgeBg.raycastTarget = false;

        var iconRT = R("Icon", badgeRT, new Vector2(badgeSize, badgeSize));
        AnchorPivot(iconRT, V2(.5f,.5f), V2(.5f,.5f), V2(.5f,.5f));
        iconRT.anchoredPosition = Vector2.zero;
        card.GamepadBadge = iconRT.gameObject.AddComponent<Image>();
        card.GamepadBadge.sprite = GamepadIconFactory.Get(GamepadIconFactory.Glyph.Back);
        card.GamepadBadge.raycastTarget = false;
        badgeRT.gameObject.SetActive(false);

        // A 3-unit bar stretched along the card's bottom edge. The fill inside it is left-anchored
        // at full height, starts PromptW wide and is shrunk later as a countdown.
        var track = R("Track", cx, Vector2.zero);
        AnchorPivot(track, V2(0f, 0f), V2(1f, 0f), V2(0f, 0f));
        track.offsetMin = Vector2.zero;
        track.offsetMax = Vector2.zero;
        track.sizeDelta = new Vector2(0f, 3f);
        FillImg(track, new Color(0f, 0f, 0f, 0.06f), null);

        var fill = R("Fill", track, Vector2.zero);
        AnchorPivot(fill, V2(0f, 0f), V2(0f, 1f), V2(0f, 0.5f));
        fill.sizeDelta         = new Vector2(PromptW, 0f);
        fill.anchoredPosition  = Vector2.zero;
        card.Fill = FillImg(fill, info.Accent, null);

        // The whole card is a button; the captured card is what OnToastTap receives.
        var btn = cx.gameObject.AddComponent<Button>();
        var captured = card;
        StyleBtn(btn, bg);
        btn.onClick.AddListener(() => OnToastTap(captured));

        return card;
    }

    /// <summary>
    /// Slot i's top sits ToastMargin plus i card heights and gaps below the canvas top. Example:
    /// margin 20, height 80 and gap 10 put slot 0 at -20 and slot 1 at -110.
    /// </summary>
    private float ToastSlotY(int i) => -(ToastMargin + i * (PromptH + ToastGap));

    private void ShowPromptInternal(string key, Kind kind)
    {
        // Each key shows at most once while it stays in _seen. It is marked seen even when its
        // info comes from Fallback because the lookup found nothing.
        if (_seen.Contains(key)) return;

        _db.TryGetValue(key, out var info);
        if (info == null) info = Fallback(key, kind);

        _seen.Add(key);

        // New cards insert at index 0, so the last entry is the oldest one, and it is evicted to
        // make room. Its timer coroutine later finds it gone from _toasts, so RemoveToast does
        // nothing.
        if (_toasts.Count >= ToastMax)
        {
            var oldest = _toasts[_toasts.Count - 1];
            _toasts.RemoveAt(_toasts.Count - 1);
            DismissToast(oldest, false);
        }

        // Every existing card moves down one slot to free slot 0. Cancelling first stops an
        // earlier slide on the same GameObject from fighting the new one. The progress-bar shrink
        // runs on the fill's own GameObject, so it carries on.
        for (int i = 0; i < _toasts.Count; i++)
        {
            _toasts[i].TargetY = ToastSlotY(i + 1);
            var tRT  = _toasts[i].RT;
            LeanTween.cancel(tRT.gameObject);
            float from = tRT.anchoredPosition.y;
            float to   = _toasts[i].TargetY;
            LeanTween.value(tRT.gameObject, from, to, 0.32f)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float y) => SetAY(tRT, y));
        }

        // BuildToastCard keys the card by title, so the key is overwritten with the lookup key
        // used for removal bookkeeping.
        var card = BuildToastCard(info);
        card.Key     = key;
        card.TargetY = ToastSlotY(0);
        _toasts.Insert(0, card);

        // The new card drops from its hidden position into slot 0 over 0.42 s, with easeOutBack
        // giving a slight overshoot.
        SetAY(card.RT, _toastHiddenY);
        LeanTween.value(card.RT.gameObject, _toastHiddenY, card.TargetY, 0.42f)
            .setEase(LeanTweenType.easeOutBack)
            .setOnUpdate((float y) => SetAY(card.RT, y));

        // The fill shrinks linearly from PromptW to zero over PromptLifetime, the same span the
        // auto-hide timer waits.
        SetW(card.Fill, PromptW);
        LeanTween.value(card.Fill.gameObject, PromptW, 0f, PromptLifetime)
            .setEase(LeanTweenType.linear)
            .setOnUpdate((float w) => SetW(card.Fill, w));

        card.Co = StartCoroutine(ToastAutoHide(card));
    }

    /// <summary>
    /// Waits in real time, then removes the card as not tap-opened.
    /// </summary>
    private IEnumerator ToastAutoHide(ToastCard card)
    {
        yield return new WaitForSecondsRealtime(PromptLifetime);
        RemoveToast(card, false);
    }

    /// <summary>
    /// The info is read before removal, then the sidebar opens with it.
    /// </summary>
    private void OnToastTap(ToastCard card)
    {
        var info = card.Info;
        RemoveToast(card, true);
        OpenSidebar(info);
    }

    /// <summary>
    /// The membership guard makes a second removal a no-op, as when a tap is later followed by the
    /// auto-hide timer.
    /// </summary>
    private void RemoveToast(ToastCard card, bool tapOpened)
    {
        if (!_toasts.Contains(card)) return;

        _toasts.Remove(card);
        DismissToast(card, tapOpened);

        // The remaining cards slide up over 0.28 s to close the gap, each re-targeted to the slot
        // matching its new index.
        for (int i = 0; i < _toasts.Count; i++)
        {
            _toasts[i].TargetY = ToastSlotY(i);
            var tRT  = _toasts[i].RT;
            LeanTween.cancel(tRT.gameObject);
            float from = tRT.anchoredPosition.y;
            float to   = _toasts[i].TargetY;
            LeanTween.value(tRT.gameObject, from, to, 0.28f)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float y) => SetAY(tRT, y));
        }
    }
}
