/*
 * Computes the end-of-game score, plays the win screen, and shows the reward given for a correct
 * quiz answer. DoWin runs once: it freezes the game with a zero time scale, takes a score from
 * CalculateScore and submits it, then drives a timed reveal. In that reveal, AnimateScoreRow
 * coroutines count up each row, and the TOTAL row's completion callback starts the breakdown,
 * score bar, stars, verdict and feedback button. Because the time scale is zero, every tween and
 * wait here runs on unscaled time. GrantQuizReward heals the player first, otherwise the weakest
 * damaged tower, and animates a label describing what happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public partial class GameUISystem : MonoBehaviour
{
    #region Scoring

    /// <summary>
    /// Builds the score from three parts: time, tower health and player health. With three active
    /// towers and every health percent at 1, the parts sum to 300 + 700 + 200 = 1200, the same
    /// divisor the score bar uses.
    /// </summary>
    WinScore CalculateScore()
    {
        // Real time is used so pauses through Time.timeScale do not stop the clock. With
        // timePoints rising linearly, 240 s gives 0.4 × 300 = 120 points, and anything past 600 s
        // stays at 300.
        float elapsedSecs = Time.realtimeSinceStartup - _playStartTime;

        // ── Time: 0 – 300 pts (0 s = 0, 600 s = 300, linear) ─────────────────────
        int timePoints = Mathf.RoundToInt(
            Mathf.Clamp01(elapsedSecs / 600f) * 300f);

        // ── Tower Health: 100 per alive tower + avg health of alive towers × 400 ──
        int   aliveTowers    = 0;
        float totalTowerHp   = 0f;
        var   mgr            = TowerGameManager.Instance;
        if (mgr != null)
        {
            var towers = new[]
            {
                mgr.IntegrityTowerhitPoint,
                mgr.ConfidentialityTowerhitPoint,
                mgr.AvailabilityTowerhitPoint
            };
            foreach (var t in towers)
            {
                // A tower counts as alive only if it exists and is active in the hierarchy, so
                // destroyed or disabled towers add neither the base award nor health.
                if (t == null || !t.gameObject.activeInHierarchy) continue;
                aliveTowers++;
                totalTowerHp += t.HealthPercent;
            }
        }
        // Base 100 per tower alive, up to 400 from avg health of surviving towers
        int towerBaseAward = aliveTowers * 100;
        // The guard avoids dividing by zero when no tower survives, which leaves only player and
        // time points. Example: two alive towers at 0.5 and 1.0 average 0.75, giving 200 + 300 =
        // 500.
        float avgTowerHpPct = aliveTowers > 0 ? totalTowerHp / aliveTowers : 0f;
        int towerHealthPoints = towerBaseAward + Mathf.RoundToInt(avgTowerHpPct * 400f);

        // ── Player Health: 0 – 200 pts ───────────────────────────────────────────
        float pHpPct = PlayerHitPoint.Instance != null
            ? PlayerHitPoint.Instance.HealthPercent
            : 1f;
        // With no PlayerHitPoint instance, the player is treated as full health and receives the
        // whole 200.
        int playerHealthPoints = Mathf.RoundToInt(pHpPct * 200f);

        int total = timePoints + towerHealthPoints + playerHealthPoints;

        return new WinScore
        {
            TimePoints         = timePoints,
            TowerHealthPoints  = towerHealthPoints,
            PlayerHealthPoints = playerHealthPoints,
            Total              = total,
            ElapsedSeconds     = elapsedSecs,
        };
    }

    static string FormatTime(float seconds)
    {
        // Splits seconds into whole minutes and leftover seconds, both floored: 125.7 gives "2m
        // 05s", while 45.3 has zero minutes and gives "45s".
        int m = Mathf.FloorToInt(seconds / 60f);
        int s = Mathf.FloorToInt(seconds % 60f);
        if (m <= 0) return $"{s}s";
        return $"{m}m {s:00}s";
    }

    #endregion

    #region Win

    /// <summary>
    /// Shows the win overlay exactly once and schedules its whole animation. The reveal order is:
    /// dim at 0 s, cards at 0.2 s, trophy at 0.55 s, big score at 0.75 s, time rows at 0.85 s,
    /// tower rows at 1.5 s, the player row at 2.05 s, and the TOTAL row at 2.3 s, whose completion
    /// reveals the rest.
    /// </summary>
    void DoWin()
    {
        // The flag stops a second call from recording another win or submitting a second score.
        if (_winShown) return;
        _winShown = true;
        // Freezing time stops gameplay behind the overlay, which is why every tween below calls
        // setIgnoreTimeScale and the coroutines wait in real time.
        Time.timeScale = 0f;

        // ── Apply theme while overlay is not yet visible (instant, no flash) ──
        ApplyWinTheme();

        _winRT.gameObject.SetActive(true);

        // waves = TotalWavesFaced; wins from RecordWin
        int waves = FindObjectOfType<AssetUsagePoint>()?.TotalWavesFaced ?? 0;
        // RecordWin runs before SubmitScore so its returned count goes with this score. Without a
        // LeaderboardManager, wins is 0 and the submit is skipped.
        int wins  = LeaderboardManager.Instance?.RecordWin() ?? 0;

        var score = CalculateScore();
        LeaderboardManager.Instance?.SubmitScore(score.Total, waves, wins);

        // Wire the feedback button (optional — only if present)
        var fbWinBtn = _winFeedbackBtnImg?.rectTransform.GetComponent<Button>();
        if (fbWinBtn != null)
        {
            // Clearing first leaves only this listener, and it passes the total copied into a
            // local rather than the whole score struct.
            fbWinBtn.onClick.RemoveAllListeners();
            int capturedTotal = score.Total;
            fbWinBtn.onClick.AddListener(() => OpenFeedbackForm(capturedTotal));
        }

        // Thresholds map, for example, 950 to 3 stars, 750 to 2, and anything below 600 to 1. At
        // least one star is always earned.
        int starsEarned = score.Total >= 900 ? 3 :
                          score.Total >= 600 ? 2 : 1;

        // ── Elapsed time subtitle ────────────────────────────────────────────
        if (_winTimeDisplayLbl != null)
            _winTimeDisplayLbl.text = FormatTime(score.ElapsedSeconds);

        // ── Dim — LeanTween ──────────────────────────────────────────
        LeanTween.value(_winRT.gameObject, 0f, 0.82f, 0.55f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate(a => SetAlpha(_winOverlayImg, a));

        // ── Card pops in — LeanTween ────────────────────────────────
        foreach (var n in new[] { "CardBd", "Card", "Glow" })
        {
            var t = _winRT.Find(n)?.GetComponent<RectTransform>();
            if (t == null) continue;
            // Cards start at 88% scale, so the easeOutBack tween overshoots slightly before
            // settling at full size.
            t.localScale = new Vector3(0.88f, 0.88f, 1f);
            LeanTween.scale(t, Vector3.one, 0.58f)
                .setDelay(0.20f)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeOutBack);
        }

        // ── Trophy bounces in ─────────────────────────────────────────────────
        var cardGo = _winRT.Find("Card")?.gameObject;
        if (cardGo != null)
        {
            // The trophy may be nested anywhere under Card, so a recursive search is used instead
            // of Find.
            var trophy = FindChildRecursive(cardGo.transform, "Trophy");
            if (trophy != null)
            {
                trophy.localScale = Vector3.zero;
                LeanTween.scale(trophy.gameObject, Vector3.one, 0.46f)
                    .setDelay(0.55f)
                    .setIgnoreTimeScale(true)
                    .setEase(LeanTweenType.easeOutBack);
            }
        }

        // ── Status text hidden until reveal ───────────────────────────────────
        if (_winSubLbl != null)
        {
            // The verdict and feedback button start transparent and are faded in by the TOTAL
            // row's completion callback.
            var c = _winSubLbl.color; c.a = 0f; _winSubLbl.color = c;
        }

        // ── Feedback button hidden until reveal ───────────────────────────────
        if (_winFeedbackBtnImg != null)
            _winFeedbackBtnImg.color = new Color(A_Gold.r, A_Gold.g, A_Gold.b, 0f);
        if (_winFeedbackLbl != null)
        {
            var c = _winFeedbackLbl.color; c.a = 0f; _winFeedbackLbl.color = c;
        }

        // ── Score counter: BIG score counts up with exponential ease ──────────
        StartCoroutine(AnimateScoreRow(_winBigScoreLbl, 0, score.Total,
                                          0.75f, 1.8f, null));

        // ── Expandable breakdown rows — staggered count-up ─────────
        // Time row
        StartCoroutine(AnimateScoreRow(_winScoreTimeVal, 0, score.TimePoints,
                                         0.85f, 0.65f, "pts"));

        // Tower health row
        StartCoroutine(AnimateScoreRow(_winScoreTowerHealthVal, 0, score.TowerHealthPoints,
                                         1.50f, 0.65f, "pts"));

        // Breakdown detail rows
        if (_winBdTimeVal != null)
            StartCoroutine(AnimateScoreRow(_winBdTimeVal, 0,
                Mathf.RoundToInt(score.ElapsedSeconds), 0.85f, 0.65f, "s",
                onComplete: () => { if (_winBdTimeVal != null) _winBdTimeVal.text = FormatTime(score.ElapsedSeconds); }));

        StartCoroutine(AnimateScoreRow(_winBdTowerHealthVal, 0, score.TowerHealthPoints,
                                         1.50f, 0.65f, "pts"));

        // When the player breakdown row finishes, the summary player row counts from the tower
        // points up to tower plus player points, so it shows a running subtotal rather than the
        // player points alone.
        StartCoroutine(AnimateScoreRow(_winBdPlayerHealthVal, 0, score.PlayerHealthPoints,
                                         2.05f, 0.55f, "pts",
                                         onComplete: () =>
                                         {
                                             if (_winScorePlayerHealthVal != null)
                                                 StartCoroutine(AnimateScoreRow(
                                                     _winScorePlayerHealthVal,
                                                     score.TowerHealthPoints,
                                                     score.TowerHealthPoints + score.PlayerHealthPoints,
                                                     0f, 0.45f, "pts"));
                                         }));

        // ── TOTAL row + expand breakdown + bar + stars ─────────────
        StartCoroutine(AnimateScoreRow(_winScoreTotalVal, 0, score.Total,
                                         2.30f, 0.85f, null,
                                         onComplete: () =>
        {
            // Expand breakdown section
            if (_winBreakdownCG != null)
            {
                // Moves the section down 14 units first. The next tween reads this shifted
                // position and slides back up 14, ending where the section started, so these two
                // steps must stay in this order.
                _winBreakdownRT.anchoredPosition = _winBreakdownRT.anchoredPosition + new Vector2(0f, -14f);
                LeanTween.value(_winBreakdownRT.gameObject, 0f, 1f, 0.50f)
                    .setIgnoreTimeScale(true)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setOnUpdate(a => _winBreakdownCG.alpha = a);
                LeanTween.value(_winBreakdownRT.gameObject,
                    _winBreakdownRT.anchoredPosition.y,
                    _winBreakdownRT.anchoredPosition.y + 14f, 0.50f)
                    .setIgnoreTimeScale(true)
                    .setEase(LeanTweenType.easeOutExpo)
                    .setOnUpdate(y => SetAY(_winBreakdownRT, y));
            }

            // Score bar fills
            float barW = 1004f;
            // Falls back to a width of 1004 when the track is missing or has not been laid out
            // yet. Example: a total of 900 on a 1004-wide track fills 0.75 × 1004 = 753.
            var barTrackRT = _winRT.Find("Card/BarTrack") as RectTransform;
            if (barTrackRT != null && barTrackRT.rect.width > 0f)
                barW = barTrackRT.rect.width;
            float fillW = Mathf.Clamp01(score.Total / 1200f) * barW;
            SetW(_winScoreBar, 0f);
            LeanTween.value(_winScoreBar.gameObject, 0f, fillW, 0.9f)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate(w => SetW(_winScoreBar, w));

            // The three stars pop in staggered at 0.08 s, 0.19 s and 0.30 s. Locals declared
            // inside the loop give each callback its own star, label and on/off state.
            for (int i = 0; i < 3; i++)
            {
                int  idx   = i;
                bool on    = i < starsEarned;
                var  sImg  = _winStarImgs[i];
                var  sTxt  = _winStarLbls[i];
                if (sImg == null) continue;
                sImg.transform.localScale = Vector3.zero;
                LeanTween.scale(sImg.gameObject, Vector3.one, 0.38f)
                    .setDelay(0.08f + idx * 0.11f)
                    .setIgnoreTimeScale(true)
                    .setEase(LeanTweenType.easeOutBack)
                    .setOnComplete(() =>
                    {
                        // Star color
                        sImg.color = on
                            ? new Color(0.97f, 0.64f, 0.11f, 0.88f)
                            : new Color(1f, 1f, 1f, 0.05f);

                        // Swap child sprite
                        Image child = null;
                        // GetComponentsInChildren includes the star's own Image, so that one is
                        // skipped and the first other Image, including inactive ones, receives the
                        // sprite and tint.
                        foreach (var img in sImg.GetComponentsInChildren<Image>(true))
                            if (img != sImg) { child = img; break; }
                        if (child != null && child != sImg)
                        {
                            var starSp = on ? Icons?.WinStarFilled : Icons?.WinStarEmpty;
                            if (starSp != null) child.sprite = starSp;
                            child.color = on
                                ? new Color(1f, 0.96f, 0.80f)
                                : new Color(0.28f, 0.30f, 0.36f);
                        }
                        else if (sTxt != null)
                        {
                            // Fallback: tint the star label
                            sTxt.color = on
                                ? new Color(1f, 0.96f, 0.80f)
                                : new Color(0.24f, 0.26f, 0.32f);
                        }
                    });
            }

            // Shows, for example, "2 / 3", set immediately while the star animations are still
            // running.
            if (_winStarCountLbl != null)
                _winStarCountLbl.text = starsEarned + " / 3";

            // Score verdict text
            if (_winSubLbl != null)
            {
                _winSubLbl.text = ScoreVerdict(score.Total);
                LeanTween.value(_winSubLbl.gameObject, 0f, 1f, 0.38f)
                    .setDelay(0.45f).setIgnoreTimeScale(true)
                    .setOnUpdate(a => {
                        var c = _winSubLbl.color; c.a = a; _winSubLbl.color = c;
                    });
            }

            // Feedback button fade-in + entrance shake + random idle re-shake
            if (_winFeedbackBtnImg != null)
            {
                // After a 0.5 s delay the button and its label fade in together, then the idle
                // shake loop starts.
                var fbWinRT = _winFeedbackBtnImg.rectTransform;
                LeanTween.value(fbWinRT.gameObject, 0f, 1f, 0.40f)
                    .setDelay(0.50f)
                    .setIgnoreTimeScale(true)
                    .setOnUpdate(a => {
                        _winFeedbackBtnImg.color = new Color(A_Gold.r, A_Gold.g, A_Gold.b, a);
                        if (_winFeedbackLbl != null)
                        {
                            var c = _winFeedbackLbl.color; c.a = a; _winFeedbackLbl.color = c;
                        }
                    })
                    .setOnComplete(() => TriggerRandomShake(fbWinRT));
            }
        }));
    }

    /// <summary>
    /// Nudges the button 3 units along local X with a shake ease for 0.15 s, then schedules itself
    /// again after a random 2 to 5 s. This repeats for as long as these LeanTween calls keep
    /// completing on the button's GameObject.
    /// </summary>
    void TriggerRandomShake(RectTransform fbWinRT)
    {
        float shakeMag = 3f;
        float shakeDur = 0.15f;
        LeanTween.moveLocalX(fbWinRT.gameObject, fbWinRT.localPosition.x + shakeMag, shakeDur)
            .setEase(LeanTweenType.easeShake)
            .setOnComplete(() =>
            {
                float nextDelay = Random.Range(2f, 5f);
                LeanTween.delayedCall(fbWinRT.gameObject, nextDelay, () => TriggerRandomShake(fbWinRT))
                    .setIgnoreTimeScale(true);
            })
            .setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Depth-first search: each child is checked and then its whole subtree is searched before the
    /// next sibling, returning the first match. The starting transform itself is never compared.
    /// </summary>
    static Transform FindChildRecursive(Transform t, string name)
    {
        foreach (Transform c in t)
        {
            if (c.name == name) return c;
            var found = FindChildRecursive(c, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>Animates a score row: fade in → count-up → done.</summary>
    IEnumerator AnimateScoreRow(
        TMP_Text lbl, int from, int to, float delay, float duration,
        string suffix = null, System.Action onComplete = null)
    {
        // Waits in real time because DoWin sets the time scale to 0, under which scaled waits
        // would never end.
        yield return new WaitForSecondsRealtime(delay);
        // A missing label still runs onComplete, so chained steps such as the breakdown, stars and
        // verdict still happen.
        if (lbl == null) { onComplete?.Invoke(); yield break; }

        // Fade label in
        var c0 = lbl.color; c0.a = 0f; lbl.color = c0;
        LeanTween.value(lbl.gameObject, 0f, 1f, 0.18f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(a => { var c = lbl.color; c.a = a; lbl.color = c; });

        // Count-up
        float elapsed = 0f;
        // When duration is 0 or less, the loop is skipped and only the exact final value is
        // written.
        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            float t    = Mathf.Clamp01(elapsed / duration);
            // Exponential ease-out: at t = 0.1, ease = 1 − 2^−1 = 0.5, so half the value appears
            // in the first tenth of the time. At t = 1 the formula gives only about 0.999, so 1 is
            // forced.
            float ease = t < 1f ? 1f - Mathf.Pow(2f, -10f * t) : 1f;
            int   val  = Mathf.RoundToInt(Mathf.Lerp(from, to, ease));
            lbl.text   = suffix != null ? $"{val:N0} {suffix}" : val.ToString("N0");
            yield return null;
        }

        // Ensure exact final value
        lbl.text = suffix != null ? $"{to:N0} {suffix}" : to.ToString("N0");

        // Runs after the final text is written, so chained animations start from a settled row.
        onComplete?.Invoke();
    }

    #endregion

    #region Quiz Reward Feedback

    /// <summary>
    /// Applies one heal of NestedRecess in priority order and shows what was healed. The heal is
    /// applied even when the reward label is absent.
    /// </summary>
    void GrantQuizReward()
    {
        // Priority: player health → weakest tower health → nothing (all full)
        string rewardText;
        Color  rewardColor;

        var player = PlayerHitPoint.Instance;
        if (player != null && !player.IsFullHealth)
        {
            float healed = player.Heal(NestedRecess);
            rewardText   = $"+{Mathf.RoundToInt(healed)} HP  ♥";
            rewardColor  = A_Green;
        }
        else
        {
            var mgr = TowerGameManager.Instance;
            TowerHitPoint weakest = null;
            // The strict less-than keeps the first tower on ties, in the order Integrity,
            // Confidentiality, Availability. Inactive towers are still considered here.
            float minPct = float.MaxValue;
            if (mgr != null)
            {
                foreach (var t in new[] {
                    mgr.IntegrityTowerhitPoint,
                    mgr.ConfidentialityTowerhitPoint,
                    mgr.AvailabilityTowerhitPoint })
                {
                    if (t == null) continue;
                    if (t.HealthPercent < minPct) { minPct = t.HealthPercent; weakest = t; }
                }
            }

            // A tower is healed only if one is below 1. Otherwise all health is full and nothing
            // is healed.
            if (weakest != null && minPct < 1f)
            {
                float healed   = weakest.Heal(NestedRecess);
                // The name is chosen by reference comparison. mgr is non-null here because weakest
                // can only be set inside the mgr check.
                string tName   = weakest == mgr.IntegrityTowerhitPoint       ? "Integrity"
                               : weakest == mgr.ConfidentialityTowerhitPoint ? "Confidentiality"
                               : "Availability";
                rewardText  = $"+{Mathf.RoundToInt(healed)} HP  ➜  {tName}";
                rewardColor = A_Amber;
            }
            else
            {
                rewardText  = "✓  All HP Full!";
                rewardColor = A_Blue;
            }
        }

        // Feedback label ("Correct!")
        if (_qzFeedbackLbl != null) _qzFeedbackLbl.text = "✓  Correct!";

        // Reward label — outline defends against HUD bleed-through
        if (_qzRewardLbl == null) return;

        _qzRewardLbl.text = rewardText;
        _qzRewardLbl.color = new Color(rewardColor.r, rewardColor.g, rewardColor.b, 0f);
        _qzRewardLbl.outlineColor = new Color32(0, 0, 0, 220);
        // The label starts transparent at 55% scale, then pops to 115% over 0.22 s and settles at
        // 100% over 0.12 s.
        _qzRewardLbl.rectTransform.localScale = new Vector3(0.55f, 0.55f, 1f);

        // Cancels tweens still running from an earlier reward, including a pending fade-out, so a
        // quick second answer is not faded or rescaled by the old animation.
        LeanTween.cancel(_qzRewardLbl.gameObject);
        LeanTween.scale(_qzRewardLbl.gameObject, new Vector3(1.15f, 1.15f, 1f), 0.22f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() =>
                LeanTween.scale(_qzRewardLbl.gameObject, Vector3.one, 0.12f)
                    .setIgnoreTimeScale(true)
                    .setEase(LeanTweenType.easeInOutQuad));

        LeanTween.value(_qzRewardLbl.gameObject, 0f, 1f, 0.18f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(a => { var c = _qzRewardLbl.color; c.a = a; _qzRewardLbl.color = c; });

        // The label stays visible for 1.8 s after the pop, then fades out over 0.4 s.
        LeanTween.value(_qzRewardLbl.gameObject, 1f, 0f, 0.40f)
            .setDelay(1.8f).setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeInQuad)
            .setOnUpdate(a => { var c = _qzRewardLbl.color; c.a = a; _qzRewardLbl.color = c; });
    }
    #endregion

    #region Win Helpers

    /// <summary>
    /// Uses the 900 cutoff that also earns 3 stars. For example, 750 gives "Excellent" and 299
    /// falls through to the last line.
    /// </summary>
    static string ScoreVerdict(int total) =>
          total >= 900 ? "Outstanding — Flawless defence!"
        : total >= 700 ? "Excellent — Towers held strong."
        : total >= 500 ? "Good work — Kingdom secured."
        : total >= 300 ? "Defended, but towers took damage."
        :                "Barely made it — train harder!";
    #endregion
}
