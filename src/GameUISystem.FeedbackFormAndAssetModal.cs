/*
 * Builds and runs the feedback form and the asset inspect modal. FbPillRow, FbRatingRow and
 * FbSpacer lay out the form's choice rows, and their click handlers pass the player's picks back
 * through callbacks into fields that BuildFeedbackJson later serialises. OpenFeedbackForm resets
 * the form and fades it in. SubmitFeedbackCoroutine posts the JSON and either schedules an
 * auto-close or offers a retry, and CloseFeedbackForm fades the form out and restores time scale
 * when nothing else holds it frozen. While the form is open, FbUpdateScrollArrows and
 * FbTrackKeyboard share _fbScroll and _fbScrollTweenId, so each scroll tween cancels the previous
 * one. DoShowAssetModal freezes time and pops in a card built from a _db entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using GENX.Controls;

public partial class GameUISystem : MonoBehaviour
{
    // ── FEEDBACK PILL BUTTONS ───────────────────────────────────────────────

    private (Image[] imgs, TextMeshProUGUI[] lbls) FbPillRow(
        Transform parent, float rowW, string[] options, float gap, Action<string> onSelect)
    {
        // Each pill gets an equal share of the row width left after the gaps; for example rowW
        // 300, gap 8 and 3 options give pw = (300 - 16) / 3 ≈ 94.67, with pills starting at x 0,
        // 102.67 and 205.33. An empty options array creates no pills and returns empty arrays.
        int n    = options.Length;
        float pw = (rowW - gap * (n - 1)) / n;

        RectTransform row = R("PillRow", parent, new Vector2(0, 38f));
        row.gameObject.AddComponent<LayoutElement>().preferredHeight = 38f;

        Image[] imgs = new Image[n];
        TextMeshProUGUI[] lbls = new TextMeshProUGUI[n];
        for (int i = 0; i < n; i++)
        {
            // Pills are anchored and pivoted at mid-left, so anchoredPosition x is the pill's left
            // edge measured from the row's left edge.
            RectTransform pr = R("P" + i, row, new Vector2(pw, 38f));
            AnchorPivot(pr, V2(0, 0.5f), V2(0, 0.5f), V2(0, 0.5f));
            pr.anchoredPosition = new Vector2(i * (pw + gap), 0);
            imgs[i] = FillImg(pr, T_Rsd, _round);
            lbls[i] = Lbl("L", pr, options[i], 11, FontStyles.Bold, T_Bdy);
            lbls[i].rectTransform.sizeDelta = new Vector2(pw, 38f);
            lbls[i].alignment = TextAlignmentOptions.Center;
            lbls[i].enableWordWrapping = false;
        }

        // Buttons are wired in a second pass so each handler can reach every pill in the full
        // arrays; ci is a per-iteration copy so each lambda keeps its own index.
        for (int i = 0; i < n; i++)
        {
            int ci = i;
            Button btn = imgs[ci].rectTransform.gameObject.AddComponent<Button>();
            StyleBtn(btn, imgs[ci]);
            btn.onClick.AddListener(() =>
            {
                // Single-choice behaviour: every pill is first restored to the unselected look,
                // then only the clicked one is tinted with the accent at 15% alpha and bolded
                // before the callback reports its option text.
                for (int j = 0; j < n; j++)
                {
                    imgs[j].color              = T_Rsd;
                    lbls[j].color              = T_Bdy;
                    lbls[j].fontStyle          = FontStyles.Normal;
                }
                imgs[ci].color                    = new Color(T_Act.r, T_Act.g, T_Act.b, 0.15f);
                lbls[ci].color                    = T_Act;
                lbls[ci].fontStyle                = FontStyles.Bold;
                onSelect(options[ci]);
            });
        }

        return (imgs, lbls);
    }

    // ── RATING ROW (TAP TO FILL, 1–5) ───────────────────────────────────────

    private Image[] FbRatingRow(
        Transform parent, float rowW, string label, Color accent, Action<int> onRate)
    {
        RectTransform rowRT = R("RatingRow", parent, new Vector2(0, 44f));
        rowRT.gameObject.AddComponent<LayoutElement>().preferredHeight = 44f;

        // Five 34-unit dots with four 6-unit gaps take 194 units; the label gets the rest minus a
        // 12-unit gutter. With rowW 400, lblW is 194 and the dots start at x 206, each one 40
        // units after the previous.
        float dotW  = 34f;
        float dotsW = dotW * 5 + 6f * 4;                // 194
        float lblW  = rowW - dotsW - 12f;
        float dotsX = lblW + 12f;

        TextMeshProUGUI lbl = Lbl("L", rowRT, label, 12, FontStyles.Normal, T_Bdy, F.Body);
        // Anchor explicitly to mid-left of row RT—zero anchoredPosition then reads
        // as a clean left-to-right start.
        AnchorPivot(lbl.rectTransform, V2(0, 0.5f), V2(0, 0.5f), V2(0, 0.5f));
        lbl.rectTransform.sizeDelta    = new Vector2(lblW, 44f);
        lbl.rectTransform.anchoredPosition = Vector2.zero;
        lbl.alignment                  = TextAlignmentOptions.MidlineLeft;

        Image[] dots = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            // v is the 1-based rating shown on the dot and passed to onRate.
            int v = i + 1;
            RectTransform dr = R("D" + v, rowRT, new Vector2(dotW, dotW));
            AnchorPivot(dr, V2(0, 0.5f), V2(0, 0.5f), V2(0, 0.5f));
            dr.anchoredPosition = new Vector2(dotsX + i * (dotW + 6f), 0f);
            // The corner radius is half the dot width, which rounds each dot into a circle.
            dots[i] = FillImg(dr, T_Rsd, MkRound(CornerTex, CornerTex, (int)(dotW * 0.5f)));
            TextMeshProUGUI num = Lbl("N", dr, v.ToString(), 11, FontStyles.Bold, T_Lo, F.Sub);
            num.rectTransform.sizeDelta = new Vector2(dotW, dotW);
            num.alignment               = TextAlignmentOptions.Center;
        }

        for (int i = 0; i < 5; i++)
        {
            int ci  = i;
            int val = i + 1;
            Button btn = dots[ci].rectTransform.gameObject.AddComponent<Button>();
            StyleBtn(btn, dots[ci]);
            btn.onClick.AddListener(() =>
            {
                // Fill-up-to behaviour: tapping dot index 2 colours dots 0 to 2 with the accent at
                // 85% alpha and white numbers, greys the other two back to T_Rsd, and reports 3.
                for (int j = 0; j < 5; j++)
                {
                    bool filled = j <= ci;
                    dots[j].color = filled ? new Color(accent.r, accent.g, accent.b, 0.85f) : T_Rsd;
                    // The number label is looked up again on each tap because only the dot Images
                    // are kept in the returned array.
                    TextMeshProUGUI dl = dots[j].rectTransform.GetComponentInChildren<TextMeshProUGUI>();
                    if (dl != null) dl.color = filled ? Color.white : T_Lo;
                }
                onRate(val);
            });
        }

        return dots;
    }

    // ── SPACER HELPER ────────────────────────────────────────────────────────

    private void FbSpacer(Transform parent, float h)
    {
        // Zero width is fine here, because the LayoutElement's preferred height is what the parent
        // layout reads for the gap.
        RectTransform rt = R("Sp", parent, new Vector2(0, h));
        rt.gameObject.AddComponent<LayoutElement>().preferredHeight = h;
    }

    // ── RESET FORM TO BLANK ──────────────────────────────────────────────────

    private void ResetFeedbackForm()
    {
        // Puts a pill row back to the same unselected look FbPillRow starts with. lbls is indexed
        // with imgs' length, so both arrays must match, as FbPillRow's return does.
        void ResetPills(Image[] imgs, TextMeshProUGUI[] lbls)
        {
            if (imgs == null) return;
            for (int i = 0; i < imgs.Length; i++)
            {
                if (imgs[i] != null) imgs[i].color = T_Rsd;
                if (lbls != null && lbls[i] != null) { lbls[i].color = T_Bdy; lbls[i].fontStyle = FontStyles.Normal; }
            }
        }

        // Empty strings and zero ratings are what BuildFeedbackJson sends for unanswered
        // questions.
        _fbGender = ""; _fbAgeGroup = ""; _fbGamingFreq = "";
        for (int i = 0; i < _fbRatings.Length; i++) _fbRatings[i] = 0;

        if (_fbUsernameField  != null) _fbUsernameField.text  = "";
        if (_fbEmailField     != null) _fbEmailField.text     = "";
        if (_fbFrustrationField != null) _fbFrustrationField.text = "";
        if (_fbSuggestedField != null) _fbSuggestedField.text = "";
        if (_fbBugsField      != null) _fbBugsField.text      = "";
        if (_fbGeneralField   != null) _fbGeneralField.text   = "";

        ResetPills(_fbGenderPills, _fbGenderLbls); ResetPills(_fbAgePills, _fbAgeLbls); ResetPills(_fbFreqPills, _fbFreqLbls);

        if (_fbRatingDots != null)
            foreach (Image[] row in _fbRatingDots)
            {
                if (row == null) continue;
                foreach (Image d in row)
                {
                    if (d == null) continue;
                    // Matches the unfilled dot state from FbRatingRow, so a reopened form shows no
                    // rating.
                    d.color = T_Rsd;
                    TextMeshProUGUI num = d.rectTransform.GetComponentInChildren<TextMeshProUGUI>();
                    if (num != null) num.color = T_Lo;
                }
            }

        // Undoes the Submitting, Submitted or Retry state a previous submission left on the
        // button.
        if (_fbSubmitBtnImg != null) _fbSubmitBtnImg.color = T_Act;
        if (_fbSubmitLbl    != null) _fbSubmitLbl.text     = "Submit Feedback";
        if (_fbStatusLbl    != null) _fbStatusLbl.text     = "";
    }

    // ── OPEN / CLOSE ─────────────────────────────────────────────────────────

    public void OpenFeedbackForm(int score)
    {
        // The _fbOpen guard stops a second call from resetting a form that is already showing and
        // restarting its tweens.
        if (_fbOpen) return;
        _fbOpen  = true;
        _fbScore = score;

        ResetFeedbackForm();
        _fbRT.gameObject.SetActive(true);
        // Cancels any close fade still running, so its completion cannot deactivate the form that
        // is now opening.
        LeanTween.cancel(_fbRT.gameObject);

        _fbCG.alpha  = 0f;
        // Overlay and content fade separately; the overlay stops at a theme-dependent dimming
        // level rather than full opacity. Both tweens ignore time scale, so they still run while
        // gameplay is paused.
        LeanTween.value(_fbRT.gameObject, 0f, DarkMode ? 0.80f : 0.62f, 0.30f)
                 .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
                 .setOnUpdate(a => SetAlpha(_fbOverlayImg, a));
        LeanTween.value(_fbRT.gameObject, 0f, 1f, 0.26f)
                 .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
                 .setOnUpdate(a => _fbCG.alpha = a);

        // Card: scale-in with a slight overshoot.
        var card = _fbRT.Find("FeedbackCard")?.GetComponent<RectTransform>();
        if (card != null)
        {
            // Starting at 92% scale with easeOutBack makes the card overshoot slightly past full
            // size before settling.
            card.localScale = new Vector3(0.92f, 0.92f, 1f);
            LeanTween.scale(card, Vector3.one, 0.38f)
                     .setIgnoreTimeScale(true)
                     .setEase(LeanTweenType.easeOutBack);
        }
    }

    private void CloseFeedbackForm()
    {
        if (!_fbOpen) return;
        _fbOpen = false;
        // Restores the card size, position and scroll state before the fade, so the next open
        // starts from the base layout.
        FbResetKeyboardLayout();      // restore the card + scroll for the next open

        LeanTween.cancel(_fbRT.gameObject);
        LeanTween.value(_fbRT.gameObject, 1f, 0f, 0.22f)
                 .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad)
                 .setOnUpdate(a =>
                 {
                     _fbCG.alpha = a;
                     // Multiplying by the open-time maximum fades the overlay from its dimming
                     // level down to zero in step with the content.
                     SetAlpha(_fbOverlayImg, a * (DarkMode ? 0.80f : 0.62f));
                 })
                 .setOnComplete(() =>
                 {
                     _fbRT.gameObject.SetActive(false);
                     // Time is only unfrozen if neither the pause menu nor an end card is open,
                     // otherwise closing the form would resume play under it.
                     if (!_pmOpen && !_goShown && !_winShown) Time.timeScale = 1f;
                 });
    }

    // ── COROUTINES ────────────────────────────────────────────────────────────

    private IEnumerator SubmitFeedbackCoroutine()
    {
        // The display name is the only required field; the request is not sent without it.
        if (string.IsNullOrWhiteSpace(_fbUsernameField?.text))
        {
            if (_fbStatusLbl != null) { _fbStatusLbl.text = "⚠  Display name is required."; _fbStatusLbl.color = A_Amber; }
            yield break;
        }

        if (_fbSubmitLbl    != null) _fbSubmitLbl.text     = "Submitting…";
        if (_fbSubmitBtnImg != null) _fbSubmitBtnImg.color = A_Slate;
        if (_fbStatusLbl    != null) _fbStatusLbl.text     = "";

        // The JSON is built at send time, so it captures whatever the fields hold at the moment of
        // tapping.
        byte[] body = Encoding.UTF8.GetBytes(BuildFeedbackJson());
        var req = new UnityWebRequest(FeedbackURL, "POST");
        req.uploadHandler   = new UploadHandlerRaw(body);
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SetRequestHeader("Content-Type", "application/json");
        req.SetRequestHeader("x-game-token", "YOUR_FEEDBACK_TOKEN");

        yield return req.SendWebRequest();

        // Any non-success result, whether a connection, protocol or data-processing error, is
        // treated as a failure.
        bool ok = req.result == UnityWebRequest.Result.Success;

        // Release the request's native resources once the result is read.
        req.Dispose();

        if (ok)
        {
            if (_fbSubmitLbl    != null) _fbSubmitLbl.text     = "Submitted  ✓";
            if (_fbSubmitBtnImg != null) _fbSubmitBtnImg.color = A_Green;
            if (_fbStatusLbl    != null) { _fbStatusLbl.text = "Thank you! Your feedback has been recorded."; _fbStatusLbl.color = A_Green; }
            // Real-time wait in FbAutoClose lets the form close on its own even while the game's
            // time scale is zero.
            StartCoroutine(FbAutoClose(2.2f));
        }
        else
        {
            // On failure the form stays open with its entries kept, and the button reads Retry.
            if (_fbSubmitLbl    != null) _fbSubmitLbl.text     = "Retry";
            if (_fbSubmitBtnImg != null) _fbSubmitBtnImg.color = A_Red;
            if (_fbStatusLbl    != null) { _fbStatusLbl.text = "✗  Submission failed — check your connection."; _fbStatusLbl.color = A_Red; }
        }
    }

    // ── CONTROLLER SCROLL ARROWS ─────────────────────────────────────────────
    //
    // The form card extends past the screen, so gamepad-only players get no
    // visual affordance that there IS more to scroll to. Two round up/down
    // buttons appear only while a gamepad drives the UI (GamepadInput.Enabled),
    // and each highlights only while there's actually something in that
    // direction. They are inert for mouse/touch players, who never see them.

    private void FbBuildScrollArrows(RectTransform card)
    {
        // Anchored at the card's right edge with a centred pivot, so the 56-wide strip centred 42
        // units out spans 14 to 70 units beyond the edge.
        _fbArrowsRT = R("ScrollArrows", card, new Vector2(56f, 176f));
        AnchorPivot(_fbArrowsRT, V2(1f, 0.5f), V2(1f, 0.5f), V2(0.5f, 0.5f));
        _fbArrowsRT.anchoredPosition = new Vector2(42f, 0f);   // just outside the right edge
        _fbArrowsRT.gameObject.SetActive(false);

        // The up arrow sits 60 units above centre and the down arrow 60 below, within the 176-tall
        // strip; dir +1 moves toward the top and -1 toward the bottom.
        _fbArrowUpImg   = FbArrowBtn("Up",   56f,  60f, "▲", out _fbArrowUpLbl,
                          () => FbScrollPage(1));
        _fbArrowDownImg = FbArrowBtn("Down", 56f, -60f, "▼", out _fbArrowDownLbl,
                          () => FbScrollPage(-1));
    }

    // A round glass button with a clickable label — also reachable by mouse,
    // though the whole arrow pair is hidden outside gamepad mode.
    private Image FbArrowBtn(string name, float sz, float y, string glyph,
                             out TextMeshProUGUI lbl, UnityEngine.Events.UnityAction onClick)
    {
        RectTransform rt  = R(name, _fbArrowsRT, new Vector2(sz, sz));
        rt.anchoredPosition = new Vector2(0, y);
        Image img      = FillImg(rt, T_Sur, _circ);
        img.type       = Image.Type.Simple;
        ApplyBlur(img);
        lbl            = Lbl("G", rt, glyph, 20, FontStyles.Bold, T_Ttl, F.Sub);
        Stretch(lbl.rectTransform);
        // Zeroing both offsets after stretching makes the glyph label fill the whole button, so
        // the whole circle is clickable text.
        lbl.rectTransform.offsetMin = lbl.rectTransform.offsetMax = Vector2.zero;
        lbl.alignment  = TextAlignmentOptions.Center;
        Button btn     = rt.gameObject.AddComponent<Button>();
        StyleBtn(btn, img);
        btn.onClick.AddListener(onClick);
        return img;
    }

    // Scrolls the form's view by ~85% of the current screenful.
    private void FbScrollPage(int dir)
    {
        if (_fbScroll == null) return;
        RectTransform content  = _fbScroll.content;
        RectTransform viewport = _fbScroll.viewport != null ? _fbScroll.viewport :
                                 _fbScroll.transform as RectTransform;
        if (content == null) return;

        // overflow is how far the content can move. For example, 2000 tall content in an 800
        // viewport gives 1200, so a page is 800 × 0.85 / 1200 ≈ 0.567 of the normalized range, and
        // one press down from the top lands at about 0.433.
        float overflow = content.rect.height - viewport.rect.height;
        if (overflow <= 1f) return;                       // nothing to scroll

        // normalizedPosition runs 1 = top .. 0 = bottom
        float page   = viewport.rect.height * 0.85f / overflow;
        float from   = _fbScroll.verticalNormalizedPosition;
        float target = Mathf.Clamp01(from + page * dir);
        // At either end the clamp leaves target equal to from, so the press does nothing and no
        // tween is started.
        if (Mathf.Approximately(from, target)) return;

        // Shares the tween id with FbScrollIntoView, so a new scroll replaces any scroll animation
        // in flight instead of fighting it.
        if (_fbScrollTweenId >= 0) LeanTween.cancel(_fbScrollTweenId);
        _fbScrollTweenId = LeanTween.value(_fbScroll.gameObject, from, target, 0.20f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float v) => { if (_fbScroll != null) _fbScroll.verticalNormalizedPosition = v; })
            .id;
        // Zeroing velocity stops ScrollRect inertia from pulling against the tween.
        _fbScroll.velocity = Vector2.zero;
    }

    // Called every frame while the form is open — drives visibility + enabled state.
    private void FbUpdateScrollArrows()
    {
        if (_fbArrowsRT == null) return;

        // Visibility follows the input mode each frame, so switching from gamepad to mouse hides
        // the arrows straight away.
        bool show = GamepadInput.Enabled;
        if (_fbArrowsRT.gameObject.activeSelf != show) _fbArrowsRT.gameObject.SetActive(show);
        if (!show || _fbScroll == null) return;

        float pos = _fbScroll.verticalNormalizedPosition;   // 1 = top .. 0 = bottom
        // The 0.001 tolerances mark the arrow as live only when real travel is left, because a
        // ScrollRect often rests just short of exactly 0 or 1.
        if (_fbArrowUpLbl   != null) _fbArrowUpLbl.color   = FbArrowCol(pos < 0.999f);
        if (_fbArrowDownLbl != null) _fbArrowDownLbl.color = FbArrowCol(pos > 0.001f);
    }

    private Color FbArrowCol(bool live)
    {
        Color c = T_Ttl;
        // A dimmed arrow stays visible at 28% alpha instead of disappearing.
        c.a = live ? 1f : 0.28f;
        return c;
    }

    // ── ON-SCREEN KEYBOARD AVOIDANCE ──────────────────────────────────────────
    //
    // Lifts the form card by the keyboard height and shrinks it to what is left
    // of the canvas, and scrolls a newly focused input field into view.

    private void FbTrackKeyboard()
    {
        if (_fbCardRT == null || _canvas == null) return;

        float kbPx    = FbKeyboardHeightPx();
        float canvasH = ((RectTransform)_canvas.transform).rect.height;
        // Only re-lay-out when an input actually moved — resizing the card
        // dirties layout, so doing it unconditionally is wasted work.
        if (!Mathf.Approximately(kbPx, _fbLastKbPx) || !Mathf.Approximately(canvasH, _fbLastCanvasH))
        {
            _fbLastKbPx    = kbPx;
            _fbLastCanvasH = canvasH;

            // Screen pixels → canvas units.
            float scale = _canvas.scaleFactor;
            // For example, a 600 px keyboard on a canvas with scale factor 2 lifts the card by 300
            // units; a near-zero scale factor gives no lift instead of a division blow-up.
            float lift  = scale > 1e-3f ? kbPx / scale : 0f;

            // Never let the card outgrow what is left once lifted, down to a
            // floor of 240 units.
            float maxH = Mathf.Max(240f, canvasH - lift - 24f);
            float cardH = Mathf.Min(_fbCardBaseH, maxH);

            Vector2 sz = _fbCardRT.sizeDelta;
            sz.y = cardH;
            _fbCardRT.sizeDelta        = sz;
            // Only half the lift is applied to the position because the height change absorbs the
            // rest; in the example the card rises by 150.
            _fbCardRT.anchoredPosition = new Vector2(0f, lift * 0.5f);
        }

        GameObject focused = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        // Comparing against the last selection makes the scroll run once per focus change rather
        // than every frame.
        if (focused != _fbLastSel)
        {
            _fbLastSel = focused;
            if (focused != null && focused.GetComponent<TMP_InputField>() != null)
                StartCoroutine(FbScrollIntoView(focused.transform as RectTransform));
        }
    }

    // Height of the on-screen keyboard in screen pixels; none is reported.
    private float FbKeyboardHeightPx()
    {
        return 0f;
    }

    // Brings the focused input field into view inside the scroll-view.
    private IEnumerator FbScrollIntoView(RectTransform target)
    {
        // Waits one frame so the new selection and any card resize have been laid out before
        // positions are measured.
        yield return null;                   // let EventSystem + layout settle first
        if (_fbScroll == null || target == null) yield break;

        Canvas.ForceUpdateCanvases();        // real geometry post-layout this frame

        RectTransform content  = _fbScroll.content;
        RectTransform viewport = _fbScroll.viewport;
        if (content == null || viewport == null) yield break;

        float contentH  = content.rect.height;
        float viewportH = viewport.rect.height;
        float overflow  = contentH - viewportH;
        if (overflow <= 1f) yield break;     // nothing to scroll — it all fits

        // Where the field sits, measured DOWN from the content's top edge, in content space
        // (works whatever the content's pivot is).
        Vector3 local     = content.InverseTransformPoint(target.position);
        // yMax minus the field's local y is its distance below the content's top; subtracting half
        // the viewport centres it. For example, a field 900 below the top with an 800 viewport and
        // overflow 1200 gives offsetDown 500 and target01 = 1 - 500/1200 ≈ 0.583.
        float   offsetDown = Mathf.Clamp(content.rect.yMax - local.y - viewportH * 0.5f, 0f, overflow);

        // normalizedPosition runs 1 = top .. 0 = bottom
        float target01 = Mathf.Clamp01(1f - offsetDown / overflow);
        float from     = _fbScroll.verticalNormalizedPosition;

        if (_fbScrollTweenId >= 0) LeanTween.cancel(_fbScrollTweenId);
        _fbScrollTweenId = LeanTween.value(_fbScroll.gameObject, from, target01, 0.22f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float v) => { if (_fbScroll != null) _fbScroll.verticalNormalizedPosition = v; })
            .id;
    }

    private void FbResetKeyboardLayout()
    {
        // The -1 values force FbTrackKeyboard to lay out again on the next open, and clearing
        // _fbLastSel lets a field that stays focused scroll into view again.
        _fbLastKbPx    = -1f;
        _fbLastCanvasH = -1f;
        _fbLastSel     = null;
        // The id goes back to -1 after the cancel, so later calls do not cancel a stale id that
        // LeanTween may have reused.
        if (_fbScrollTweenId >= 0) { LeanTween.cancel(_fbScrollTweenId); _fbScrollTweenId = -1; }
        if (_fbArrowsRT != null) _fbArrowsRT.gameObject.SetActive(false);   // hidden until next open / gamepad

        if (_fbCardRT != null)
        {
            Vector2 sz = _fbCardRT.sizeDelta;
            sz.y                       = _fbCardBaseH;
            _fbCardRT.sizeDelta        = sz;
            _fbCardRT.anchoredPosition = Vector2.zero;
        }
    }

    private IEnumerator FbAutoClose(float delay)
    {
        // WaitForSecondsRealtime is needed because a scaled wait would never finish while
        // Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(delay);
        CloseFeedbackForm();
    }

    /// <summary>
    /// Numbers are written unquoted and text is quoted after FbEsc, so null fields become empty
    /// strings. _fbRatings needs at least seven entries, for indices 0 to 6, or this throws.
    /// </summary>
    private string BuildFeedbackJson()
    {
        var sb = new StringBuilder();
        sb.Append("{");
        sb.Append($"\"username\":\"{FbEsc(_fbUsernameField?.text)}\",");
        sb.Append($"\"score\":{_fbScore},");
        sb.Append($"\"email\":\"{FbEsc(_fbEmailField?.text)}\",");
        sb.Append($"\"gender\":\"{FbEsc(_fbGender)}\",");
        sb.Append($"\"age_group\":\"{FbEsc(_fbAgeGroup)}\",");
        sb.Append($"\"gaming_frequency\":\"{FbEsc(_fbGamingFreq)}\",");
        // A rating of 0 means the player never tapped that row, because ResetFeedbackForm zeroes
        // every entry.
        sb.Append($"\"fun_rating\":{_fbRatings[0]},");
        sb.Append($"\"controls_rating\":{_fbRatings[1]},");
        sb.Append($"\"screen_clarity_rating\":{_fbRatings[2]},");
        sb.Append($"\"difficulty_rating\":{_fbRatings[3]},");
        sb.Append($"\"education_integration_rating\":{_fbRatings[4]},");
        sb.Append($"\"knowledge_dome_helpfulness\":{_fbRatings[5]},");
        sb.Append($"\"disappointment_level\":{_fbRatings[6]},");
        sb.Append($"\"frustration_point\":\"{FbEsc(_fbFrustrationField?.text)}\",");
        sb.Append($"\"suggested_change\":\"{FbEsc(_fbSuggestedField?.text)}\",");
        sb.Append($"\"bugs_reported\":\"{FbEsc(_fbBugsField?.text)}\",");
        sb.Append($"\"general_feedback\":\"{FbEsc(_fbGeneralField?.text)}\"");
        sb.Append("}");
        return sb.ToString();
    }

    private static string FbEsc(string s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        // Backslashes are escaped first so the backslashes added for quotes and newlines are not
        // doubled. Carriage returns are dropped and the result trimmed. Other control characters
        // such as tabs become \u escapes, as JSON strings may not hold them raw.
        return System.Text.RegularExpressions.Regex.Replace(s.Replace("\\", "\\\\").Replace("\"", "\\\"")
                .Replace("\n", "\\n").Replace("\r", "").Trim(), @"[\x00-\x1f]", m => $"\\u{(int)m.Value[0]:x4}");
    }

    // ── ASSET MODAL ───────────────────────────────────────────────────────────
    //
    // Player-collectible inspect card.  Swaps title/body/icon, freezes gameplay
    // via Time.timeScale = 0, plays the pop-in and records the key as seen.
    private void DoShowAssetModal(string key)
    {
        if (_amOpen) return;

        // On a missing key TryGetValue leaves e null, so the Fallback entry fills in for any
        // unknown key instead of throwing.
        _db.TryGetValue(key, out EInfo e);
        if (e == null) e = Fallback(key, Kind.Asset);

        _amTitle.text = e.Title;
        _amBody.text  = StripRich(e.Body);

        // Reset any per-entry circle tint left over from a previous icon, so a
        // sprite- vs glyph-icon entry doesn't inherit a stale color.
        _amPillBg.color = Color.clear;

        if (e.IconSprite != null)
        {
            _amIconImg.sprite = e.IconSprite;
            _amIconImg.gameObject.SetActive(true);
            _amIcon.gameObject.SetActive(false);
        }
        else
        {
            _amIconImg.gameObject.SetActive(false);
            _amIcon.gameObject.SetActive(true);
            _amIcon.text = e.Icon;
        }

        ApplyModalTheme();

        // Freeze gameplay and reveal the modal.
        Time.timeScale = 0f;
        _amOpen = true;

        _amBackdrop.gameObject.SetActive(true);
        _amCardBd.rectTransform.gameObject.SetActive(true);
        _amCard.rectTransform.gameObject.SetActive(true);

        // Backdrop fade — modal-time, unaffected by timeScale=0.
        _amBackdrop.color = new Color(0f, 0f, 0f, 0f);
        LeanTween.value(_amBackdrop.gameObject, 0f,
                        DarkMode ? 0.72f : 0.55f, 0.35f)
                 .setIgnoreTimeScale(true)
                 .setEase(LeanTweenType.easeOutQuad)
                 .setOnUpdate(a => SetAlpha(_amBackdrop, a));

        RectTransform cardRT   = _amCard.rectTransform;
        RectTransform shadowRT = _amCardBd.rectTransform;

        // Soft back-out pop.
        cardRT.localScale   = new Vector3(0.88f, 0.88f, 1f);
        shadowRT.localScale = new Vector3(0.88f, 0.88f, 1f);
        // The card rises 6 units into place while the shadow only scales and keeps its 14-unit
        // drop, which leaves the shadow offset below the card once the pop settles.
        cardRT.anchoredPosition   = new Vector2(0f, -6f);
        shadowRT.anchoredPosition = new Vector2(0f, -14f);

        LeanTween.scale(cardRT, Vector3.one, 0.50f)
                 .setIgnoreTimeScale(true)
                 .setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(shadowRT, Vector3.one, 0.50f)
                 .setIgnoreTimeScale(true)
                 .setEase(LeanTweenType.easeOutBack);
        LeanTween.value(cardRT.gameObject, -6f, 0f, 0.50f)
                 .setIgnoreTimeScale(true)
                 .setEase(LeanTweenType.easeOutExpo)
                 .setOnUpdate(y => SetAY(cardRT, y));

        // Icon-tile gentle scale-up staggered slightly behind the card.
        RectTransform tileRT = cardRT.Find("IconTile") as RectTransform;
        if (tileRT != null) {
            tileRT.localScale = new Vector3(0.6f, 0.6f, 1f);
            // The tile starts at 60% scale and begins 0.18 s after the card, so it finishes after
            // the card's 0.5 s pop, at about 0.6 s.
            LeanTween.scale(tileRT, Vector3.one, 0.42f)
                     .setDelay(0.18f)
                     .setIgnoreTimeScale(true)
                     .setEase(LeanTweenType.easeOutBack);
        }

        _seen.Add(key);
    }
}
