/*
 * Builds two overlay UI trees on the shared canvas at runtime and keeps references to their parts
 * in fields of the partial class, for use by show, hide and submit code. The asset modal is a
 * full-screen invisible backdrop button, a shadow panel and a 500×700 card; the backdrop, the
 * corner ✕ and the bottom button all call CloseAssetModal, and all three objects start inactive.
 * The feedback form is an inactive overlay with a CanvasGroup at alpha 0 that holds a card with a
 * fixed header and footer around a masked vertical ScrollRect. The Fb helpers append rows to the
 * scroll content, so the order of calls sets the order of rows on screen. Pill and rating rows
 * report choices through callbacks that write into fields, and Submit starts
 * SubmitFeedbackCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using UnityEngine.SceneManagement;

public partial class GameUISystem : MonoBehaviour
{
    /*  AssetModal  */
    void BuildAssetModal()
    {
        // Backdrop
        var bdRT = R("AssetModalBd", _canvas.transform, Vector2.zero);
        Stretch(bdRT);
        _amBackdrop = bdRT.gameObject.AddComponent<Image>();
        // Alpha is 0, so the backdrop is invisible, but the Image is still the button's raycast
        // target and catches clicks outside the card.
        _amBackdrop.color = new Color(0, 0, 0, 0);
        var bdBtn = bdRT.gameObject.AddComponent<Button>();
        bdBtn.targetGraphic = _amBackdrop;
        // Every state is plain white with no fade, so the button's colour tint never makes the
        // invisible backdrop show.
        bdBtn.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = Color.white,
            pressedColor = Color.white,
            selectedColor = Color.white,
            disabledColor = Color.white,
            colorMultiplier = 1,
            fadeDuration = 0f
        };
        bdBtn.onClick.AddListener(CloseAssetModal);
        bdRT.gameObject.SetActive(false);

        // Card shadow backdrop
        _amCardBd = FillImg(R("AssetModalShadow", _canvas.transform, new Vector2(410 + 92, 580 + 138)), new Color(0, 0, 0, 0.12f), _round);
        _amCardBd.rectTransform.anchoredPosition = new Vector2(0, -8);
        _amCardBd.rectTransform.gameObject.SetActive(false);
        _amCardBdRT = _amCardBd.rectTransform;

        // Card
        _amCard = FillImg(R("AssetModal", _canvas.transform, new Vector2(500, 700)), L_Sur, _round);
        ApplyBlur(_amCard);
        _amCardRT = _amCard.rectTransform;
        var cardRT = _amCard.rectTransform;
        cardRT.gameObject.SetActive(false);

        // Close button — dark semi-transparent bg + ✕
        float xBtnSz = 34;
        var xBtnIcon = IconBtn("XBtn", cardRT, xBtnSz, "✕", new Color(0, 0, 0, 0.42f));
        AnchorPivot(xBtnIcon.rectTransform, Vector2.one, Vector2.one, Vector2.one);
        xBtnIcon.rectTransform.anchoredPosition = new Vector2(-18, -18);
        xBtnIcon.color = new Color(0, 0, 0, 0.055f);
        _amXBgImg = xBtnIcon;
        // Stores the first TextMeshProUGUI found under the close button.
        _amXLbl = xBtnIcon.rectTransform.GetComponentInChildren<TextMeshProUGUI>();
        // Shadow layers
        DropShadow(xBtnIcon.rectTransform.gameObject, new Vector2(0, -2));
        // The Button tints its target image to 92% on hover and 84% on press, with a 0.08 s fade.
        // A colorMultiplier of 1 applies these colours unchanged.
        var closeBtn = xBtnIcon.rectTransform.gameObject.AddComponent<Button>();
        closeBtn.targetGraphic = xBtnIcon;
        closeBtn.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(.92f, .92f, .92f),
            pressedColor = new Color(.84f, .84f, .84f),
            selectedColor = Color.white, disabledColor = Color.white,
            colorMultiplier = 1, fadeDuration = .08f
        };
        closeBtn.onClick.AddListener(CloseAssetModal);

        // Icon tile — dark bg + white emoji
        float tileSz = 192f;
        var iconTile = R("IconTile", cardRT, new Vector2(tileSz, tileSz));
        // The tile is anchored to the card's top centre with its pivot on its top edge, so the -36
        // offset places its top 36 px below the card's top.
        AnchorPivot(iconTile, new Vector2(.5f, 1), new Vector2(.5f, 1), new Vector2(.5f, 1));
        iconTile.anchoredPosition = new Vector2(0, -36);
        _amPillBg = FillImg(iconTile, L_Act, _round);  // dark tile
        // Top shine
        var tShineRT = R("TShine", iconTile, new Vector2(tileSz - ToastGap, tileSz * .45f));
        AnchorPivot(tShineRT, new Vector2(.5f, 1), new Vector2(.5f, 1), new Vector2(.5f, 1));
        tShineRT.anchoredPosition = Vector2.zero;
        var tShineImg = tShineRT.gameObject.AddComponent<Image>();
        tShineImg.color = new Color(1, 1, 1, 0f);
        // Asset image child (hidden by default)
        var icoImgObj = new GameObject("IcoImg");
        icoImgObj.transform.SetParent(iconTile, false);
        var icoImgRT = icoImgObj.AddComponent<RectTransform>();
        icoImgRT.anchorMin = icoImgRT.anchorMax = icoImgRT.pivot = V2(.5f, .5f);
        icoImgRT.sizeDelta = new Vector2(tileSz - 24, tileSz - 24);
        icoImgRT.anchoredPosition = Vector2.zero;
        _amIconImg = icoImgObj.AddComponent<Image>();
        _amIconImg.preserveAspect = true;
        _amIconImg.color = Color.white;
        icoImgObj.SetActive(false);

        // The emoji label covers the whole 192×192 tile and acts as the fallback icon when no
        // sprite is shown.
        _amIcon = Lbl("Ico", iconTile, "📦", 68, FontStyles.Normal, Color.white, F.Sub);
        _amIcon.rectTransform.sizeDelta = new Vector2(tileSz, tileSz);
        _amIcon.alignment = TextAlignmentOptions.Center;

        // Title
        float iconSectionH = 36 + tileSz + 18;
        _amTitle = Lbl("Title", cardRT, "Asset Name", 33, FontStyles.Bold, L_Ttl, F.Heading);
        // The anchors stretch across the top edge, and the offsets set 36 px insets on each side.
        // sizeDelta is set afterwards so that the height becomes 42 while the width the insets
        // produced is kept.
        AnchorPivot(_amTitle.rectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        _amTitle.rectTransform.offsetMin = new Vector2(36, 0);
        _amTitle.rectTransform.offsetMax = new Vector2(-36, 0);
        _amTitle.rectTransform.sizeDelta = new Vector2(_amTitle.rectTransform.sizeDelta.x, 42);
        _amTitle.rectTransform.anchoredPosition = new Vector2(0, -iconSectionH);
        _amTitle.alignment = TextAlignmentOptions.Center;
        _amTitle.enableWordWrapping = true;

        // Body
        float titleBottom = iconSectionH + 42 + 14;
        float bodyH = 240;
        var bodyRT = R("Body", cardRT, Vector2.zero);
        AnchorPivot(bodyRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        bodyRT.offsetMin = new Vector2(36, 0);
        bodyRT.offsetMax = new Vector2(-36, 0);
        bodyRT.sizeDelta = new Vector2(bodyRT.sizeDelta.x, bodyH);
        bodyRT.anchoredPosition = new Vector2(0, -titleBottom);
        _amBodyRT = bodyRT;
        _amBody = bodyRT.gameObject.AddComponent<TextMeshProUGUI>();
        _amBody.font = HudFont;
        _amBody.fontSize = AssetModalBodyFontSize;
        _amBody.alignment = TextAlignmentOptions.Center;
        _amBody.lineSpacing = 8;
        _amBody.enableWordWrapping = true;
        // With richText off, any markup in the body text is shown literally instead of being
        // parsed as tags.
        _amBody.richText = false;

        // Divider
        float divTop = titleBottom + bodyH + 24;
        var divRT = R("Div", cardRT, Vector2.zero);
        AnchorPivot(divRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        divRT.offsetMin = new Vector2(24, 0);
        divRT.offsetMax = new Vector2(-24, 0);
        divRT.sizeDelta = new Vector2(divRT.sizeDelta.x, 1);
        divRT.anchoredPosition = new Vector2(0, -divTop);
        _amDivImg = divRT.gameObject.AddComponent<Image>();
        _amDivImg.color = L_Div;

        // Button
        float btnH = 54;
        // For a margin m, the button spans 567 + m to 621 + m from the card's top, and it stays
        // inside the 700-high card while m is no more than 79.
        float btnTop = divTop + 1 + ToastMargin;
        var btnRT = R("Btn", cardRT, Vector2.zero);
        AnchorPivot(btnRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        btnRT.offsetMin = new Vector2(24, 0);
        btnRT.offsetMax = new Vector2(-24, 0);
        btnRT.sizeDelta = new Vector2(btnRT.sizeDelta.x, btnH);
        btnRT.anchoredPosition = new Vector2(0, -btnTop);
        _amBtnRT = btnRT;
        _amBtnImg = FillImg(btnRT, L_Act, _round);
        DropShadow(btnRT.gameObject, new Vector2(0, -2));

        _amBtnLbl = Lbl("Lbl", btnRT, "Continue", 15, FontStyles.Bold, Color.white);
        // 452 is the 500 px card width minus the 24 px insets on each side. It is hard-coded, so
        // it must be updated by hand if the card width or the insets change.
        _amBtnLbl.rectTransform.sizeDelta = new Vector2(500 - 24 - 24, btnH);
        _amBtnLbl.alignment = TextAlignmentOptions.Center;

        // The bottom button has the same tint pattern with a 0.07 s fade, and its only action is
        // to close the modal.
        var btn = btnRT.gameObject.AddComponent<Button>();
        btn.targetGraphic = _amBtnImg;
        btn.colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(.94f, .94f, .94f),
            pressedColor = new Color(.84f, .84f, .84f),
            selectedColor = Color.white, disabledColor = Color.white,
            colorMultiplier = 1, fadeDuration = .07f
        };
        btn.onClick.AddListener(CloseAssetModal);

        // Eyebrow label (hidden)
        _amEye = Lbl("_e", cardRT, "", 1, FontStyles.Normal, Color.clear, F.Sub);
        _amEye.gameObject.SetActive(false);
    }

    /*  FeedbackForm  */
    void BuildFeedbackForm()
    {
        // FH sets the card's size and is also stored in _fbCardBaseH as the card's base height.
        const float FH = 820f;   // full card height

        // Overlay
        var overlayRT = R("FeedbackOverlay", _canvas.transform, Vector2.zero);
        Stretch(overlayRT);
        _fbOverlayImg = overlayRT.gameObject.AddComponent<Image>();
        _fbOverlayImg.color = new Color(0, 0, 0, 0f);
        _fbCG = overlayRT.gameObject.AddComponent<CanvasGroup>();
        // CanvasGroup alpha multiplies the alpha of every child, so the whole form, card included,
        // stays invisible until the alpha is raised, and the object is also inactive.
        _fbCG.alpha = 0f;
        _fbRT = overlayRT;
        _fbRT.gameObject.SetActive(false);

        // Card
        var cardRT = R("FeedbackCard", _fbRT, new Vector2(600, FH));
        _fbCardRT = cardRT;
        _fbCardBaseH = FH;
        _fbCardBg = FillImg(cardRT, T_Sur, _round);
        ApplyBlur(_fbCardBg);

        // ── Header ──
        var header = R("Header", cardRT, Vector2.zero);
        AnchorPivot(header, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        header.sizeDelta = new Vector2(0, 64);
        var hT = Lbl("T", header, "Share Your Feedback", 18, FontStyles.Bold, T_Ttl, F.Heading);
        AnchorPivot(hT.rectTransform, new Vector2(0, .5f), new Vector2(1, .5f), new Vector2(0, .5f));
        // The 54 px right inset leaves room for the 30 px close button placed 18 px from the edge
        // (18 + 30 = 48).
        hT.rectTransform.offsetMin = new Vector2(28, 0); hT.rectTransform.offsetMax = new Vector2(-54, 0);
        hT.rectTransform.sizeDelta = new Vector2(hT.rectTransform.sizeDelta.x, 64);
        hT.alignment = TextAlignmentOptions.Left;
        var closeIcon = IconBtn("X", header, 30, "✕", T_Lo);
        AnchorPivot(closeIcon.rectTransform, new Vector2(1, .5f), new Vector2(1, .5f), new Vector2(1, .5f));
        closeIcon.rectTransform.anchoredPosition = new Vector2(-18, 0);
        var closeBtn = closeIcon.rectTransform.gameObject.AddComponent<Button>();
        StyleBtn(closeBtn, closeIcon);
        closeBtn.onClick.AddListener(CloseFeedbackForm);

        // ── Header divider ──
        var hd = R("HD", cardRT, Vector2.zero);
        AnchorPivot(hd, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        // A 1 px line sits directly under the 64 px header.
        hd.anchoredPosition = new Vector2(0, -64);
        hd.sizeDelta = new Vector2(0, 1);
        hd.gameObject.AddComponent<Image>().color = T_Div;

        // ── Footer ──
        var footer = R("Footer", cardRT, Vector2.zero);
        AnchorPivot(footer, new Vector2(0, 0), new Vector2(1, 0), new Vector2(.5f, 0));
        footer.sizeDelta = new Vector2(0, 90);
        var fd = R("FD", cardRT, Vector2.zero);
        AnchorPivot(fd, new Vector2(0, 0), new Vector2(1, 0), new Vector2(.5f, 0));
        // The footer is 90 px tall at the bottom, so a divider at y 90 lies on the footer's top
        // edge.
        fd.anchoredPosition = new Vector2(0, 90);
        fd.sizeDelta = new Vector2(0, 1);
        fd.gameObject.AddComponent<Image>().color = T_Div;
        var submitRT = R("Submit", footer, Vector2.zero);
        AnchorPivot(submitRT, new Vector2(0, 1), new Vector2(1, 1), new Vector2(.5f, 1));
        submitRT.offsetMin = new Vector2(24, 0); submitRT.offsetMax = new Vector2(-24, 0);
        submitRT.sizeDelta = new Vector2(submitRT.sizeDelta.x, 48);
        // The submit button spans 14 to 62 px below the footer's top, which is 28 to 76 px above
        // the card's bottom. The 16 px status line sits 8 to 24 px above the bottom, under the
        // button.
        submitRT.anchoredPosition = new Vector2(0, -14);
        _fbSubmitBtnImg = FillImg(submitRT, T_Act, _round);
        DropShadow(submitRT.gameObject, new Vector2(0, -2));
        _fbSubmitLbl = Lbl("L", submitRT, "Submit Feedback", 14, FontStyles.Bold, Color.white);
        // 552 is the 600 px card width minus the 24 px insets on each side, hard-coded in the same
        // way as the modal's button label.
        _fbSubmitLbl.rectTransform.sizeDelta = new Vector2(600 - 24 - 24, 48);
        _fbSubmitLbl.alignment = TextAlignmentOptions.Center;
        var submitBtn = submitRT.gameObject.AddComponent<Button>();
        StyleBtn(submitBtn, _fbSubmitBtnImg);
        // Every click starts SubmitFeedbackCoroutine on this MonoBehaviour.
        submitBtn.onClick.AddListener(() => StartCoroutine(SubmitFeedbackCoroutine()));
        _fbStatusLbl = Lbl("Status", footer, "", 10, FontStyles.Normal, T_Lo, F.Sub);
        AnchorPivot(_fbStatusLbl.rectTransform, new Vector2(0, 0), new Vector2(1, 0), new Vector2(.5f, 0));
        _fbStatusLbl.rectTransform.offsetMin = new Vector2(24, 0); _fbStatusLbl.rectTransform.offsetMax = new Vector2(-24, 0);
        _fbStatusLbl.rectTransform.sizeDelta = new Vector2(_fbStatusLbl.rectTransform.sizeDelta.x, 16);
        _fbStatusLbl.rectTransform.anchoredPosition = new Vector2(0, 8);
        _fbStatusLbl.alignment = TextAlignmentOptions.Center;

        // ── Scroll viewport ──
        var viewport = R("Vp", cardRT, Vector2.zero);
        Stretch(viewport);
        // The viewport is inset 91 px at the bottom (90 px footer + 1 px divider) and 65 px at the
        // top (64 px header + 1 px divider), so scrolled rows never cover them. RectMask2D clips
        // rows outside this area.
        viewport.offsetMin = new Vector2(0, 91); viewport.offsetMax = new Vector2(0, -65);
        viewport.gameObject.AddComponent<RectMask2D>();

        // Content container
        var scrollContent = R("Content", viewport, Vector2.zero);
        // The content is anchored to the top with its pivot on the top edge, so it grows downward
        // as rows are added. ContentSizeFitter sets its height to the layout's preferred height,
        // which gives the ScrollRect its scroll range.
        scrollContent.anchorMin = new Vector2(0, 1); scrollContent.anchorMax = new Vector2(1, 1);
        scrollContent.pivot = new Vector2(.5f, 1);
        scrollContent.anchoredPosition = Vector2.zero;
        var fitter = scrollContent.gameObject.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        var vLayout = scrollContent.gameObject.AddComponent<VerticalLayoutGroup>();
        vLayout.padding = new RectOffset(24, 24, 16, 24);
        // The layout group sets child widths but not child heights. Each row therefore keeps the
        // height it was created with, and the helpers set the RectTransform height alongside the
        // LayoutElement height.
        vLayout.spacing = 8; vLayout.childControlWidth = true;
        vLayout.childForceExpandWidth = true; vLayout.childControlHeight = false;
        vLayout.childForceExpandHeight = false;

        // The ScrollRect scrolls vertically only, with an elastic pull-back at the ends. The
        // ScrollRect is stored in _fbScroll.
        var scroll = viewport.gameObject.AddComponent<ScrollRect>();
        scroll.content = scrollContent;
        scroll.horizontal = false;
        scroll.vertical = true;
        scroll.scrollSensitivity = 30f;
        scroll.movementType = ScrollRect.MovementType.Elastic;
        scroll.elasticity = 0.1f;
        scroll.viewport = viewport;
        _fbScroll = scroll;

        FbBuildScrollArrows(cardRT);

        // ═══ Section: ABOUT YOU ═══
        FbSecHdr(scrollContent, "ABOUT YOU");
        FbFieldLbl(scrollContent, "Display Name  *");
        _fbUsernameField = FbInputField(scrollContent, 48, "e.g. CyberDefender42", false);

        // Email
        FbFieldLbl(scrollContent, "Email Address");
        _fbEmailField = FbInputField(scrollContent, 48, "your@email.com", false);

        // Gender pills
        FbFieldLbl(scrollContent, "Gender");
        // 600 - 48 is the content width left after the 24 px left and right padding. The callback
        // writes the chosen string into _fbGender, and the returned pills and labels are kept in
        // fields. The gPills and gLbls tuple variables are reused for the next two rows.
        var (gPills, gLbls) = FbPillRow(scrollContent, 600f - 48f, new string[] { "Male", "Female", "Non-binary", "Prefer not to say" }, 8f, v => _fbGender = v);
        _fbGenderPills = gPills; _fbGenderLbls = gLbls;

        // Age pills
        FbFieldLbl(scrollContent, "Age Group");
        (gPills, gLbls) = FbPillRow(scrollContent, 600f - 48f, new string[] { "Under 10", "10-12", "13-15", "16-18", "18+" }, 8f, v => _fbAgeGroup = v);
        _fbAgePills = gPills; _fbAgeLbls = gLbls;

        // Frequency pills
        FbFieldLbl(scrollContent, "Gaming Frequency");
        (gPills, gLbls) = FbPillRow(scrollContent, 600f - 48f, new string[] { "Daily", "Weekly", "Monthly", "Rarely" }, 8f, v => _fbGamingFreq = v);
        _fbFreqPills = gPills; _fbFreqLbls = gLbls;

        // ═══ Section: RATE YOUR EXPERIENCE ═══
        FbSpacer(scrollContent, 8);
        FbSecHdr(scrollContent, "RATE YOUR EXPERIENCE   (1 = low  ·  5 = high)");
        string[] ratingKeys = { "Fun", "Controls", "Screen Clarity", "Difficulty", "Educational Integration", "Knowledge Dome Helpfulness", "Disappointment Level" };
        // ratingColors is indexed with the same ri as ratingKeys, so it needs at least as many
        // entries as ratingKeys, or the loop throws IndexOutOfRangeException.
        Color[] ratingColors = { A_Green, A_Blue, A_Violet, A_Amber, A_Green, A_Blue, A_Red };
        _fbRatingDots = new Image[ratingKeys.Length][];
        for (int ri = 0; ri < ratingKeys.Length; ri++)
        {
            // The lambda captures a per-iteration copy. Capturing ri directly would give every row
            // the final value 7, and every callback would write to _fbRatings[7]. _fbRatings needs
            // at least 7 slots.
            int capturedRi = ri;
            _fbRatingDots[ri] = FbRatingRow(scrollContent, 600f - 48f, ratingKeys[ri], ratingColors[ri], v => _fbRatings[capturedRi] = v);
        }

        // ═══ Section: TELL US MORE ═══
        FbSpacer(scrollContent, 8);
        FbSecHdr(scrollContent, "TELL US MORE");
        FbFieldLbl(scrollContent, "What frustrated you?");
        _fbFrustrationField = FbInputField(scrollContent, 72, "Describe any frustrating moments…", true);
        FbFieldLbl(scrollContent, "Suggested Improvements");
        _fbSuggestedField = FbInputField(scrollContent, 72, "What would you change or add?", true);
        FbFieldLbl(scrollContent, "Bugs or Issues Noticed");
        _fbBugsField = FbInputField(scrollContent, 72, "Report any glitches or problems…", true);
        FbFieldLbl(scrollContent, "General Feedback");
        _fbGeneralField = FbInputField(scrollContent, 72, "Anything else you'd like to share?", true);
    }

    /// <summary>
    /// Adds a 30 px section row whose small, letter-spaced label fills the row, with a 1 px divider
    /// along its bottom edge.
    /// </summary>
    void FbSecHdr(Transform parent, string text)
    {
        var hdrGo = R("SecHdr", parent, new Vector2(0, 30));
        var hdrLE = hdrGo.gameObject.AddComponent<LayoutElement>();
        hdrLE.preferredHeight = 30;
        var hdrLbl = Lbl("L", hdrGo, text, 9, FontStyles.Bold, T_Lo, F.Sub);
        AnchorPivot(hdrLbl.rectTransform, new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, .5f));
        hdrLbl.rectTransform.offsetMin = Vector2.zero; hdrLbl.rectTransform.offsetMax = Vector2.zero;
        hdrLbl.alignment = TextAlignmentOptions.Left;
        hdrLbl.characterSpacing = 2.2f;
        var div = R("D", hdrGo, Vector2.zero);
        AnchorPivot(div, new Vector2(0, 0), new Vector2(1, 0), new Vector2(.5f, 0));
        div.sizeDelta = new Vector2(0, 1);
        div.anchoredPosition = Vector2.zero;
        div.gameObject.AddComponent<Image>().color = T_Div;
    }

    void FbFieldLbl(Transform parent, string text)
    {
        // Adds a label row whose RectTransform height and LayoutElement height are both
        // ToastMargin. The text is stretched over the row and left-aligned.
        var go = R("FL", parent, new Vector2(0, ToastMargin));
        var le = go.gameObject.AddComponent<LayoutElement>();
        le.preferredHeight = ToastMargin;
        var lbl = Lbl("L", go, text, 11, FontStyles.Bold, T_Bdy, F.Sub);
        AnchorPivot(lbl.rectTransform, new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, .5f));
        lbl.rectTransform.offsetMin = Vector2.zero; lbl.rectTransform.offsetMax = Vector2.zero;
        lbl.alignment = TextAlignmentOptions.Left;
    }

    /// <summary>
    /// Builds a TMP_InputField hierarchy by hand. A sliced rounded background holds a clipped
    /// TextArea, and the placeholder and input text both fill the TextArea. h sets both the rect
    /// height and the layout height, and multiline switches the padding, alignment, wrapping, line
    /// mode and character limit.
    /// </summary>
    TMP_InputField FbInputField(Transform parent, float h, string placeholder, bool multiline)
    {
        var go = new GameObject("InputField");
        go.transform.SetParent(parent, false);
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(0, h);
        var le = go.AddComponent<LayoutElement>();
        le.preferredHeight = h; le.minHeight = h;
        var img = go.AddComponent<Image>();
        img.color = T_Rsd;
        img.sprite = _round; img.type = Image.Type.Sliced;

        var taGo = new GameObject("TextArea");
        taGo.transform.SetParent(go.transform, false);
        var taR = taGo.AddComponent<RectTransform>();
        taR.anchorMin = Vector2.zero; taR.anchorMax = Vector2.one;
        // Multiline fields get 8 px of padding at the top and bottom. Single-line fields use the
        // full height, and their Left alignment centres the text vertically.
        taR.offsetMin = new Vector2(12f, multiline ? 8f : 0f);
        taR.offsetMax = new Vector2(-12f, multiline ? -8f : 0f);
        taGo.AddComponent<RectMask2D>();

        var phGo = new GameObject("Placeholder");
        phGo.transform.SetParent(taGo.transform, false);
        var phR = phGo.AddComponent<RectTransform>();
        phR.anchorMin = Vector2.zero; phR.anchorMax = Vector2.one;
        phR.offsetMin = Vector2.zero; phR.offsetMax = Vector2.zero;
        var phTMP = phGo.AddComponent<TextMeshProUGUI>();
        phTMP.text = placeholder; phTMP.font = Font(F.Body); phTMP.fontSize = 12;
        phTMP.color = T_Lo; phTMP.fontStyle = FontStyles.Italic;
        phTMP.alignment = multiline ? TextAlignmentOptions.TopLeft : TextAlignmentOptions.Left;
        phTMP.enableWordWrapping = multiline; phTMP.richText = false;

        var txGo = new GameObject("Text");
        txGo.transform.SetParent(taGo.transform, false);
        var txR = txGo.AddComponent<RectTransform>();
        txR.anchorMin = Vector2.zero; txR.anchorMax = Vector2.one;
        txR.offsetMin = Vector2.zero; txR.offsetMax = Vector2.zero;
        var txTMP = txGo.AddComponent<TextMeshProUGUI>();
        txTMP.font = Font(F.Body); txTMP.fontSize = 12f;
        txTMP.color = T_Ttl;
        txTMP.alignment = multiline ? TextAlignmentOptions.TopLeft : TextAlignmentOptions.Left;
        txTMP.enableWordWrapping = multiline; txTMP.richText = false;

        // The input field is added after its children exist, and then its viewport, text and
        // placeholder references are assigned.
        var field = go.AddComponent<TMP_InputField>();
        field.textViewport = taR; field.textComponent = txTMP; field.placeholder = phTMP;
        // MultiLineSubmit wraps text over several lines, but Return submits the field instead of
        // inserting a line break.
        field.lineType = multiline ? TMP_InputField.LineType.MultiLineSubmit : TMP_InputField.LineType.SingleLine;
        // Multiline fields accept up to 300 characters and single-line fields up to 80.
        field.characterLimit = multiline ? 300 : 80;
        return field;
    }
}
