/*
 * Builds and animates two slide-in panels of the game UI and dismisses toast cards. BuildSidebar
 * and BuildLearnMorePanel each create their hierarchy once, park it at an offscreen position and
 * deactivate it. OpenSidebar fills the sidebar from an EInfo, freezes time if it is running, and
 * slides the panel in with tweens that ignore timeScale. CloseAll slides out the quiz, Learn More
 * and sidebar panels in a staggered order, then either reopens the dome or restores timeScale. On
 * mobile each panel is a centered card that moves vertically; otherwise it is left-anchored and
 * moves horizontally, sharing the _sOpen, _lmOpen, _qzOpen and _sPaused flags.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public partial class GameUISystem : MonoBehaviour
{
    /// <summary>
    /// Slides a toast card to _toastHiddenY and destroys it. The card's coroutine and any running
    /// tweens on it are stopped first, so no other animation or routine keeps moving the card while
    /// it leaves.
    /// </summary>
    private void DismissToast(ToastCard card, bool tapOpened)
    {
        if (card.Co != null) StopCoroutine(card.Co);
        LeanTween.cancel(card.RT.gameObject);
        // The tween starts from the card's current y, so a card dismissed mid-slide continues from
        // where it is instead of jumping. The null check covers a card whose object was already
        // destroyed before the tween completed.
        float fromY = card.RT.anchoredPosition.y; LeanTween.value(card.RT.gameObject, fromY, _toastHiddenY, 0.26f).setEase(LeanTweenType.easeInBack).setOnUpdate(y => SetAY(card.RT, y)).setOnComplete(() => { if (card.RT != null) Object.Destroy(card.RT.gameObject); });
    }
    #region Sidebar

    /// <summary>
    /// panelW and panelH2 are only used by the desktop branch; on mobile the root is a CardW by
    /// CardH card centered on the canvas.
    /// </summary>
    private void BuildSidebar()
    {
        float panelH = 1080f * SidebarHeightFraction;
        float panelW = IsMobile ? 1920f : SidebarW;
        float panelH2 = IsMobile ? SheetH : panelH;
        if (IsMobile)
        {
            _sRT = R("Sidebar", _canvas.transform, new Vector2(CardW, CardH));
            _sRT.anchorMin = V2(0.5f, 0.5f); _sRT.anchorMax = V2(0.5f, 0.5f);
            _sRT.pivot = V2(0.5f, 0.5f); _sRT.sizeDelta = new Vector2(CardW, CardH);
            // Mobile shown position is 70 above center. Hidden puts the card's center at -(540 +
            // CardH/2 + ToastMargin), so its top edge sits ToastMargin below y = -540; with CardH
            // 600 and ToastMargin 20 that is -860.
            _sShown = 70f; _sHidden = -(540f + CardH * 0.5f + ToastMargin);
            _sRT.anchoredPosition = new Vector2(0, _sHidden);
        }
        else
        {
            _sRT = R("Sidebar", _canvas.transform, new Vector2(panelW, panelH2));
            AnchorPivot(_sRT, V2(0f, 0.5f), V2(0f, 0.5f), V2(0f, 0.5f));
            
            // The pivot is on the left edge, and the root is SidebarW wide on desktop. An x of
            // -SidebarW - 4 therefore leaves the right edge 4 units past the anchor.
            _sHidden = -SidebarW - 4f; _sShown = 0f;
            _sRT.anchoredPosition = new Vector2(_sHidden, 0);
        }

        // Card
        float cardInset = IsMobile ? 48f : 0f;
        // On mobile the visible card is inset 48 units on each side of the root rect; on desktop
        // it fills the root.
        var card    = R("Card", _sRT, Vector2.zero); Stretch(card); card.offsetMin = new Vector2(cardInset, 0f); card.offsetMax = new Vector2(-cardInset, 0f);
        _sPanel     = FillImg(card, IsMobile ? L_Sur : L_Bg, _round);
        ApplyBlur(_sPanel);

        // Close icon
        var closeIconSize=34f;  // icon size
        // The close icon calls CloseAll, so it also dismisses the Learn More and quiz panels when
        // they are open.
        var xImg = IconBtn("CloseAll", card, closeIconSize, "✕", L_Ttl, null);
        AnchorPivot(xImg.rectTransform, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
        xImg.rectTransform.anchoredPosition = new Vector2(-18f, -18f);
        DropShadow(xImg.rectTransform.gameObject, new Vector2(0f, -2f));
       
        var xBtn = xImg.rectTransform.gameObject.AddComponent<Button>(); StyleBtn(xBtn, xImg);
        xBtn.onClick.AddListener(CloseAll);
        // Tile
        var tileBg = R("Tile", card, new Vector2(72f, 72f)); AnchorPivot(tileBg, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f)); // top anchor — expands below icon
        tileBg.anchoredPosition = new Vector2(0f, -36f);
        _sTileBg = FillImg(tileBg, A_BlueD, MkRound(CornerTex, CornerTex, 16));
        // Two icon forms share the tile: a text glyph and a 54-unit sprite Image that starts
        // inactive. OpenSidebar shows exactly one of them, depending on whether the EInfo has an
        // IconSprite.
        _sTileIcon = Lbl("E", tileBg, "📦", 36, FontStyles.Normal, Color.white, F.Sub);
        _sTileIcon.rectTransform.sizeDelta = new Vector2(72f, 72f); _sTileIcon.alignment = TextAlignmentOptions.Center;
        var imgGo = new GameObject("TileImg"); imgGo.transform.SetParent(tileBg, false);
        var imgRT = imgGo.AddComponent<RectTransform>();
        imgRT.anchorMin = imgRT.anchorMax = imgRT.pivot = new Vector2(0.5f, 0.5f); imgRT.sizeDelta = new Vector2(54f, 54f); imgRT.anchoredPosition = Vector2.zero;
        _sTileImg = imgGo.AddComponent<Image>(); _sTileImg.preserveAspect = true; imgGo.SetActive(false);

        // Title
        _sTitle = Lbl("Title", card, "Title", 20, FontStyles.Bold, L_Ttl, F.Heading);
        // The title stretches across the card's width, so offsetMin and offsetMax act as side
        // padding. The sizeDelta line then fixes only its height at 32 and keeps the computed
        // width.
        AnchorPivot(_sTitle.rectTransform, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        _sTitle.rectTransform.offsetMin              = new Vector2(ToastMargin, 0f); // horizontal padding
        _sTitle.rectTransform.offsetMax              = new Vector2(-20f, 0f);
        _sTitle.rectTransform.sizeDelta              = new Vector2(_sTitle.rectTransform.sizeDelta.x, 32f);
        _sTitle.rectTransform.anchoredPosition       = new Vector2(0f, -126f); // Y — moves title up/down
        _sTitle.alignment                            = TextAlignmentOptions.Center;
        _sTitle.enableWordWrapping                   = true;
        // Tag pill
        var tagPill = R("TagPill", card, new Vector2(SidebarW - 80f, 24f)); AnchorPivot(tagPill, V2(0.5f, 1f), V2(0.5f, 1f), V2(0.5f, 1f));
        tagPill.anchoredPosition = new Vector2(0f, -168f);
        _sTagBg = FillImg(tagPill, A_BlueD, MkRound(CornerTex, CornerTex, 6));
        _sTag = Lbl("L", tagPill, "TAG", 10, FontStyles.Bold, A_Blue, F.Sub);
        _sTag.rectTransform.sizeDelta = new Vector2(SidebarW - 80f, 24f); _sTag.alignment = TextAlignmentOptions.Center;
        _sTag.characterSpacing = 1.5f;

        // Divider
        var div = R("Div", card);
        AnchorPivot(div, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        // The divider is a 1-unit-high strip that stretches across the card with 24 units of
        // padding on each side.
        div.offsetMin = new Vector2(24f, 0); div.offsetMax = new Vector2(-24f, 0); div.sizeDelta = new Vector2(div.sizeDelta.x, 1f);
        div.anchoredPosition = new Vector2(0f, -214f);
        _sDivImg = div.gameObject.AddComponent<Image>(); _sDivImg.color = L_Div;

        // Section header
        _sSec = Lbl("Sec", card, "OVERVIEW", 8, FontStyles.Bold, L_Lo, F.Sub);
        AnchorPivot(_sSec.rectTransform, V2(0f, 1f), V2(0f, 1f), V2(0f, 1f));
        _sSec.rectTransform.sizeDelta     = new Vector2(SidebarW - 48f, 18f); // width ignores offsetMin/offsetMax
        _sSec.rectTransform.anchoredPosition = new Vector2(24f, -233f);
        _sSec.characterSpacing            = 1.5f;

        // Body — bottom clears both bottom buttons
        float lmBtnH = 44f; float bodyGap = 102f;
        var body = R("Body", card);
        Stretch(body);
        // The body stretches to fill the card between y = -259 from the top and ToastMargin + 118
        // from the bottom. The Learn More button's top is 78 + 44 = 122, so with a ToastMargin of
        // 20 the body ends 16 units above that button.
        body.offsetMin = new Vector2(24f, ToastMargin + bodyGap + 16f); body.offsetMax = new Vector2(-24f, -259f);
        _sBody = body.gameObject.AddComponent<TextMeshProUGUI>();
        _sBody.font = HudFont; _sBody.fontSize = SidebarBodyFontSize; _sBody.alignment = TextAlignmentOptions.TopLeft;
        // With richText off, tags in EInfo.Body are shown as literal text.
        _sBody.color = L_Bdy; _sBody.lineSpacing = 8f; _sBody.enableWordWrapping = true; _sBody.richText = false;
        // Learn More button — fixed from bottom, above Close button
        float lmBottom = 78f;
        var lmRT = R("LearnMore", card);
        AnchorPivot(lmRT, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
        // Learn More spans 78 to 122 units above the card's bottom, over the Close button, which
        // spans ToastMargin to 68.
        lmRT.offsetMin = new Vector2(24f, lmBottom); lmRT.offsetMax = new Vector2(-24f, lmBottom + lmBtnH);
        _sLearnMoreImg = FillImg(lmRT, L_Gst, _round);
        _sLearnMoreLbl = Lbl("Lbl", lmRT, "Learn More  ›", 12, FontStyles.Bold, L_Ttl);
        Stretch(_sLearnMoreLbl.rectTransform); _sLearnMoreLbl.rectTransform.offsetMin = Vector2.zero; _sLearnMoreLbl.rectTransform.offsetMax = Vector2.zero; _sLearnMoreLbl.alignment = TextAlignmentOptions.Center;
        var lmBtn = lmRT.gameObject.AddComponent<Button>(); StyleBtn(lmBtn, _sLearnMoreImg);
        lmBtn.onClick.AddListener(() => OpenLearnMore());
        var closeRT = R("Close", card);
        AnchorPivot(closeRT, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
        closeRT.offsetMin = new Vector2(24f, ToastMargin); closeRT.offsetMax = new Vector2(-24f, 68f);
        _sCloseImg = FillImg(closeRT, L_Act, _round);
        DropShadow(closeRT.gameObject, new Vector2(0f, -2f));
        _sCloseLbl = Lbl("Lbl", closeRT, "Close", 13, FontStyles.Bold, Color.white);
        Stretch(_sCloseLbl.rectTransform); _sCloseLbl.rectTransform.offsetMin = Vector2.zero; _sCloseLbl.rectTransform.offsetMax = Vector2.zero; _sCloseLbl.alignment = TextAlignmentOptions.Center;
        var closeBtn = closeRT.gameObject.AddComponent<Button>(); StyleBtn(closeBtn, _sCloseImg);
        closeBtn.onClick.AddListener(() => OnMainCloseBtn());
        // The sidebar stays inactive until OpenSidebar fills it and shows it.
        _sRT.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the sidebar from info and animates it in. Time is paused only if it was running, and
    /// _sPaused records that this call made the pause. CloseAll then resumes time only in that
    /// case, never undoing a pause set elsewhere.
    /// </summary>
    private void OpenSidebar(EInfo info)
    {
        if (Time.timeScale > 0f) { Time.timeScale = 0f; _sPaused = true; }
        _sCurrentInfo = info;
        _sTitle.text = info.Title; _sSec.text = info.SecHdr.ToUpper(); _sBody.text = info.Body; _sTag.text = info.Tag;
        // In dark mode the tag background uses info.Dim; otherwise it uses the accent color at 20
        // percent alpha.
        _sTag.color = AccentOnLight(info.Accent); _sTagBg.color = DarkMode ? info.Dim : new Color(info.Accent.r, info.Accent.g, info.Accent.b, 0.2f);
        _sTileBg.color = info.Accent;
        if (info.IconSprite != null)
        {
            _sTileImg.sprite = info.IconSprite; _sTileImg.gameObject.SetActive(true); _sTileIcon.gameObject.SetActive(false);
        }
        else
        {
            _sTileImg.gameObject.SetActive(false); _sTileIcon.gameObject.SetActive(true); _sTileIcon.text = info.Icon;
        }
        // A null or empty MoreBody hides the Learn More button, leaving only Close at the bottom.
        bool hasMore = info.MoreBody != null && info.MoreBody.Length > 0;
        // The image sits on the LearnMore rect itself, so this hides the whole button and its label.
        if (_sLearnMoreImg != null) _sLearnMoreImg.gameObject.SetActive(hasMore);
        ApplySidebarTheme();
        // Cancelling tweens on the root stops a close animation that may still be running. Its
        // completion would otherwise deactivate the panel, and could resume time or open the dome,
        // after this reopen.
        _sRT.gameObject.SetActive(true); _sOpen = true; LeanTween.cancel(_sRT.gameObject);
        if (IsMobile)
        {
            // SetAsLastSibling draws the card above its sibling panels. Each open restarts from
            // the hidden position, so an interrupted close never leaves the card part way.
            _sRT.transform.SetAsLastSibling(); _sRT.anchoredPosition = new Vector2(0f, _sHidden); LeanTween.value(_sRT.gameObject, _sHidden, _sShown, SidebarSlide).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo).setOnUpdate(y => SetAY(_sRT, y));
        }
        else
        {
            _sRT.anchoredPosition = new Vector2(_sHidden, 0); LeanTween.value(_sRT.gameObject, _sHidden, _sShown, SidebarSlide).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo).setOnUpdate(x => SetAX(_sRT, x));
        }
        // Looks for a child named Tile under the panel image's rect. When it is found, the tile
        // pops from zero scale, starting halfway through the slide; with a SidebarSlide of 0.4 it
        // starts at 0.2 s and ends at 0.58 s.
        var tileInner = _sPanel != null ? (_sPanel.rectTransform.Find("Tile") as RectTransform) : null;
        if (tileInner != null) { tileInner.localScale = Vector3.zero; LeanTween.scale(tileInner, Vector3.one, 0.38f).setDelay(SidebarSlide * 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack); }
    }

    /// <summary>
    /// Slides out the quiz and Learn More panels if they are open, then the sidebar. The sidebar's
    /// completion either opens the dome (when _reopenDomeOnSidebarClose is set) or resumes play if
    /// the sidebar paused it.
    /// </summary>
    private void CloseAll()
    {
        // The mobile hidden position uses the same formula as the sidebar's _sHidden. The desktop
        // one, -(SidebarW + ToastMargin), matches where BuildLearnMorePanel parks its panel.
        float qHidden = IsMobile ? -(540f + CardH * 0.5f + ToastMargin) : -(SidebarW + ToastMargin);
        bool qzWasOpen = _qzOpen;   // read before the quiz block clears it, for Learn More's delay
        if (_qzOpen)
        {
            _qzOpen = false; LeanTween.cancel(_qzRT.gameObject);
            if (IsMobile) LeanTween.value(_qzRT.gameObject, _qzRT.anchoredPosition.y, qHidden, 0.26f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnUpdate(y => SetAY(_qzRT, y)).setOnComplete(() => _qzRT.gameObject.SetActive(false));
            else LeanTween.value(_qzRT.gameObject, _qzRT.anchoredPosition.x, qHidden, 0.26f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnUpdate(x => SetAX(_qzRT, x)).setOnComplete(() => _qzRT.gameObject.SetActive(false));
        }
        if (_lmOpen)
        {
            _lmOpen = false; LeanTween.cancel(_lmRT.gameObject);
            // When the quiz is also leaving, Learn More starts 0.06 s later, so the panels depart
            // one after another.
            if (IsMobile) LeanTween.value(_lmRT.gameObject, _lmRT.anchoredPosition.y, qHidden, 0.28f).setDelay(qzWasOpen ? 0.06f : 0f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnUpdate(y => SetAY(_lmRT, y)).setOnComplete(() => _lmRT.gameObject.SetActive(false));
            else LeanTween.value(_lmRT.gameObject, _lmRT.anchoredPosition.x, qHidden, 0.28f).setDelay(qzWasOpen ? 0.06f : 0f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnUpdate(x => SetAX(_lmRT, x)).setOnComplete(() => _lmRT.gameObject.SetActive(false));
        }
        // If the sidebar is already closed, only the overlay panels leave. Time is not restored
        // and the dome is not opened.
        if (!_sOpen) return;
        // Clearing _sOpen before the tween means a second CloseAll during the animation returns at
        // the check above instead of starting another close.
        _sOpen = false; LeanTween.cancel(_sRT.gameObject);
        if (IsMobile)
        {
            // The 0.1 s delay lets the overlay panels start leaving first. timeScale is restored
            // only after the panel is gone, and only when the sidebar's open made the pause.
            LeanTween.value(_sRT.gameObject, _sRT.anchoredPosition.y, _sHidden, 0.32f).setDelay(0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo).setOnUpdate(y => SetAY(_sRT, y))
                .setOnComplete(() => { _sRT.gameObject.SetActive(false); if (_reopenDomeOnSidebarClose) OpenDome(); else if (_sPaused) Time.timeScale = 1f; _sPaused = false; });
        }
        else
        {
            // Desktop uses the same delay, timing and completion as the mobile branch, but moves
            // along x instead of y.
            LeanTween.value(_sRT.gameObject, _sRT.anchoredPosition.x, _sHidden, 0.32f).setDelay(0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo).setOnUpdate(x => SetAX(_sRT, x))
                .setOnComplete(() => { _sRT.gameObject.SetActive(false); if (_reopenDomeOnSidebarClose) OpenDome(); else if (_sPaused) Time.timeScale = 1f; _sPaused = false; });
        }
    }

    /// <summary>
    /// The sidebar's Close button routes here, so it behaves exactly like the top-right close icon.
    /// </summary>
    private void OnMainCloseBtn()
    {
        CloseAll();
    }
    /// <summary>
    /// The Learn More Back button closes only that panel and leaves the sidebar open.
    /// </summary>
    private void OnLearnMoreBackBtn()
    {
        CloseLearnMore();
    }
    /// <summary>
    /// Closing the sidebar also closes any open overlays, because it goes through CloseAll.
    /// </summary>
    private void CloseSidebar()
    {
        CloseAll();
    }

    #endregion

    #region Learn More Panel
    /// <summary>
    /// Builds the Learn More panel once. On desktop it is parked at the same hidden coordinates
    /// CloseAll slides it to; on mobile it sits below the screen at the same offset as the sidebar.
    /// It is left inactive.
    /// </summary>
    private void BuildLearnMorePanel()
    {
        // Panel
        float panelH = 1080f * SidebarHeightFraction;
        float panelW = IsMobile ? 1920f : SidebarW;
        float panelH2 = IsMobile ? SheetH : panelH;
        if (IsMobile)
        {
            _lmRT = R("LearnMorePanel", _canvas.transform, new Vector2(CardW, CardH));
            _lmRT.anchorMin = V2(0.5f, 0.5f); _lmRT.anchorMax = V2(0.5f, 0.5f);
            _lmRT.pivot = V2(0.5f, 0.5f); _lmRT.sizeDelta = new Vector2(CardW, CardH);
            _lmRT.anchoredPosition = new Vector2(0, -(540f + CardH * 0.5f + ToastMargin));
        }
        else
        {
            _lmRT = R("LearnMorePanel", _canvas.transform, new Vector2(panelW, panelH2));
            AnchorPivot(_lmRT, V2(0f, 0.5f), V2(0f, 0.5f), V2(0f, 0.5f));
            _lmRT.anchoredPosition = new Vector2(-(SidebarW + ToastMargin), 0f);
        }

        // Card
        float cardInset2 = IsMobile ? 48f : 0f;
        var lmCard = R("Card", _lmRT, Vector2.zero);
        Stretch(lmCard); lmCard.offsetMin = new Vector2(cardInset2, 0f); lmCard.offsetMax = new Vector2(-cardInset2, 0f);
        _lmPanel = FillImg(lmCard, L_Sur, _round);
        ApplyBlur(_lmPanel);

        // Button label sizes are derived from the body font size. With fs = 28, the quiz label is
        // RoundToInt(20.16) = 20 and the back label is RoundToInt(18.2) = 18.
        float fs = SidebarBodyFontSize;
        // Close X — icon size
        var closeIconSize = 34f;  // icon size
        var cImg = IconBtn("CloseX", lmCard, closeIconSize, "✕", L_Lo, null);
        AnchorPivot(cImg.rectTransform, V2(1f, 1f), V2(1f, 1f), V2(1f, 1f));
        cImg.rectTransform.anchoredPosition = new Vector2(-18f, -18f);
       
        var cBtn = cImg.rectTransform.gameObject.AddComponent<Button>(); StyleBtn(cBtn, cImg);
        // This X calls CloseLearnMore rather than CloseAll, so the sidebar underneath stays open.
        cBtn.onClick.AddListener(CloseLearnMore);

        // Title — centered, heading font
        _lmTitle = Lbl("Title", lmCard, "Deep Dive", 22, FontStyles.Bold, L_Ttl, F.Heading);
        AnchorPivot(_lmTitle.rectTransform, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        _lmTitle.rectTransform.offsetMin              = new Vector2(24f, 0f);
        _lmTitle.rectTransform.offsetMax              = new Vector2(-24f, 0f);
        _lmTitle.rectTransform.sizeDelta              = new Vector2(_lmTitle.rectTransform.sizeDelta.x, 40f);
        _lmTitle.rectTransform.anchoredPosition       = new Vector2(0f, -28f);
        _lmTitle.alignment                            = TextAlignmentOptions.Center;

        // Divider under title
        var lmDiv = R("Div", lmCard);
        AnchorPivot(lmDiv, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        lmDiv.offsetMin = new Vector2(24f, 0); lmDiv.offsetMax = new Vector2(-24f, 0); lmDiv.sizeDelta = new Vector2(lmDiv.sizeDelta.x, 1f);
        lmDiv.anchoredPosition = new Vector2(0f, -76f);
        var lmDivImg = lmDiv.gameObject.AddComponent<Image>(); lmDivImg.color = L_Div;

        // Scroll viewport — between the divider and the bottom buttons
        float contentTop = 154f;
        var viewport = R("Viewport", lmCard);
        Stretch(viewport);
        // The viewport spans from 154 above the card bottom to 84 below its top, under the divider
        // at -76. The Back button's top is 24 + 52 + ToastGap + 44; with a ToastGap of 12 that is
        // 132, which leaves 22 units below the text.
        viewport.offsetMin = new Vector2(0f, contentTop);
        viewport.offsetMax = new Vector2(0f, -84f);
        // RectMask2D clips the scrolling text to the viewport's rectangle.
        viewport.gameObject.AddComponent<RectMask2D>();

        // Content holder
        var contentRT = R("Content", viewport);
        // The content is pinned to the viewport's top and stretches to its width. With the pivot
        // at the top, any growth in height extends downward.
        contentRT.anchorMin = new Vector2(0f, 1f); contentRT.anchorMax = new Vector2(1f, 1f);
        contentRT.pivot = new Vector2(0.5f, 1f); contentRT.anchoredPosition = Vector2.zero;

        // Size content to its text height
        var csf = contentRT.gameObject.AddComponent<ContentSizeFitter>();
        // The fitter sets the content's height to the text's preferred height, so the scroll range
        // equals however much the text overflows the viewport.
        csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // Scroll rect
        var scroll = viewport.gameObject.AddComponent<ScrollRect>();
        scroll.content = contentRT; scroll.horizontal = false; scroll.vertical = true;
        // Scrolling is vertical only. Wheel sensitivity is 60 on mobile and ToastMargin otherwise.
        scroll.scrollSensitivity = IsMobile ? 60f : ToastMargin; scroll.viewport = viewport;

        // Body text inside content — no preferredHeight, size driven by fitter
        _lmBody = contentRT.gameObject.AddComponent<TextMeshProUGUI>();
        _lmBody.font = HudFont; _lmBody.fontSize = SidebarBodyFontSize; _lmBody.alignment = TextAlignmentOptions.TopLeft;
        _lmBody.color = L_Bdy; _lmBody.lineSpacing = ToastGap; _lmBody.enableWordWrapping = true; _lmBody.richText = false;
        _lmBody.margin = new Vector4(24f, 12f, 24f, 12f);

        // Take Quiz button — fixed at the bottom
        float quizBot = 24f; float quizBtnH = 52f;
        var qzRT = R("QuizBtn", lmCard);
        AnchorPivot(qzRT, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
        qzRT.offsetMin = new Vector2(24f, quizBot); qzRT.offsetMax = new Vector2(-24f, quizBot + quizBtnH);
        var qzImg = FillImg(qzRT, L_Act, _round);
        DropShadow(qzRT.gameObject, new Vector2(0f, -2f));
        var qzLbl = Lbl("Lbl", qzRT, "Take the Quiz  ›", Mathf.RoundToInt(fs * 0.72f), FontStyles.Bold, Color.white);
        Stretch(qzLbl.rectTransform); qzLbl.rectTransform.offsetMin = Vector2.zero; qzLbl.rectTransform.offsetMax = Vector2.zero; qzLbl.alignment = TextAlignmentOptions.Center;
        var qzBtn = qzRT.gameObject.AddComponent<Button>(); StyleBtn(qzBtn, qzImg);
        qzBtn.onClick.AddListener(() => OpenQuiz());

        // Back button — above Take Quiz
        float backBot = quizBot + quizBtnH + ToastGap; float backBtnH = 44f;
        var backRT = R("BackBtn", lmCard);
        AnchorPivot(backRT, V2(0f, 0f), V2(1f, 0f), V2(0.5f, 0f));
        backRT.offsetMin = new Vector2(24f, backBot); backRT.offsetMax = new Vector2(-24f, backBot + backBtnH);
        var backImg = FillImg(backRT, L_Gst, _round);
        var backLbl = Lbl("Lbl", backRT, "‹  Back", Mathf.RoundToInt(fs * 0.65f), FontStyles.Bold, L_Bdy);
        Stretch(backLbl.rectTransform); backLbl.rectTransform.offsetMin = Vector2.zero; backLbl.rectTransform.offsetMax = Vector2.zero; backLbl.alignment = TextAlignmentOptions.Center;
        var backBtn = backRT.gameObject.AddComponent<Button>(); StyleBtn(backBtn, backImg);
        backBtn.onClick.AddListener(OnLearnMoreBackBtn);

        // The panel stays hidden until it is opened from the sidebar's Learn More button.
        _lmRT.gameObject.SetActive(false);
    }
    #endregion
}
