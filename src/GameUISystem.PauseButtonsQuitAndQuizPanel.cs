/*
 * Handles the pause card's buttons and builds and animates two overlays: a quit confirmation and a
 * quiz panel. OnPauseBtn dispatches by button index 0–7 to close, restart, toggle mute or theme,
 * exit, instructions, quit confirm or feedback. BuildQuitConfirm and BuildQuizPanel create their
 * UI once, hidden, and keep the parts in fields that the Open and Close methods later tween; quiz
 * option rows store their rects, backgrounds and labels in arrays. Every tween here ignores
 * timeScale so it still runs while the game is paused, and each open/close pair checks an
 * _quitOpen or _qzOpen flag so repeated calls do nothing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class GameUISystem : MonoBehaviour
{
    // ── Pause-card buttons ───────────
    private void OnPauseBtn(int i)
    {
        // Any i outside 0–7 matches no case and is silently ignored.
        switch (i)
        {
            case 0: ClosePause();                                break;
            case 1: // ── Restart ──────────────────────────────────────────
                // timeScale is set back to 1 first so the restarted or reloaded game does not stay
                // frozen by a pause that lowered it. Without a GameOverManager instance, the
                // active scene is reloaded by its build index instead.
                Time.timeScale = 1f;
                if (GameOverManager.Instance != null)
                    GameOverManager.Instance.Restart();
                else
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                break;
            case 2: // ── Mute / Unmute ──────────────────────────────────
                // Both pause and volume are set, so muting stops playback and silences output;
                // unmuting always restores volume to 1 rather than any earlier level.
                _muted = !_muted;
                AudioListener.pause  = _muted;
                AudioListener.volume = _muted ? 0f : 1f;
                // Label and icon name the action a press will take, so while muted they read
                // Unmute and 🔊. A sprite icon wins over the text icon; if Icons or the chosen
                // sprite is null, the current sprite is left unchanged.
                if (_muteLbl != null) _muteLbl.text = _muted ? "Unmute" : "Mute";
                if (_muteIconImg != null)
                {
                    var s = _muted ? Icons?.Unmute : Icons?.Mute;
                    if (s != null) _muteIconImg.sprite = s;
                }
                else if (_muteIconLbl != null) _muteIconLbl.text = _muted ? "🔊" : "🔇";
                break;
            case 3: // ── Exit → close card, then open the dome ──────────
                ClosePause(true);
                OpenDome();
                break;
            case 4: // ── Dark / Light Mode ──────────────────────────────
                // DarkMode is flipped before ApplyAllThemes so the theme pass reads the new value;
                // the label and icon then name the opposite mode, the one a press would switch to.
                DarkMode = !DarkMode;
                ApplyAllThemes();
                if (_darkModeLbl != null) _darkModeLbl.text = DarkMode ? "Light Mode" : "Dark Mode";
                if (_darkModeIconImg != null)
                {
                    var s = DarkMode ? Icons?.DarkModeOff : Icons?.DarkModeOn;
                    if (s != null) _darkModeIconImg.sprite = s;
                }
                else if (_darkModeIconLbl != null) _darkModeIconLbl.text = DarkMode ? "☀️" : "🌙";
                break;
            case 5:
                // Toggles the instructions view according to _instrOpen.
                if (_instrOpen) CloseInstructions(); else OpenInstructions();
                break;
            case 6: // ── Quit confirm ─────────────────────────────────────
                OpenQuitConfirm();
                break;
            case 7: // ── Feedback ─────────────────────────────────────────
                // The feedback form receives the current total from CalculateScore.
                OpenFeedbackForm(CalculateScore().Total);
                break;
        }
    }

    // ── Quit Confirm Card ──────────────────────────────────────
    private void BuildQuitConfirm()
    {
        // The root is stretched over the whole canvas with zero size delta, so its Image acts as a
        // full-screen dimming overlay that also blocks clicks behind the card; it starts fully
        // transparent, with CanvasGroup alpha 0, and inactive.
        _quitRT = R("QuitConfirm", _canvas.transform, Vector2.zero);
        Stretch(_quitRT);
        _quitRT.sizeDelta = Vector2.zero;
        _quitCG        = _quitRT.gameObject.AddComponent<CanvasGroup>();
        _quitCG.alpha  = 0f;
        _quitOverlayImg = _quitRT.gameObject.AddComponent<Image>();
        _quitOverlayImg.color = new Color(0f, 0f, 0f, 0f);
        _quitRT.gameObject.SetActive(false);

        // Shadow
        var qsh = R("Shadow", _quitRT, new Vector2(424, 240));
        // The shadow is 4 px wider and 10 px taller than the 420×230 card and sits 6 px lower, so
        // it shows mostly below the card.
        qsh.anchoredPosition = new Vector2(0, -6f);
        FillImg(qsh, new Color(0,0,0, 0.22f), _round);

        // Card
        var card = R("Card", _quitRT, new Vector2(420, 230));
        card.anchoredPosition = Vector2.zero;
        // _quitCardBg is kept so OpenQuitConfirm can recolor it on each open.
        _quitCardBg = FillImg(card, T_Sur, _round);
        ApplyBlur(_quitCardBg);

        // Title
        var qh = Lbl("Head", card.transform, "Quit Game?", 22, FontStyles.Bold, T_Ttl, F.Heading);
        // Title and subtitle share one pattern: stretch across the card's top edge with 28 px side
        // insets, set a fixed height, then drop down from the top (32 px and 78 px).
        AnchorPivot(qh.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        qh.rectTransform.offsetMin = new Vector2(28, 0); qh.rectTransform.offsetMax = new Vector2(-28, 0);
        qh.rectTransform.sizeDelta = new Vector2(qh.rectTransform.sizeDelta.x, 38);
        qh.rectTransform.anchoredPosition = new Vector2(0, -32);
        qh.alignment = TextAlignmentOptions.Center;

        // Subtitle
        var qs = Lbl("Sub", card.transform, "Are you sure you want to quit?", 12, FontStyles.Normal, T_Bdy, F.Body);
        AnchorPivot(qs.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        qs.rectTransform.offsetMin = new Vector2(28, 0); qs.rectTransform.offsetMax = new Vector2(-28, 0);
        qs.rectTransform.sizeDelta = new Vector2(qs.rectTransform.sizeDelta.x, 22);
        qs.rectTransform.anchoredPosition = new Vector2(0, -78f);
        qs.alignment = TextAlignmentOptions.Center;

        // Divider
        var qd = R("Div", card, Vector2.zero);
        // A 1 px line, inset 24 px on each side, 112 px below the top separates the text from the
        // buttons.
        AnchorPivot(qd, V2(0,1), V2(1,1), V2(.5f,1));
        qd.offsetMin = new Vector2(24, 0); qd.offsetMax = new Vector2(-24, 0);
        qd.sizeDelta = new Vector2(qd.sizeDelta.x, 1);
        qd.anchoredPosition = new Vector2(0, -112f);
        qd.gameObject.AddComponent<Image>().color = T_Div;

        // Both buttons are 177 px wide; Cancel starts 28 px from the card's left edge and Quit
        // starts at 28 + 177 + ToastGap, both 130 px below the top.
        float qbW = 177f;

        // Cancel
        var qc = R("Cancel", card, new Vector2(qbW, 48));
        AnchorPivot(qc, V2(0,1), V2(0,1), V2(0,1));
        qc.anchoredPosition = new Vector2(28, -130);
        // Cancel's fill is chosen from DarkMode once at build time: faint white on dark, faint
        // black on light.
        var qcImg = FillImg(qc, DarkMode ? new Color(1,1,1, 0.07f) : new Color(0,0,0, 0.06f), _round);
        DropShadow(qc.gameObject, new Vector2(0, -1f));
        var qcl = Lbl("L", qc, "Cancel", 13, FontStyles.Bold, T_Ttl);
        qcl.rectTransform.sizeDelta = new Vector2(qbW, 48); qcl.alignment = TextAlignmentOptions.Center;
        var qcb = qc.gameObject.AddComponent<Button>();
        StyleBtn(qcb, qcImg);
        qcb.onClick.AddListener(CloseQuitConfirm);

        // Quit
        var qq = R("QuitBtn", card, new Vector2(qbW, 48));
        AnchorPivot(qq, V2(0,1), V2(0,1), V2(0,1));
        qq.anchoredPosition = new Vector2(28 + qbW + ToastGap, -130f);
        var qqImg = FillImg(qq, A_Red, _round);
        DropShadow(qq.gameObject, new Vector2(0, -2f));
        var qql = Lbl("L", qq, "Quit", 13, FontStyles.Bold, Color.white);
        qql.rectTransform.sizeDelta = new Vector2(qbW, 48); qql.alignment = TextAlignmentOptions.Center;
        var qqb = qq.gameObject.AddComponent<Button>();
        StyleBtn(qqb, qqImg);
        // Application.Quit ends a player build but has no effect inside the Editor.
        qqb.onClick.AddListener(() => { Application.Quit(); });

        _quitRT.gameObject.transform.LeanScale(Vector3.one, 0.1f).setIgnoreTimeScale(true);
    }

    private void OpenQuitConfirm()
    {
        // The open flag makes repeated calls harmless and is what CloseQuitConfirm checks.
        if (_quitOpen) return;
        _quitOpen = true;
        if (_quitCardBg != null) _quitCardBg.color = T_Sur;
        _quitRT.gameObject.SetActive(true);
        // Cancelling tweens on the root first stops a running close tween, whose completion would
        // otherwise deactivate the card right after it reopens.
        LeanTween.cancel(_quitRT.gameObject);
        // The overlay fades to 0.82 alpha in dark mode or 0.65 in light over 0.28 s, while the
        // card scales from 88% to full with an overshoot and the whole group fades in over 0.22 s.
        LeanTween.value(_quitRT.gameObject, 0f, DarkMode ? 0.82f : 0.65f, 0.28f)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate(a => _quitOverlayImg.color = new Color(0,0,0,a));
        // The card is found by the child name "Card" given in BuildQuitConfirm; if that name
        // changes, the scale pop is skipped but both fades still run.
        var card = _quitRT.Find("Card")?.GetComponent<RectTransform>();
        if (card != null)
        {
            card.localScale = new Vector3(0.88f, 0.88f, 1f);
            LeanTween.scale(card, Vector3.one, 0.4f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }
        LeanTween.value(_quitRT.gameObject, 0f, 1f, 0.22f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(a => _quitCG.alpha = a);
    }

    private void CloseQuitConfirm()
    {
        if (!_quitOpen) return;
        _quitOpen = false;
        LeanTween.cancel(_quitRT.gameObject);
        // One 0.2 s tween from 1 to 0 drives both the group alpha and the overlay, scaled by the
        // same dark or light maximum, so they reach zero together; the root is deactivated only
        // when the tween completes.
        LeanTween.value(_quitRT.gameObject, 1f, 0f, 0.2f)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad)
            .setOnUpdate(a => {
                _quitCG.alpha = a;
                _quitOverlayImg.color = new Color(0,0,0, a * (DarkMode ? 0.82f : 0.65f));
            })
            .setOnComplete(() => _quitRT.gameObject.SetActive(false));
    }

    // ── Quiz Popup build ──────────────────
    private void BuildQuizPanel()
    {
        // cardH is the sidebar height fraction of a 1080-unit height and mobile uses SheetH
        // instead; targetH is stored as _qzCardH at the end, while the mobile rect itself is sized
        // from CardW and CardH.
        float cardH    = 1080f * SidebarHeightFraction;
        float targetH  = IsMobile ? SheetH : cardH;

        // On mobile it slides up from below the screen.
        // On desktop it slides in from the left.
        if (IsMobile)
        {
            // Mobile: anchored and pivoted at the canvas center, then parked below: the center
            // sits half the card height plus ToastMargin below y = -540, so the top edge is
            // ToastMargin below -540.
            _qzRT = R("QuizPanel", _canvas.transform, new Vector2(CardW, CardH));
            _qzRT.anchorMin = V2(0.5f, 0.5f); _qzRT.anchorMax = V2(0.5f, 0.5f); _qzRT.pivot = V2(0.5f, 0.5f);
            _qzRT.sizeDelta = new Vector2(CardW, CardH);
            _qzRT.anchoredPosition = new Vector2(0, -(540f + CardH * 0.5f + ToastMargin));
        }
        else
        {
            _qzRT = R("QuizPanel", _canvas.transform, new Vector2(SidebarW, targetH));
            // Desktop: anchored to the left middle with a left pivot, then moved left by its width
            // plus ToastMargin so its right edge sits ToastMargin outside the left edge.
            AnchorPivot(_qzRT, V2(0,.5f), V2(0,.5f), V2(0,.5f));
            _qzRT.anchoredPosition = new Vector2(-(SidebarW + ToastMargin), 0f);
        }

        float pad = IsMobile ? 48f : 0f; // horizontal inset so title / copy keep breathing room around the card's round corners
        var card = R("Card", _qzRT, Vector2.zero);
        Stretch(card);
        card.offsetMin = new Vector2(pad, 0f);
        card.offsetMax = new Vector2(-pad, 0f);
        _qzPanel = FillImg(card, L_Sur, _round);
        ApplyBlur(_qzPanel);

        // Scale features relative to base sidebar font size
        float fBase = SidebarBodyFontSize;
        // Sizes follow SidebarBodyFontSize: with a base of 20 and QuizOptionScale of 1, the
        // question block is 90 high, each option row 70 and each badge 32.
        float qHeadSz = Mathf.RoundToInt(fBase * 4.5f);
        float qOptH = Mathf.RoundToInt(fBase * 3.5f * QuizOptionScale);
        float qBadgeH = Mathf.RoundToInt(fBase * 1.6f);
        string[] qLetters = { "A", "B", "C", "D" };

        // X close — top-right
        float qQzXSz = 34f;
        // A 34 px close button sits 18 px in from the top-right corner and closes with the
        // slide-out animation.
        var qzX = IconBtn("CloseX", card, qQzXSz, "✕", L_Lo);
        AnchorPivot(qzX.rectTransform, V2(1,1), V2(1,1), V2(1,1));
        qzX.rectTransform.anchoredPosition = new Vector2(-18, -18);
        var qzXb = qzX.rectTransform.gameObject.AddComponent<Button>();
        StyleBtn(qzXb, qzX);
        qzXb.onClick.AddListener(CloseQuiz);

        // "QUIZ" title
        var qzTitle = Lbl("Title", card, "QUIZ", 22, FontStyles.Bold, A_Blue, F.Heading);
        AnchorPivot(qzTitle.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        qzTitle.rectTransform.offsetMin = new Vector2(24, 0); qzTitle.rectTransform.offsetMax = new Vector2(-24, 0);
        qzTitle.rectTransform.sizeDelta = new Vector2(qzTitle.rectTransform.sizeDelta.x, 40f);
        qzTitle.rectTransform.anchoredPosition = new Vector2(0, -28f);
        qzTitle.alignment = TextAlignmentOptions.Center;
        qzTitle.characterSpacing = 2f;

        // Progress  "1 / 1"
        _qzProgress = Lbl("Progress", card, $"1 / 1", Mathf.RoundToInt(fBase * 0.75f), FontStyles.Normal, L_Lo, F.Sub);
        AnchorPivot(_qzProgress.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        _qzProgress.rectTransform.offsetMin = new Vector2(24, 0); _qzProgress.rectTransform.offsetMax = new Vector2(-24, 0);
        _qzProgress.rectTransform.sizeDelta = new Vector2(_qzProgress.rectTransform.sizeDelta.x, ToastMargin);
        _qzProgress.rectTransform.anchoredPosition = new Vector2(0, -72f);
        _qzProgress.alignment = TextAlignmentOptions.Center;

        // Divider
        float divY = 98f;
        var qzDiv = R("Div", card, Vector2.zero);
        AnchorPivot(qzDiv, V2(0,1), V2(1,1), V2(.5f,1));
        qzDiv.offsetMin = new Vector2(24, 0); qzDiv.offsetMax = new Vector2(-24, 0);
        qzDiv.sizeDelta = new Vector2(qzDiv.sizeDelta.x, 1);
        qzDiv.anchoredPosition = new Vector2(0, -divY);
        qzDiv.gameObject.AddComponent<Image>().color = L_Div;

        // Question text
        float qStartY = 116f;
        // The question starts as placeholder text 116 px down, just under the divider at 98,
        // word-wrapped and top-left aligned in a box qHeadSz tall.
        _qzQuestion = Lbl("Q", card, "Question?", Mathf.RoundToInt(fBase), FontStyles.Bold, L_Ttl, F.Heading);
        AnchorPivot(_qzQuestion.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        _qzQuestion.rectTransform.offsetMin = new Vector2(24, 0); _qzQuestion.rectTransform.offsetMax = new Vector2(-24, 0);
        _qzQuestion.rectTransform.sizeDelta = new Vector2(_qzQuestion.rectTransform.sizeDelta.x, qHeadSz);
        _qzQuestion.rectTransform.anchoredPosition = new Vector2(0, -qStartY);
        _qzQuestion.alignment = TextAlignmentOptions.TopLeft;
        _qzQuestion.enableWordWrapping = true;

        // Compute onward
        float qCurY = qStartY + qHeadSz + 12f; // 12f gap

        // Option rows
        for (int i = 0; i < 4; i++)
        {
            // qi copies the loop counter because the for variable is shared by all iterations; a
            // lambda capturing i directly would see 4 after the loop, so every option would report
            // index 4.
            int qi = i;
            // Rows stack with an 8 px gap: with the example sizes qCurY is 116 + 90 + 12 = 218, so
            // the rows start at 218, 296, 374 and 452.
            float thisOptY = qCurY + i * (qOptH + 8f);
            var optRT = R($"Opt{i}", card, Vector2.zero);
            AnchorPivot(optRT, V2(0,1), V2(1,1), V2(.5f,1));
            optRT.offsetMin = new Vector2(24, 0); optRT.offsetMax = new Vector2(-24, 0);
            optRT.sizeDelta = new Vector2(optRT.sizeDelta.x, qOptH);
            optRT.anchoredPosition = new Vector2(0, -thisOptY);
            var qzO = FillImg(optRT, L_Rsd, _round);
            // _qzOptBgs, _qzOptRTs and _qzOptLbls need at least four entries; index i matches
            // letter A–D.
            _qzOptBgs[i] = qzO;
            _qzOptRTs[i] = optRT;

            // Badge
            var badge = R("Badge", optRT, new Vector2(qBadgeH, qBadgeH));
            AnchorPivot(badge, V2(0,.5f), V2(0,.5f), V2(0,.5f));
            badge.anchoredPosition = new Vector2(14, 0);
            // The badge uses its own rounded sprite with radius 6 rather than the shared _round
            // one.
            FillImg(badge, L_Gst, MkRound(CornerTex, CornerTex, 6));
            var bl = Lbl("L", badge, qLetters[i], Mathf.RoundToInt(fBase * 0.75f), FontStyles.Bold, L_Ttl, F.Sub);
            bl.rectTransform.sizeDelta = new Vector2(qBadgeH, qBadgeH);
            bl.alignment = TextAlignmentOptions.Center;

            var lbl = Lbl("Lbl", optRT, "Option", Mathf.RoundToInt(fBase * 0.85f), FontStyles.Normal, L_Ttl);
            AnchorPivot(lbl.rectTransform, V2(0,.5f), V2(1,.5f), V2(0,.5f));
            // The option text starts after the badge width plus ToastMargin, keeps 12 px from the
            // right edge and wraps within the row height.
            lbl.rectTransform.offsetMin = new Vector2(qBadgeH + ToastMargin, 0); lbl.rectTransform.offsetMax = new Vector2(-12, 0);
            lbl.rectTransform.sizeDelta = new Vector2(lbl.rectTransform.sizeDelta.x, qOptH);
            lbl.alignment = TextAlignmentOptions.MidlineLeft;
            lbl.enableWordWrapping = true;
            _qzOptLbls[i] = lbl;

            var ob = optRT.gameObject.AddComponent<Button>();
            StyleBtn(ob, qzO);
            ob.onClick.AddListener(() => OnQuizOptionTap(qi));
        }

        // Feedback text
        float fbY = qCurY + 4 * (qOptH + 8f) + ToastGap;
        // Feedback sits ToastGap below the last row, with the example at 218 + 4 × 78 = 530 plus
        // ToastGap; it starts empty and gets a dark outline for contrast.
        _qzFeedbackLbl = Lbl("Feedback", card, "", Mathf.RoundToInt(fBase * 1.15f), FontStyles.Bold, L_Lo, F.Heading);
        AnchorPivot(_qzFeedbackLbl.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        _qzFeedbackLbl.rectTransform.offsetMin = new Vector2(16, 0); _qzFeedbackLbl.rectTransform.offsetMax = new Vector2(-16, 0);
        _qzFeedbackLbl.rectTransform.sizeDelta = new Vector2(_qzFeedbackLbl.rectTransform.sizeDelta.x, Mathf.RoundToInt(fBase * 2.8f));
        _qzFeedbackLbl.rectTransform.anchoredPosition = new Vector2(0, -fbY);
        _qzFeedbackLbl.alignment = TextAlignmentOptions.Center;
        _qzFeedbackLbl.enableWordWrapping = true;
        _qzFeedbackLbl.outlineWidth = 0.22f;
        _qzFeedbackLbl.outlineColor = new Color32(0, 0, 0, 200);

        // Reward text
        int qRwSz = Mathf.RoundToInt(fBase * 1.6f);
        // Reward text is 2.2 times its font size tall and sits 1.5 base sizes plus 8 px below the
        // feedback's top; its alpha is set to 0, so it stays invisible until its color changes,
        // and it does not wrap.
        int qRwH = Mathf.RoundToInt(qRwSz * 2.2f);
        _qzRewardLbl = Lbl("Reward", card, "", qRwSz, FontStyles.Bold, A_Green, F.Heading);
        AnchorPivot(_qzRewardLbl.rectTransform, V2(0,1), V2(1,1), V2(.5f,1));
        _qzRewardLbl.rectTransform.offsetMin = new Vector2(16, 0); _qzRewardLbl.rectTransform.offsetMax = new Vector2(-16, 0);
        _qzRewardLbl.rectTransform.sizeDelta = new Vector2(_qzRewardLbl.rectTransform.sizeDelta.x, qRwH);
        _qzRewardLbl.rectTransform.anchoredPosition = new Vector2(0, -(fbY + Mathf.RoundToInt(fBase * 1.5f) + 8f));
        _qzRewardLbl.alignment = TextAlignmentOptions.Center;
        _qzRewardLbl.enableWordWrapping = false;
        _qzRewardLbl.outlineWidth = 0.25f;
        _qzRewardLbl.outlineColor = new Color32(0, 0, 0, 220);
        var rwHidden = _qzRewardLbl.color;
        rwHidden.a = 0f;
        _qzRewardLbl.color = rwHidden;

        // Action button
        var actRT = R("ActionBtn", card, Vector2.zero);
        // The action button is pinned to the bottom with 24 px insets on the sides and bottom and
        // its top edge 76 px up, giving a 52 px bar.
        AnchorPivot(actRT, V2(0,0), V2(1,0), V2(.5f,0));
        actRT.offsetMin = new Vector2(24, 24); actRT.offsetMax = new Vector2(-24, 76);
        _qzActionImg = FillImg(actRT, L_Act, _round);
        DropShadow(actRT.gameObject, new Vector2(0, -2f));
        _qzActionLbl = Lbl("Lbl", actRT, "Submit", Mathf.RoundToInt(fBase * 0.72f), FontStyles.Bold, Color.white);
        Stretch(_qzActionLbl.rectTransform);
        _qzActionLbl.rectTransform.offsetMin = Vector2.zero; _qzActionLbl.rectTransform.offsetMax = Vector2.zero;
        _qzActionLbl.alignment = TextAlignmentOptions.Center;
        var actBtn = actRT.gameObject.AddComponent<Button>();
        StyleBtn(actBtn, _qzActionImg);
        actBtn.onClick.AddListener(OnQuizAction);
        // _qzActionBtn is kept so OpenQuiz can rewire its listener.
        _qzActionBtn = actBtn;

        // Layout bookkeeping
        _qzOptStartY = qCurY;
        // Records the option start, row height, the same 8 px gap used in the loop, targetH, and a
        // bottom reserve of 72 + 12 + 12 = 96.
        _qzOptH      = qOptH;
        _qzOptGap    = 8f;
        _qzCardH     = targetH;
        _qzBottomReserve = 72f + 12f + 12f;

        // The panel is built inactive; OpenQuiz activates it.
        _qzRT.gameObject.SetActive(false);
    }

    private void OpenQuiz()
    {
        // Nothing opens without current info holding at least one quiz question, or while the quiz
        // is already open.
        if (_sCurrentInfo == null || _sCurrentInfo.Quiz == null || _sCurrentInfo.Quiz.Length == 0 || _qzOpen) return;
        _qzOpen = true;
        // Each open restarts at the first question with a zero score; _qzPicked of -1 marks that
        // no option is chosen.
        _qzIndex = 0;
        _qzScore = 0;
        _qzPicked = -1;

        var actionBtn = _qzActionBtn;
        if (actionBtn != null)
        {
            // Clearing and re-adding leaves OnQuizAction as the only runtime listener on the
            // action button, even if another handler was attached since the last open.
            actionBtn.onClick.RemoveAllListeners();
            actionBtn.onClick.AddListener(OnQuizAction);
        }
        // The question is loaded and the sidebar theme applied before activation, so the panel
        // appears with the new content and colors.
        LoadQuizQuestion();
        ApplySidebarTheme();
        _qzRT.gameObject.SetActive(true);

        if (IsMobile)
        {
            // Slide up from below the screen to the canvas center.
            float shownY  = 0f;
            float hiddenY = -(540f + CardH * 0.5f + ToastMargin);
            // Moved to last sibling so it draws above the other canvas children; the position is
            // reset to the hidden Y so every open slides from the same start, after 0.08 s, with
            // an overshoot.
            _qzRT.SetAsLastSibling();
            _qzRT.anchoredPosition = new Vector2(0f, hiddenY);
            LeanTween.value(_qzRT.gameObject, hiddenY, shownY, 0.46f)
                .setIgnoreTimeScale(true).setDelay(0.08f).setEase(LeanTweenType.easeOutBack)
                .setOnUpdate(y => SetAY(_qzRT, y));
        }
        else
        {
            // Desktop slides from just off the left edge to x = 2 × SidebarW + 2 × SidebarGap from
            // the left anchor.
            float offX  = SidebarW * 2f + SidebarGap * 2f;
            float offXH = -(SidebarW + ToastMargin);
            _qzRT.anchoredPosition = new Vector2(offXH, 0f);
            LeanTween.value(_qzRT.gameObject, offXH, offX, 0.46f)
                .setIgnoreTimeScale(true).setDelay(0.08f).setEase(LeanTweenType.easeOutBack)
                .setOnUpdate(x => SetAX(_qzRT, x));
        }
    }

    private void CloseQuiz()
    {
        if (!_qzOpen) return;
        _qzOpen = false;
        // Cancelling first stops an unfinished open slide; the close then starts from the current
        // position, so an interrupted open reverses without a jump, and the panel is deactivated
        // only after the 0.3 s slide out.
        LeanTween.cancel(_qzRT.gameObject);
        if (IsMobile)
        {
            float hiddenY = -(540f + CardH * 0.5f + ToastMargin);
            LeanTween.value(_qzRT.gameObject, _qzRT.anchoredPosition.y, hiddenY, 0.3f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack)
                .setOnUpdate(y => SetAY(_qzRT, y))
                .setOnComplete(() => _qzRT.gameObject.SetActive(false));
        }
        else
        {
            float offXH = -(SidebarW + ToastMargin);
            LeanTween.value(_qzRT.gameObject, _qzRT.anchoredPosition.x, offXH, 0.3f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack)
                .setOnUpdate(x => SetAX(_qzRT, x))
                .setOnComplete(() => _qzRT.gameObject.SetActive(false));
        }
    }

    // Instant variant without the closing animation
    private void CloseQuizImmediate()
    {
        if (!_qzOpen) return;
        _qzOpen = false;
        // After cancelling any running slide, the panel snaps to the same hidden positions
        // BuildQuizPanel and CloseQuiz use and deactivates at once.
        LeanTween.cancel(_qzRT.gameObject);
        if (IsMobile)    _qzRT.anchoredPosition = new Vector2(0f, -(540f + CardH * 0.5f + ToastMargin));
        else             _qzRT.anchoredPosition = new Vector2(-(SidebarW + ToastMargin), 0f);
        _qzRT.gameObject.SetActive(false);
    }
}
