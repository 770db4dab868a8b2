/*
 * Resizes and repositions the asset modal and the game-over panel for mobile screens, and plays
 * the game-over sequence. ApplyMobilePanelLayout acts only when IsMobile is true and stacks title,
 * body and buttons from the mobile constants. During play, OnValidate reapplies that layout so
 * inspector edits show at once. DoGameOver runs at most once per _goShown flag: it fades and
 * scales the panel's parts with LeanTween, computes a score from the seen entries and submits it
 * to the leaderboard.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class GameUISystem : MonoBehaviour
{
    void ApplyMobilePanelLayout()
    {
        if (!IsMobile) return;

        if (_amCardRT != null)
        {
            _amCardRT.sizeDelta   = new Vector2(_amCardRT.sizeDelta.x, AssetModalMobileHeight);
            // The backdrop is kept 18 units taller than the card so it shows around the card's
            // edge.
            _amCardBdRT.sizeDelta = new Vector2(_amCardBdRT.sizeDelta.x, AssetModalMobileHeight + 18f);
        }
        if (_amTitle != null)
        {
            _amTitle.fontSize = AssetModalMobileTitleFontSize;
            // With AssetModalMobileTitleY of 20, the title sits at y = -(20 + 280 + 18) = -318,
            // measured down from the anchor.
            float halfCH = 280f;
            _amTitle.rectTransform.anchoredPosition = new Vector2(0, -(AssetModalMobileTitleY + halfCH + 18f));
        }
        if (_amBodyRT != null)
        {
            float halfCH = 280f;
            float titleH = 42f;
            float titleGap = 14f;
            // These constants repeat the title branch, so the body starts exactly one title height
            // (42) plus a 14-unit gap below the title; change both branches together.
            float bodyTop = AssetModalMobileTitleY + halfCH + 18f + titleH + titleGap;
            _amBodyRT.sizeDelta = new Vector2(0, AssetModalMobileBodyHeight);
            _amBodyRT.anchoredPosition = new Vector2(0, -(bodyTop));
        }
        if (_amBtnRT != null)
        {
            float halfCH = 280f;
            float titleH = 42f;
            float titleGap = 14f;
            float bodyTop = AssetModalMobileTitleY + halfCH + 18f + titleH + titleGap;
            float bodyBottom = bodyTop + AssetModalMobileBodyHeight;
            float btnGap = 24f;
            float btnTop = bodyBottom + btnGap;
            _amBtnRT.sizeDelta = new Vector2(0, AssetModalMobileButtonHeight);
            // Continuing the example with a body height of 200: bodyTop is 374, bodyBottom is 574
            // and btnTop is 598, so the button's y is -(599 + AssetModalMobileButtonY).
            _amBtnRT.anchoredPosition = new Vector2(0, -(btnTop + 1f + AssetModalMobileButtonY));
            // Setting the offsets after sizeDelta insets the button by the same amount from both
            // horizontal anchors while keeping the y offsets just set.
            _amBtnRT.offsetMin = new Vector2(AssetModalMobileButtonInset, _amBtnRT.offsetMin.y);
            _amBtnRT.offsetMax = new Vector2(-AssetModalMobileButtonInset, _amBtnRT.offsetMax.y);
        }
        if (_amBtnLbl != null) _amBtnLbl.fontSize = AssetModalMobileButtonFontSize;

        // Game Over panel
        if (_goCardRT != null)
        {
            _goCardRT.sizeDelta = new Vector2(_goCardRT.sizeDelta.x, GameOverMobileHeight);
            // Raising the card by half its height shifts it upward, whatever the mobile height is.
            _goCardRT.anchoredPosition = new Vector2(0, GameOverMobileHeight * 0.5f);
        }
        if (_goHeadLbl != null) _goHeadLbl.fontSize = GameOverMobileHeadFontSize;
        if (_goSubLbl != null) _goSubLbl.fontSize = GameOverMobileSubFontSize;
        if (_goScoreLbl != null)
        {
            _goScoreLbl.fontSize = GameOverMobileScoreFontSize;
            // The label rect is made exactly as tall as its font size, so the score line does not
            // clip.
            _goScoreLbl.rectTransform.sizeDelta = new Vector2(0, GameOverMobileScoreFontSize);
        }
        if (_goBtnRT != null)
        {
            _goBtnRT.sizeDelta = new Vector2(0, GameOverMobileButtonHeight);
            _goBtnRT.offsetMin = new Vector2(GameOverMobileButtonInset, _goBtnRT.offsetMin.y);
            _goBtnRT.offsetMax = new Vector2(-GameOverMobileButtonInset, _goBtnRT.offsetMax.y);
        }
        if (_goBtnLbl != null) _goBtnLbl.fontSize = GameOverMobileButtonFontSize;
        if (_goFbRT != null)
        {
            // The feedback button goes one button height plus one gap below the main button's
            // current y, so the main button's position must already be final.
            float fbPos = _goBtnRT.anchoredPosition.y - GameOverMobileButtonHeight - GameOverMobileButtonGap;
            _goFbRT.sizeDelta = new Vector2(0, GameOverMobileButtonHeight);
            _goFbRT.anchoredPosition = new Vector2(0, fbPos);
            _goFbRT.offsetMin = new Vector2(GameOverMobileButtonInset, _goFbRT.offsetMin.y);
            _goFbRT.offsetMax = new Vector2(-GameOverMobileButtonInset, _goFbRT.offsetMax.y);
        }
        if (_goFeedbackLbl != null) _goFeedbackLbl.fontSize = GameOverMobileButtonFontSize;
        if (_goLbRT != null)
        {
            // The leaderboard button sits two button slots below the main button, beneath the
            // feedback button.
            float lbPos = _goBtnRT.anchoredPosition.y - GameOverMobileButtonHeight - GameOverMobileButtonGap
                          - GameOverMobileButtonHeight - GameOverMobileButtonGap;
            _goLbRT.sizeDelta = new Vector2(0, GameOverMobileButtonHeight);
            _goLbRT.anchoredPosition = new Vector2(0, lbPos);
            _goLbRT.offsetMin = new Vector2(GameOverMobileButtonInset, _goLbRT.offsetMin.y);
            _goLbRT.offsetMax = new Vector2(-GameOverMobileButtonInset, _goLbRT.offsetMax.y);
        }
        if (_goLbLbl != null) _goLbLbl.fontSize = GameOverMobileButtonFontSize;
    }

    private void OnValidate()
    {
        // OnValidate also fires in the editor, so layout is reapplied only in play mode and only
        // after both cards exist.
        if (!Application.isPlaying) return;
        if (_amCardRT == null || _goCardRT == null) return;
        ApplyMobilePanelLayout();
    }

    int CalculateGameOverScore()
    {
        // Keys missing from _db are skipped; only entries whose Eyebrow is exactly "Asset
        // Acquired" count, so three such entries give a score of 300.
        int assetsAcquired = _seen.Count(k => _db.TryGetValue(k, out var e) && e.Eyebrow == "Asset Acquired");
        return assetsAcquired * 100;
    }

    void DoGameOver()
    {
        // Repeat calls do nothing, because this method never resets the flag.
        if (_goShown) return;
        _goShown = true;

        // Time is frozen only when no GameOverManager exists; every tween below ignores time
        // scale, so it still runs when frozen.
        if (GameOverManager.Instance == null)
            Time.timeScale = 0f;

        ApplyGoTheme();
        _goRT.gameObject.SetActive(true);

        // The overlay fades to 0.88 alpha rather than full black, and the card, tile, labels,
        // button and score follow at increasing delays.
        LeanTween.value(_goRT.gameObject, 0f, 0.88f, 0.5f)
            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((float a) => SetAlpha(_goOverlayImg, a));

        var card = _goRT.transform.Find("Card")?.GetComponent<RectTransform>();
        if (card != null)
        {
            card.localScale = new Vector3(0.8f, 0.8f, 1f);
            LeanTween.scale(card, Vector3.one, 0.5f).setDelay(0.28f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }

        var goTile = _goRT.transform.Find("Card/Tile") as RectTransform;
        if (goTile != null)
        {
            goTile.localScale = Vector3.zero;
            LeanTween.scale(goTile, Vector3.one, 0.4f).setDelay(0.6f)
                .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }

        // All these labels start fully transparent and fade in together after 0.8 seconds; null
        // entries are skipped.
        foreach (var lbl in new[] { _goHeadLbl, _goSubLbl, _goScoreEyeLbl, _goBtnLbl, _goFeedbackLbl })
        {
            if (lbl == null) continue;
            var tc = lbl;
            tc.color = new Color(tc.color.r, tc.color.g, tc.color.b, 0f);
            LeanTween.value(tc.gameObject, 0f, 1f, 0.3f).setDelay(0.8f).setIgnoreTimeScale(true)
                .setOnUpdate((float a) => { var c = tc.color; c.a = a; tc.color = c; });
        }
        if (_goBtnImg != null)
        {
            _goBtnImg.color = new Color(A_Red.r, A_Red.g, A_Red.b, 0f);
            LeanTween.value(_goBtnImg.gameObject, 0f, 1f, 0.3f).setDelay(0.85f)
                .setIgnoreTimeScale(true).setOnUpdate((float a) => {
                    var c = _goBtnImg.color; c.a = a; _goBtnImg.color = c;
                });
        }

        if (_goScoreLbl != null)
        {
            // The score is computed once, and the same value drives the count-up animation and the
            // leaderboard submission.
            int finalScore = CalculateGameOverScore();
            _goScoreLbl.color = new Color(T_Ttl.r, T_Ttl.g, T_Ttl.b, 0f);
            StartCoroutine(AnimateScoreRow(_goScoreLbl, 0, finalScore, 0.95f, 0.7f));

            var auP  = FindObjectOfType<AssetUsagePoint>();
            // Waves and wins fall back to 0 when their sources are absent; nothing is submitted
            // without a LeaderboardManager, or when there is no score label.
            int waves = auP != null ? auP.TotalWavesFaced : 0;
            var lb   = LeaderboardManager.Instance;
            int wins = lb != null ? lb.TotalWins : 0;
            lb?.SubmitScore(finalScore, waves, wins);
        }

        if (_goFeedbackBtnImg != null)
        {
            var fbRT = _goFeedbackBtnImg.rectTransform;
            _goFeedbackBtnImg.color = new Color(A_Gold.r, A_Gold.g, A_Gold.b, 0f);
            LeanTween.value(fbRT.gameObject, 0f, 1f, 0.4f).setDelay(1.05f).setIgnoreTimeScale(true)
                .setOnUpdate((float a) => {
                    var c = _goFeedbackBtnImg.color; c.a = a; _goFeedbackBtnImg.color = c;
                })
                .setOnComplete(() => {
                    // After fading in, the feedback button pulses in scale and shifts between two
                    // golds in ping-pong loops with no end, so it keeps drawing attention.
                    LeanTween.scale(fbRT, new Vector3(1.025f, 1.025f, 1f),
                        1.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
                    LeanTween.value(fbRT.gameObject, 0f, 1f, 1.6f).setIgnoreTimeScale(true)
                        .setEase(LeanTweenType.easeInOutSine).setLoopPingPong()
                        .setOnUpdate((float t) => {
                            _goFeedbackBtnImg.color = Color.Lerp(
                                new Color(0.92f, 0.72f, 0.12f, 1f),
                                new Color(0.98f, 0.86f, 0.40f, 1f), t);
                        });
                });
        }

    }
}
