using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Win screen. Built hidden under the canvas at Start; DoWin fills and animates it and
/// ApplyWinTheme recolours it, both through the _win fields and child names set here.
/// </summary>
public partial class GameUISystem : MonoBehaviour
{
    /// <summary>
    /// Fills fields this partial class owns but does not create here: _winCellImgs needs at least 6
    /// slots, and _winStarImgs, _winStarLbls, _winBdRowLbls and _winBdRowVals need at least 3 each.
    /// _canvas must exist before this runs.
    /// </summary>
    void BuildWinScreen()
    {
        // Top-left anchored box inside p; x/y are distances from p's top-left corner.
        RectTransform Box(string n, Transform p, float x, float y, float w, float h)
        {
            // y is negated because UI y grows upward. For example, Box(n, p, 48, 134, w, h) puts
            // the box's top-left corner 48 right of and 134 below p's top-left corner.
            var rt = R(n, p, new Vector2(w, h));
            AnchorPivot(rt, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
            rt.anchoredPosition = new Vector2(x, -y);
            return rt;
        }
        TextMeshProUGUI Txt(string n, Transform p, string s, int fs, FontStyles st, Color c, F role,
                            float x, float y, float w, float h, TextAlignmentOptions al)
        {
            var t = Lbl(n, p, s, fs, st, c, role);
            AnchorPivot(t.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
            t.rectTransform.sizeDelta = new Vector2(w, h);
            t.rectTransform.anchoredPosition = new Vector2(x, -y);
            // Wrapping is off, so text longer than w spills sideways instead of growing into the
            // row below.
            t.alignment = al; t.enableWordWrapping = false;
            return t;
        }

        // Stretch-to-fill overlay that blocks the HUD; starts fully transparent (DoWin dims it).
        _winRT = R("WinScreen", _canvas.transform, Vector2.zero);
        // Stretch alone keeps any size the object already had. A zero sizeDelta makes the overlay
        // match the canvas exactly.
        Stretch(_winRT); _winRT.sizeDelta = Vector2.zero;
        _winOverlayImg = _winRT.gameObject.AddComponent<Image>();
        // The alpha is 0 but the Image is still a raycast target, so the hidden-looking overlay
        // already takes clicks meant for the HUD.
        _winOverlayImg.color = new Color(0.80f, 0.82f, 0.86f, 0f);

        // Glow, shadow and card are direct children of the root, in that draw order, so DoWin
        // can pop all three in by name.
        float cw = CardW, ch = CardH, pad = 48f;
        // The glow is 120 larger than the card, so it shows 60 on each side. The shadow below is
        // 24 larger, so it shows 12 on each side, shifted 8 down.
        var glow = R("Glow", _winRT, new Vector2(cw + 120f, ch + 120f));
        FillImg(glow, new Color(A_Gold.r, A_Gold.g, A_Gold.b, 0.16f), _roundLg).raycastTarget = false;
        var shadow = R("CardBd", _winRT, new Vector2(cw + 24f, ch + 24f));
        shadow.anchoredPosition = new Vector2(0f, -8f);
        FillImg(shadow, new Color(0f, 0f, 0f, 0.18f), _roundLg).raycastTarget = false;
        var card = R("Card", _winRT, new Vector2(cw, ch));
        _winCardImg = FillImg(card, L_Bg, _roundLg);
        ApplyBlur(_winCardImg);

        // Header: title, verdict (text set by DoWin), divider.
        float inner = cw - pad * 2f;
        _winTitleLbl = Txt("Title", card, "Kingdom Defended!", 34, FontStyles.Bold, L_Ttl, F.Heading,
                           pad, 40f, inner, 48f, TextAlignmentOptions.Center);
        _winSubLbl = Txt("Sub", card, "", 14, FontStyles.Normal, L_Bdy, F.Body,
                         pad, 92f, inner, 26f, TextAlignmentOptions.Center);
        var hdrDiv = Box("HdrDiv", card, pad, 134f, inner, 1f);
        _winHdrDivImg = hdrDiv.gameObject.AddComponent<Image>();
        _winHdrDivImg.color = L_Div;

        // Bento grid: three cells on top (time, trophy + score, stars), three below (points).
        float gap = 16f, colW = (inner - gap * 2f) / 3f;
        // row2Y = 156 + 230 + 16 = 402, so the second row starts one gap below the first.
        float row1Y = 156f, row1H = 230f, row2Y = row1Y + row1H + gap, row2H = 120f;
        var cells = new RectTransform[6];
        for (int i = 0; i < 6; i++)
        {
            // i % 3 picks the column and i < 3 picks the row. Cell 4 sits at x = pad + colW + gap,
            // y = 402, and is 120 high.
            cells[i] = Box("Cell" + i, card, pad + (i % 3) * (colW + gap), i < 3 ? row1Y : row2Y, colW, i < 3 ? row1H : row2H);
            _winCellImgs[i] = FillImg(cells[i], L_Sur, _round);
        }

        // Cell 0: completion time.
        WinIcon(Box("Icon", cells[0], (colW - 56f) * 0.5f, 28f, 56f, 56f), Icons?.WinTimeClock, "⏱", 56f, L_Ttl);
        Txt("Eye", cells[0], "COMPLETION TIME", 11, FontStyles.Bold, L_Lo, F.Sub,
            0f, 104f, colW, 18f, TextAlignmentOptions.Center).characterSpacing = 2.2f;
        _winTimeDisplayLbl = Txt("Time", cells[0], "0s", 36, FontStyles.Bold, L_Ttl, F.Heading,
                                 0f, 132f, colW, 60f, TextAlignmentOptions.Center);

        // Cell 1 (centre): trophy and the big score.
        var trophy = Box("Trophy", cells[1], (colW - 84f) * 0.5f, 20f, 84f, 84f);
        WinIcon(trophy, Icons?.WinTrophy, "🏆", 84f, A_Gold);
        _winScoreEyeLbl = Txt("ScoreEye", cells[1], "FINAL SCORE", 11, FontStyles.Bold, L_Lo, F.Sub,
                              0f, 112f, colW, 18f, TextAlignmentOptions.Center);
        _winScoreEyeLbl.characterSpacing = 2.2f;
        _winBigScoreLbl = Txt("ScoreNum", cells[1], "0", 56, FontStyles.Bold, L_Ttl, F.Heading,
                              0f, 136f, colW, 72f, TextAlignmentOptions.Center);

        // Cell 2: three stars (round plate + star icon child + threshold caption) and the count.
        Txt("Eye", cells[2], "STARS EARNED", 11, FontStyles.Bold, L_Lo, F.Sub,
            0f, 16f, colW, 18f, TextAlignmentOptions.Center).characterSpacing = 2.2f;
        // Three 72 plates and two 24 gaps are 264 wide, and starX centres that span. If colW is
        // under 264, starX is negative and the stars overhang the cell.
        float starSz = 72f, starGap = 24f, starX = (colW - (starSz * 3f + starGap * 2f)) * 0.5f;
        string[] starCaps = { "WIN", "600+", "900+" };
        for (int i = 0; i < 3; i++)
        {
            var star = Box("Star" + i, cells[2], starX + i * (starSz + starGap), 44f, starSz, starSz);
            _winStarImgs[i] = star.gameObject.AddComponent<Image>();
            _winStarImgs[i].sprite = _circ;
            _winStarImgs[i].color = new Color(1f, 1f, 1f, 0.05f);
            WinIcon(star, Icons?.WinStarEmpty, "★", starSz - 20f, new Color(0.24f, 0.26f, 0.32f));
            // The caption is a child of the plate and sits 78 below its top, just under the 72
            // plate.
            var cap = Txt("Cap", star, starCaps[i], 10, FontStyles.Bold, L_Lo, F.Sub,
                          0f, starSz + 6f, starSz, 18f, TextAlignmentOptions.Center);
            // Without a star sprite WinIcon leaves a glyph label, which DoWin tints instead.
            var glyph = star.Find("Ico")?.GetComponent<TextMeshProUGUI>();
            _winStarLbls[i] = glyph != null ? glyph : cap;
        }
        _winStarCountLbl = Txt("StarCount", cells[2], "0 / 3", 22, FontStyles.Bold, L_Lo, F.Heading,
                               0f, 164f, colW, 44f, TextAlignmentOptions.Center);

        // Cells 3–5: time points, tower health points, and tower plus player health points (DoWin's subtotal).
        var ptIcons = new[] { Icons?.WinTimeMedal, Icons?.WinShield, Icons?.WinPlayerHeart };
        string[] ptGlyphs = { "🏅", "🛡", "❤" };
        string[] ptNames  = { "TIME SCORE", "TOWER HEALTH", "TOWER + PLAYER" };
        var ptLbls = new TextMeshProUGUI[3];
        var ptVals = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            var cell = cells[3 + i];
            // The icon is centred vertically: (120 - 56) / 2 = 32 from the cell top.
            WinIcon(Box("Icon", cell, 24f, (row2H - 56f) * 0.5f, 56f, 56f), ptIcons[i], ptGlyphs[i], 56f, L_Ttl);
            // The text starts at 96, past the icon (24 + 56) plus 16 of space. Its width, colW -
            // 120, leaves a 24 right margin.
            ptLbls[i] = Txt("Eye", cell, ptNames[i], 11, FontStyles.Bold, L_Lo, F.Sub,
                            96f, 26f, colW - 120f, 18f, TextAlignmentOptions.Left);
            ptLbls[i].characterSpacing = 1.5f;
            ptVals[i] = Txt("Val", cell, "0 pts", 28, FontStyles.Bold, L_Ttl, F.Heading,
                            96f, 48f, colW - 120f, 44f, TextAlignmentOptions.Left);
        }
        _winScoreTimeLbl = ptLbls[0]; _winScoreHealthLbl = ptLbls[1];
        _winScoreTimeVal = ptVals[0]; _winScoreTowerHealthVal = ptVals[1]; _winScorePlayerHealthVal = ptVals[2];

        // TOTAL row.
        float totalY = row2Y + row2H + gap;
        _winScoreTotalLbl = Txt("TotalLbl", card, "TOTAL", 16, FontStyles.Bold, L_Bdy, F.Sub,
                                pad, totalY, inner * 0.5f, 40f, TextAlignmentOptions.MidlineLeft);
        _winScoreTotalVal = Txt("TotalVal", card, "0", 28, FontStyles.Bold, L_Ttl, F.Heading,
                                pad + inner * 0.5f, totalY, inner * 0.5f, 40f, TextAlignmentOptions.Center);

        // Score bar: "Card/BarTrack" holds the fill DoWin widens to Total / 1200 of the track.
        float barY = totalY + 52f;
        var track = Box("BarTrack", card, pad, barY, inner, 14f);
        FillImg(track, new Color(0f, 0f, 0f, 0.08f), _circ);
        var fill = R("Fill", track);
        // Anchored to the left edge, stretched to the track's height, with the pivot on the left.
        // The zero sizeDelta gives zero width, so setting the width grows the fill rightward only.
        // A total of 600 fills half the track.
        AnchorPivot(fill, V2(0f, 0f), V2(0f, 1f), V2(0f, 0.5f));
        fill.sizeDelta = Vector2.zero;
        _winScoreBar = FillImg(fill, L_Act, _circ);
        _winBarLbl = Txt("BarLbl", card, "Score out of 1,200", 11, FontStyles.Normal, L_Lo, F.Sub,
                         pad, barY + 20f, inner, 18f, TextAlignmentOptions.Center);

        // Breakdown popup: hidden through its CanvasGroup until the TOTAL row completes.
        float bdH = 148f;
        // Starts 50 below the bar, clearing the bar label at barY + 20 (18 high).
        _winBreakdownRT = Box("Breakdown", card, pad, barY + 50f, inner, bdH);
        _winBdImg = FillImg(_winBreakdownRT, L_Sur, _round);
        _winBreakdownCG = _winBreakdownRT.gameObject.AddComponent<CanvasGroup>();
        _winBreakdownCG.alpha = 0f;
        _winBdEyeLbl = Txt("Eye", _winBreakdownRT, "SCORE BREAKDOWN", 11, FontStyles.Bold, L_Lo, F.Sub,
                           24f, 12f, inner - 48f, 18f, TextAlignmentOptions.Left);
        _winBdEyeLbl.characterSpacing = 2.2f;
        var bdIcons = new[] { Icons?.WinTimeClock, Icons?.WinShield, Icons?.WinPlayerHeart };
        string[] bdGlyphs = { "⏱", "🛡", "❤" };
        string[] bdNames  = { "Completion time", "Tower health", "Player health" };
        for (int i = 0; i < 3; i++)
        {
            // Rows sit at 40, 74 and 108. The last ends at 136, inside the 148 box height.
            float y = 40f + i * 34f;
            WinIcon(Box("Icon" + i, _winBreakdownRT, 24f, y, 28f, 28f), bdIcons[i], bdGlyphs[i], 28f, L_Ttl);
            _winBdRowLbls[i] = Txt("Row" + i, _winBreakdownRT, bdNames[i], 14, FontStyles.Normal, L_Bdy, F.Body,
                                   64f, y, inner * 0.5f, 28f, TextAlignmentOptions.MidlineLeft);
            _winBdRowVals[i] = Txt("Val" + i, _winBreakdownRT, "0", 14, FontStyles.Bold, L_Ttl, F.Heading,
                                   inner * 0.5f, y, inner * 0.5f - 24f, 28f, TextAlignmentOptions.Center);
        }
        _winBdTimeVal = _winBdRowVals[0]; _winBdTowerHealthVal = _winBdRowVals[1]; _winBdPlayerHealthVal = _winBdRowVals[2];

        // Buttons: replay (restart like the game-over card) and feedback (wired by DoWin).
        float btnY = barY + 50f + bdH + 18f, btnH = 56f, btnW = (inner - gap) * 0.5f;
        var replayRT = Box("ReplayBtn", card, pad, btnY, btnW, btnH);
        _winReplayBtnImg = FillImg(replayRT, new Color(0f, 0f, 0f, 0.08f), _round);
        var replayLbl = Lbl("L", replayRT, "↺  Play Again", 16, FontStyles.Bold, L_Act);
        Stretch(replayLbl.rectTransform); replayLbl.rectTransform.offsetMin = replayLbl.rectTransform.offsetMax = Vector2.zero;
        replayLbl.alignment = TextAlignmentOptions.Center;
        var replayBtn = replayRT.gameObject.AddComponent<Button>();
        StyleBtn(replayBtn, _winReplayBtnImg);
        replayBtn.onClick.AddListener(() => {
            // Time.timeScale survives scene loads, so it is reset before either restart path.
            Time.timeScale = 1f;
            // Without a GameOverManager, the active scene is reloaded by its build index.
            if (GameOverManager.Instance != null) GameOverManager.Instance.Restart();
            else UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        });

        var fbRT = Box("FeedbackBtn", card, pad + btnW + gap, btnY, btnW, btnH);
        _winFeedbackBtnImg = FillImg(fbRT, A_Gold, _round);
        DropShadow(fbRT.gameObject, new Vector2(0, -2f));
        _winFeedbackLbl = Lbl("L", fbRT, "Please Leave Us Some Feedback", 16, FontStyles.Bold, Color.white);
        Stretch(_winFeedbackLbl.rectTransform); _winFeedbackLbl.rectTransform.offsetMin = _winFeedbackLbl.rectTransform.offsetMax = Vector2.zero;
        _winFeedbackLbl.alignment = TextAlignmentOptions.Center;
        StyleBtn(fbRT.gameObject.AddComponent<Button>(), _winFeedbackBtnImg);

        // The screen is built hidden and only shown by DoWin.
        _winRT.gameObject.SetActive(false);
    }
}
