/*
 * Builds and animates two overlays of the game UI: a "Deep Dive" panel showing the selected info
 * item's longer text, and a pause button with a pause menu of eight action rows. OpenLearnMore and
 * CloseLearnMore share the _lmOpen flag and cancel each other's tweens on the same panel object,
 * so quick toggling never leaves two slides fighting. On mobile the panels slide vertically from
 * below; on desktop they slide horizontally. BuildPauseBtn and BuildPauseMenu create their objects
 * in code and keep images and labels in fields so other methods can restyle them later. Every
 * tween ignores time scale, so it still runs when Time.timeScale is zero.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class GameUISystem : MonoBehaviour
{
    private void OpenLearnMore()
    {
        // Does nothing when no info item is selected or the panel is already open, so repeated
        // calls are harmless.
        if (_sCurrentInfo == null || _lmOpen) return;

        _lmOpen = true;
        _lmTitle.text = _sCurrentInfo.Title + " — Deep Dive";
        // Falls back to the short Body only when MoreBody is null; an empty MoreBody is shown as
        // empty.
        _lmBody.text = _sCurrentInfo.MoreBody ?? _sCurrentInfo.Body;
        // The theme is applied on every open, before the panel becomes visible.
        ApplySidebarTheme();
        _lmRT.gameObject.SetActive(true);
        // Cancels a close slide still running, so its completion cannot deactivate the panel
        // after it has reopened.
        LeanTween.cancel(_lmRT.gameObject);

        if (IsMobile)
        {
            // On mobile, hiddenY sits below the anchor by 540 plus half a card height plus the
            // margin; with CardH 200 and ToastMargin 20 that is -(540 + 100 + 20) = -660.
            float shownY = 28f;
            float hiddenY = -(540f + CardH * 0.5f + ToastMargin);
            // Moves the panel to the end of its parent's children so it draws above its siblings.
            _lmRT.SetAsLastSibling();
            _lmRT.anchoredPosition = new Vector2(0f, hiddenY);
            // easeOutBack overshoots shownY slightly before settling, over 0.46 seconds.
            LeanTween.value(_lmRT.gameObject, hiddenY, shownY, 0.46f)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeOutBack)
                .setOnUpdate((float y) => SetAY(_lmRT, y));
            return;
        }

        // On desktop the panel rests just right of the sidebar, SidebarW + SidebarGap from its
        // anchor, and starts SidebarW + ToastMargin to the left of it.
        float shownX = SidebarW + SidebarGap;
        float hiddenX = -(SidebarW + ToastMargin);
        // The start position is reset on every open, so a close cut short by the cancel above
        // still slides in from fully hidden.
        _lmRT.anchoredPosition = new Vector2(hiddenX, 0f);
        LeanTween.value(_lmRT.gameObject, hiddenX, shownX, 0.46f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeOutBack)
            .setOnUpdate((float x) => SetAX(_lmRT, x));
    }

    private void CloseLearnMore()
    {
        // Does nothing when already closed.
        if (!_lmOpen) return;

        _lmOpen = false;
        // Any quiz attached to the panel is closed at once, without animation, before the
        // slide-out starts.
        CloseQuizImmediate();
        // Stops an opening slide still in progress so the two tweens don't drive the same axis.
        LeanTween.cancel(_lmRT.gameObject);

        if (IsMobile)
        {
            float hiddenY = -(540f + CardH * 0.5f + ToastMargin);
            // Starts from the current y rather than the shown position, so closing mid-open
            // reverses without a jump. The panel is deactivated only when the slide completes.
            LeanTween.value(_lmRT.gameObject, _lmRT.anchoredPosition.y, hiddenY, 0.3f)
                .setIgnoreTimeScale(true)
                .setEase(LeanTweenType.easeInBack)
                .setOnUpdate((float y) => SetAY(_lmRT, y))
                .setOnComplete(() => _lmRT.gameObject.SetActive(false));
            return;
        }

        // Same slide-out on the x axis for desktop.
        float hiddenX = -(SidebarW + ToastMargin);
        LeanTween.value(_lmRT.gameObject, _lmRT.anchoredPosition.x, hiddenX, 0.3f)
            .setIgnoreTimeScale(true)
            .setEase(LeanTweenType.easeInBack)
            .setOnUpdate((float x) => SetAX(_lmRT, x))
            .setOnComplete(() => _lmRT.gameObject.SetActive(false));
    }

    private void BuildPauseBtn()
    {
        // A null Icons object and a missing PauseButton sprite both lead to the text glyph below.
        bool hasIcon = Icons?.PauseButton != null;
        // Mobile with a sprite gives 76, mobile without one gives 56, and desktop is 38 whether or
        // not a sprite exists.
        float size = IsMobile && hasIcon ? 76f : IsMobile ? 56f : 38f;

        RectTransform btnRT = R("PauseBtn", _canvas.transform, new Vector2(size, size));
        if (IsMobile)
        {
            // Mobile pins the button to the top-right corner, inset 16 on both axes; desktop
            // centres it on the top edge, 14 down.
            AnchorPivot(btnRT, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
            btnRT.anchoredPosition = new Vector2(-16f, -16f);
        }
        else
        {
            AnchorPivot(btnRT, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f));
            btnRT.anchoredPosition = new Vector2(0f, -14f);
        }

        Image bg = btnRT.gameObject.AddComponent<Image>();
        bg.sprite = _circ;
        bg.type = Image.Type.Simple;
        bg.color = Color.white;
        // Kept in a field so other methods can reach the background after building.
        _pauseBtnImg = bg;
        ApplyBlur(bg);

        if (hasIcon)
        {
            var icon = new GameObject("Ico");
            icon.transform.SetParent(btnRT, false);
            RectTransform iconRT = icon.AddComponent<RectTransform>();
            iconRT.anchorMin = iconRT.anchorMax = iconRT.pivot = V2(0.5f, 0.5f);
            // The icon is inset 7 on each side, so a 76 button holds a 62 icon.
            iconRT.sizeDelta = new Vector2(size - 14f, size - 14f);
            iconRT.anchoredPosition = Vector2.zero;
            _pauseIconImg = icon.AddComponent<Image>();
            _pauseIconImg.sprite = Icons.PauseButton;
            _pauseIconImg.preserveAspect = true;
            // Black only on mobile in light mode; white otherwise.
            _pauseIconImg.color = IsMobile && !DarkMode ? Color.black : Color.white;
        }
        else
        {
            TextMeshProUGUI glyph = Lbl("L", btnRT, "⏸", 14, FontStyles.Normal, L_Ttl, F.Sub);
            glyph.rectTransform.sizeDelta = new Vector2(size, size);
            glyph.alignment = TextAlignmentOptions.Center;
        }

        Button btn = btnRT.gameObject.AddComponent<Button>();
        btn.targetGraphic = bg;
        // These tints multiply the white background, so hover and press only darken it slightly.
        btn.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            pressedColor = new Color(0.9f, 0.9f, 0.9f),
            selectedColor = Color.white,
            disabledColor = Color.white,
            colorMultiplier = 1f,
            fadeDuration = 0.08f
        };
        btn.onClick.AddListener(TogglePause);
    }

    private void BuildPauseMenu()
    {
        // Full-screen backdrop that closes the menu when clicked.
        RectTransform backdropRT = R("Backdrop", _canvas.transform, Vector2.zero);
        // Stretched over the whole canvas with zero offsets.
        Stretch(backdropRT, default(Vector2), default(Vector2));
        // Index 0 places it behind every other canvas child, so it only gets clicks that land on
        // nothing else.
        backdropRT.SetSiblingIndex(0);
        _backdrop = backdropRT.gameObject.AddComponent<Image>();
        // A fully transparent Image still receives clicks, which is what lets the backdrop close
        // the menu.
        _backdrop.color = new Color(0f, 0f, 0f, 0f);
        Button backdropBtn = backdropRT.gameObject.AddComponent<Button>();
        backdropBtn.targetGraphic = _backdrop;
        // Every state is white so clicking the backdrop shows no tint.
        backdropBtn.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = Color.white,
            pressedColor = Color.white,
            selectedColor = Color.white,
            disabledColor = Color.white,
            colorMultiplier = 1f,
            fadeDuration = 0f
        };
        backdropBtn.onClick.AddListener(() => ClosePause(false));
        // Stays hidden until the menu is opened.
        backdropRT.gameObject.SetActive(false);

        // Menu panel
        float menuH = IsMobile ? 120f : 481f;
        float menuW = IsMobile ? 1920f : PauseW;
        _pmRT = R("PauseMenu", _canvas.transform, new Vector2(menuW, menuH));
        if (IsMobile)
        {
            _pmRT.anchorMin = V2(0f, 0f);
            _pmRT.anchorMax = V2(1f, 0f);
            _pmRT.pivot = V2(0.5f, 0f);
            // Anchored along the bottom edge with zero width delta, so the width follows the
            // parent and the 1920 passed to R is overridden. Here _pmHidden and _pmShown are y
            // values: the menu hides its own height plus the margin below the edge.
            _pmRT.sizeDelta = new Vector2(0f, menuH);
            _pmHidden = -(menuH + ToastMargin);
            _pmShown = 0f;
            _pmRT.anchoredPosition = new Vector2(0f, _pmHidden);
        }
        else
        {
            // On desktop _pmHidden and _pmShown are x values instead: hidden is pushed PauseW + 8
            // right of the top-right corner, shown is 18 in from it.
            AnchorPivot(_pmRT, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
            _pmHidden = PauseW + 8f;
            _pmShown = -18f;
            _pmRT.anchoredPosition = new Vector2(_pmHidden, -18f);
        }
        _pmPanel = FillImg(_pmRT, L_Bg, _round);
        ApplyBlur(_pmPanel);

        // Title and divider
        RectTransform titleRT = R("Title", _pmRT, Vector2.zero);
        AnchorPivot(titleRT, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        titleRT.sizeDelta = new Vector2(0f, 60f);
        _pmTitleLbl = Lbl("L", titleRT, "Paused", 18, FontStyles.Bold, L_Ttl, F.Heading);
        // The label width is PauseW on both layouts.
        _pmTitleLbl.rectTransform.sizeDelta = new Vector2(PauseW, 60f);
        _pmTitleLbl.alignment = TextAlignmentOptions.Center;

        RectTransform topDivRT = R("TDiv", _pmRT, Vector2.zero);
        AnchorPivot(topDivRT, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        topDivRT.anchoredPosition = new Vector2(0f, -60f);
        topDivRT.sizeDelta = new Vector2(0f, 1f);
        _pmTopDivImg = topDivRT.gameObject.AddComponent<Image>();
        _pmTopDivImg.color = L_Div;

        // Menu rows
        var rows = new (Sprite icon, string glyph, string label, Color accent, Color accentBg)[]
        {
            (Icons?.Resume, "▶", "Resume", A_Green, A_GreenD),
            (Icons?.Restart, "↺", "Restart", A_Amber, A_AmberD),
            (Icons?.Mute, "🔇", "Mute", A_Slate, A_SlateD),
            (Icons?.KnowledgeDome, "📚", "Knowledge Dome", A_Violet, A_VioletD),
            (Icons?.DarkModeOn, "🌙", "Dark Mode", A_Blue, A_BlueD),
            (Icons?.Instructions, "❓", "Instructions", A_Blue, A_BlueD),
            (Icons?.Quit, "✕", "Quit Game", A_Red, A_RedD),
            (Icons?.Feedback, "💬", "Give Feedback", A_Green, A_GreenD)
        };

        float iconSize = 30f;
        // Row order fixes each row's index: index 2 (Mute) and 4 (Dark Mode) are singled out
        // below, and the index is what OnPauseBtn receives, so reordering rows changes which
        // action a click runs. When Icons is null every sprite is null and each row uses its
        // glyph.
        for (int k = 0; k < rows.Length; k++)
        {
            // Copies the loop counter so each click handler keeps its own row number; capturing k
            // itself would give every handler the final value of k.
            int index = k;
            var row = rows[k];

            RectTransform rowRT;
            if (IsMobile)
            {
                // Eight equal cells across 1920, 240 each; row 3 starts at x = 720.
                float cellW = 1920f / rows.Length;
                rowRT = R(row.label, _pmRT, new Vector2(cellW, 120f));
                AnchorPivot(rowRT, V2(0f, 0f), V2(0f, 0f), V2(0f, 0f));
                rowRT.anchoredPosition = new Vector2(k * cellW, 8.5f);
            }
            else
            {
                // Rows stack downward from 61 below the top, just under the divider at 60, each
                // NestedRecess tall.
                float top = -(61f + k * NestedRecess);
                rowRT = R(row.label, _pmRT, Vector2.zero);
                AnchorPivot(rowRT, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
                rowRT.offsetMin = new Vector2(0f, top - NestedRecess);
                rowRT.offsetMax = new Vector2(0f, top);
            }

            Image rowBg = FillImg(rowRT, L_Bg, null);
            // _pmBtnBgs and _pmBtnLbls must hold at least eight entries, one per row index.
            _pmBtnBgs[k] = rowBg;

            if (IsMobile)
            {
                float plateSize = 48f;
                RectTransform plateRT = R("IP", rowRT, new Vector2(plateSize, plateSize));
                AnchorPivot(plateRT, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f));
                plateRT.anchoredPosition = new Vector2(0f, -10f);
                FillImg(plateRT, row.accentBg, MkRound(CornerTex, CornerTex, (int)(plateSize / 2f)));

                TextMeshProUGUI glyphLbl = null;
                Image iconImg = null;
                if (row.icon != null)
                {
                    var iconGo = new GameObject("IcoImg");
                    iconGo.transform.SetParent(plateRT, false);
                    RectTransform iconRT = iconGo.AddComponent<RectTransform>();
                    iconRT.anchorMin = iconRT.anchorMax = iconRT.pivot = V2(0.5f, 0.5f);
                    // The icon is inset by ToastGap inside the 48 plate.
                    iconRT.sizeDelta = new Vector2(plateSize - ToastGap, plateSize - ToastGap);
                    iconRT.anchoredPosition = Vector2.zero;
                    iconImg = iconGo.AddComponent<Image>();
                    iconImg.sprite = row.icon;
                    iconImg.preserveAspect = true;
                }
                else
                {
                    glyphLbl = Lbl("I", plateRT, row.glyph, 18, FontStyles.Bold, row.accent, F.Sub);
                    glyphLbl.rectTransform.sizeDelta = new Vector2(plateSize, plateSize);
                    glyphLbl.alignment = TextAlignmentOptions.Center;
                }

                TextMeshProUGUI label = Lbl("L", rowRT, row.label, 18, FontStyles.Bold, L_Lo);
                AnchorPivot(label.rectTransform, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
                label.rectTransform.sizeDelta = new Vector2(0f, 22f);
                label.rectTransform.anchoredPosition = new Vector2(0f, 8f);
                label.alignment = TextAlignmentOptions.Center;
                _pmBtnLbls[k] = label;

                // Mute and Dark Mode keep references to their label and icon parts so they can be
                // updated when toggled; exactly one of glyphLbl and iconImg is null, depending on
                // whether the row has a sprite.
                if (k == 2)
                {
                    _muteLbl = label;
                    _muteIconBg = plateRT.GetComponent<Image>();
                    _muteIconLbl = glyphLbl;
                    _muteIconImg = iconImg;
                }
                if (k == 4)
                {
                    _darkModeLbl = label;
                    _darkModeIconBg = plateRT.GetComponent<Image>();
                    _darkModeIconLbl = glyphLbl;
                    _darkModeIconImg = iconImg;
                }
            }
            else
            {
                // The plate sits 18 from the row's left edge and is 30 wide, so it ends at 48.
                RectTransform plateRT = R("IP", rowRT, new Vector2(iconSize, iconSize));
                AnchorPivot(plateRT, V2(0f, 0.5f), V2(0f, 0.5f), V2(0f, 0.5f));
                plateRT.anchoredPosition = new Vector2(18f, 0f);
                FillImg(plateRT, row.accentBg, MkRound(CornerTex, CornerTex, 8));

                TextMeshProUGUI glyphLbl = null;
                Image iconImg = null;
                if (row.icon != null)
                {
                    var iconGo = new GameObject("IcoImg");
                    iconGo.transform.SetParent(plateRT, false);
                    RectTransform iconRT = iconGo.AddComponent<RectTransform>();
                    iconRT.anchorMin = iconRT.anchorMax = iconRT.pivot = V2(0.5f, 0.5f);
                    iconRT.sizeDelta = new Vector2(iconSize - 8f, iconSize - 8f);
                    iconRT.anchoredPosition = Vector2.zero;
                    iconImg = iconGo.AddComponent<Image>();
                    iconImg.sprite = row.icon;
                    iconImg.preserveAspect = true;
                }
                else
                {
                    glyphLbl = Lbl("I", plateRT, row.glyph, 13, FontStyles.Bold, row.accent, F.Sub);
                    glyphLbl.rectTransform.sizeDelta = new Vector2(iconSize, iconSize);
                    glyphLbl.alignment = TextAlignmentOptions.Center;
                }

                TextMeshProUGUI label = Lbl("L", rowRT, row.label, 13, FontStyles.Bold, L_Ttl);
                AnchorPivot(label.rectTransform, V2(0f, 0.5f), V2(1f, 0.5f), V2(0f, 0.5f));
                // The label starts at 60, leaving 12 of space after the plate's right edge at 48.
                label.rectTransform.offsetMin = new Vector2(60f, 0f);
                label.rectTransform.offsetMax = new Vector2(-16f, 0f);
                // Set after the offsets so the height becomes NestedRecess, centred on the row's
                // vertical midpoint.
                label.rectTransform.sizeDelta = new Vector2(label.rectTransform.sizeDelta.x, NestedRecess);
                label.alignment = TextAlignmentOptions.MidlineLeft;
                _pmBtnLbls[k] = label;

                RectTransform divRT = R("Div", rowRT, Vector2.zero);
                AnchorPivot(divRT, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
                // The row divider starts at 60 to line up with the label text and runs to the
                // right edge, 1 pixel high at the row's bottom.
                divRT.offsetMin = new Vector2(60f, 0f);
                divRT.offsetMax = new Vector2(0f, 0f);
                divRT.sizeDelta = new Vector2(divRT.sizeDelta.x, 1f);
                // _pmRowDivs is filled only on desktop; on mobile its entries are never set.
                _pmRowDivs[k] = divRT.gameObject.AddComponent<Image>();
                _pmRowDivs[k].color = L_Div;

                if (k == 2)
                {
                    _muteLbl = label;
                    _muteIconBg = plateRT.GetComponent<Image>();
                    _muteIconLbl = glyphLbl;
                    _muteIconImg = iconImg;
                }
                if (k == 4)
                {
                    _darkModeLbl = label;
                    _darkModeIconBg = plateRT.GetComponent<Image>();
                    _darkModeIconLbl = glyphLbl;
                    _darkModeIconImg = iconImg;
                }
            }

            Button rowBtn = rowRT.gameObject.AddComponent<Button>();
            rowBtn.targetGraphic = rowBg;
            // Rows show T_Bg normally and T_Rsd on hover or press, fading over 0.07 seconds.
            rowBtn.colors = new ColorBlock
            {
                normalColor = T_Bg,
                highlightedColor = T_Rsd,
                pressedColor = T_Rsd,
                selectedColor = T_Bg,
                disabledColor = T_Bg,
                colorMultiplier = 1f,
                fadeDuration = 0.07f
            };
            rowBtn.onClick.AddListener(() => OnPauseBtn(index));
        }

        // The menu starts hidden, and BuildInstructions runs only after all eight rows exist.
        _pmRT.gameObject.SetActive(false);
        BuildInstructions();
    }
}
