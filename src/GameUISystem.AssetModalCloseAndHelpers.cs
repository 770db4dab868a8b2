/*
 * Closes the asset modal with unscaled-time tweens and holds the helpers that build this UI in
 * code. Those helpers make centred RectTransforms, auto-sized TextMeshPro labels, circular icon
 * buttons with a text fallback, shadow or blur effects, and button colour tints. They also
 * generate rounded-rectangle sprites pixel by pixel, with 9-slice borders. Labels, icon buttons
 * and sprites all go through R, Lbl and V2, so the centred anchoring and the MobileScale font
 * scaling hold wherever they are used.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using Coffee.UIEffects;
using LeTai.TrueShadow;
using Unity.VisualScripting;

public partial class GameUISystem : MonoBehaviour {

    /// <summary>Close the asset modal (no-op if not open). Safe to call from anywhere.</summary>
    void CloseAssetModal()
    {
        // Returns early when the modal is closed, so repeated calls start no duplicate tweens.
        if (!_amOpen) return;
        _amOpen = false;
        var cardRT=_amCard.rectTransform; var shadowRT=_amCardBd.rectTransform;
        LeanTween.scale(cardRT,new Vector3(.92f,.92f,1f),.28f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad);
        // The card always animates from y=0 to -10 while shrinking to 92% over 0.28 s. Only when
        // this tween completes are the card and its shadow deactivated.
        LeanTween.value(_amCard.gameObject,0f,-10f,.28f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad)
            .setOnUpdate(y=>SetAY(cardRT,y)).setOnComplete(()=>{_amCard.gameObject.SetActive(false);_amCardBd.gameObject.SetActive(false);});
        LeanTween.scale(shadowRT,new Vector3(.92f,.92f,1f),.28f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad);
        // The backdrop fades from whatever alpha it has now. At 0.26 s it finishes slightly before
        // the card.
        LeanTween.value(_amBackdrop.gameObject,_amBackdrop.color.a,0f,.26f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate(a=>SetAlpha(_amBackdrop,a)).setOnComplete(()=>_amBackdrop.gameObject.SetActive(false));
        // Time scale is restored at once, not after the tweens. They ignore time scale, so they
        // play the same either way.
        Time.timeScale = 1f;
    }

    // ═══════════════════════════════════════════════
    // HELPERS
    // ═══════════════════════════════════════════════
    static string StripRich(string s) {
        if (string.IsNullOrEmpty(s)) return s;
        // Removes every span from < to the next >. For example, "<b>Gold</b> 5" becomes "Gold 5".
        return System.Text.RegularExpressions.Regex.Replace(s, "<[^>]+>", "");
    }
    static void DropShadow(GameObject go, Vector2? dist = null, Color? col = null) {
        // Adds a new UIEffect on every call. Without arguments the outline is offset by (1,1) and
        // black.
        var ue = go.AddComponent<UIEffect>();
        ue.samplingFilter = SamplingFilter.None; ue.samplingIntensity = 0f;
        ue.shadowMode = ShadowMode.Outline8;
        ue.shadowDistance = dist ?? new Vector2(1f, 1f);
        ue.shadowIteration = 1; ue.shadowColorFilter = ColorFilter.MultiplyLuminance;
        ue.shadowColor = col ?? Color.black;
        ue.shadowFade = 0.37f; ue.shadowBlurIntensity = 0.09f;
    }

    /// <summary>Apply blur or realtime shadow to an image depending on device type.</summary>
    void ApplyBlur(Image img) {
        if (img == null) return;
        // Mobile devices get a TrueShadow. Desktop gets the blur material. If no material is set,
        // the desktop image is left unchanged.
        if (IsMobile) {
            // Mobile: add a realtime TrueShadow instead of a blur material
            var ts = img.gameObject.AddComponent<TrueShadow>();
            ts.Size = 40f;
            ts.Offset.Set(0f, -8f);
            ts.Color = DarkMode
                ? new Color(0.15f, 0.15f, 0.15f, 0.50f)
                : new Color(0f,    0f,    0f,    0.35f);
            ts.Inset = false;
        } else {
            // Desktop: assign blur material if one is set
            if (BlurMaterial == null) return;
            img.material = BlurMaterial;
        }
    }

    Image FillImg(RectTransform rt, Color col, Sprite spr) {
        // Reuses an existing Image so the object never gets a second Image component.
        var img = rt.GetComponent<Image>();
        if (img == null) img = rt.gameObject.AddComponent<Image>();
        img.color = col;
        // Sliced mode is set only when a sprite is given, so MkRound borders keep their corners at
        // any size.
        if (spr != null) { img.sprite = spr; img.type = Image.Type.Sliced; }
        return img;
    }

    Image IconBtn(string name, Transform parent, float sz,
                  string fallbackText, Color fallbackCol, Sprite overrideSprite = null) {
        // The sprite defaults to the close-button icon. Icons may be null, in which case the text
        // fallback is used.
        Sprite spr = overrideSprite ?? Icons?.CloseButton;
        // Doubling applies only to sprite icons. A size of 40 becomes 80, and the glyph inside
        // becomes 68.
        if (IsMobile && spr != null) sz *= 2f; // double icon size on mobile
        var rt  = R(name, parent, new Vector2(sz, sz));
        var img = rt.gameObject.AddComponent<Image>();
        img.sprite = _circ; img.type = Image.Type.Simple; img.color = L_Gst;
        if (spr != null) {
            var g=new GameObject("Ico"); g.transform.SetParent(rt,false);
            var grt=g.AddComponent<RectTransform>(); grt.anchorMin=grt.anchorMax=grt.pivot=V2(.5f,.5f);
            // The glyph sits 6 units inside the circle on each side.
            grt.sizeDelta=new Vector2(sz-12,sz-12); grt.anchoredPosition=Vector2.zero;
            var gi=g.AddComponent<Image>(); gi.sprite=spr; gi.preserveAspect=true;
        } else {
            // The fallback font is 38% of the button size, so 40 gives 15 before Lbl applies
            // MobileScale.
            var t  = Lbl("L", rt, fallbackText, Mathf.RoundToInt(sz * 0.38f), FontStyles.Bold, fallbackCol, GameUISystem.F.Sub);
            t.rectTransform.sizeDelta = new Vector2(sz, sz);
            t.alignment = TextAlignmentOptions.Center;
        }
        return img;
    }

    void WinIcon(Transform parent, Sprite spr, string fallbackEmoji, float sz, Color col) {
        if (spr != null) {
            var g=new GameObject("Ico"); g.transform.SetParent(parent,false);
            var grt=g.AddComponent<RectTransform>(); grt.anchorMin=grt.anchorMax=grt.pivot=V2(.5f,.5f);
            grt.sizeDelta=new Vector2(sz,sz); grt.anchoredPosition=Vector2.zero;
            var gi=g.AddComponent<Image>(); gi.sprite=spr; gi.preserveAspect=true; gi.color=Color.white;
            // The shine tween loops ping-pong on unscaled time, so it keeps moving while time is
            // scaled to zero.
            gi.gameObject.AddComponent<UIEffect>().LoadPreset(Shiny);var tw=gi.gameObject.AddComponent<UIEffectTweener>();tw.wrapMode=UIEffectTweener.WrapMode.PingPongLoop;tw.updateMode=UIEffectTweener.UpdateMode.Unscaled;
        } else {
            // Emoji fallback text is 55% of the icon size and has no shine effect.
            var t=Lbl("Ico",parent,fallbackEmoji,Mathf.RoundToInt(sz*.55f),FontStyles.Normal,col);
            t.rectTransform.sizeDelta=new Vector2(sz,sz); t.alignment=TextAlignmentOptions.Center;
        }
    }

    static void StyleBtn(Button btn, Image img) {
        btn.targetGraphic = img;
        // The tint multiplies the image colour. Components above 1 brighten on hover and 0.9
        // darkens on press. Selected and disabled look the same as normal.
        btn.colors = new ColorBlock {
            normalColor      = Color.white,
            highlightedColor = new Color(1.06f,1.06f,1.06f),
            pressedColor     = new Color(0.90f,0.90f,0.90f),
            selectedColor    = Color.white,
            disabledColor    = Color.white,
            colorMultiplier  = 1f,
            fadeDuration     = 0.07f
        };
    }

    TextMeshProUGUI Lbl(string n, Transform p, string text, int fs,
                         FontStyles style, Color col, F role) {
        // The requested size is scaled first. Size 20 at MobileScale 1.5 becomes 30, and
        // auto-sizing may then shrink it to 27.
        fs = Mathf.RoundToInt(fs * MobileScale);
        var go=new GameObject(n); go.transform.SetParent(p,false);
        var rt=go.AddComponent<RectTransform>(); rt.anchorMin=rt.anchorMax=rt.pivot=V2(.5f,.5f); rt.anchoredPosition=Vector2.zero;
        var t=go.AddComponent<TextMeshProUGUI>();
        t.text=text; t.font=Font(role); t.fontSize=fs; t.fontStyle=style; t.color=col;
        // Rich text is off, so tags would show as literal text. StripRich can remove them
        // beforehand.
        t.richText=false; t.fontSizeMax=fs; t.fontSizeMin=fs-3; t.enableAutoSizing=true;
        return t;
    }
    TextMeshProUGUI Lbl(string n, Transform p, string text, int fs,
                         FontStyles style, Color col) {return Lbl(n, p, text, fs, style, col, GameUISystem.F.Body); }

    RectTransform R(string n, Transform p, Vector2 sz = default) {
        var g=new GameObject(n); g.transform.SetParent(p,false);
        // Size defaults to zero. The object is centred on its parent with a centred pivot.
        var rt=g.AddComponent<RectTransform>(); rt.sizeDelta=sz;
        rt.anchorMin=rt.anchorMax=rt.pivot=V2(.5f,.5f); rt.anchoredPosition=Vector2.zero;
        return rt;
    }

    static void AnchorPivot(RectTransform rt, Vector2 mn, Vector2 mx, Vector2 piv) {
        rt.anchorMin=mn; rt.anchorMax=mx; rt.pivot=piv;
    }
    static void Stretch(RectTransform rt, Vector2 mn=default, Vector2 mx=default) {
        // Omitting both bounds gives full stretch. Explicitly passing (0,0) for both is treated
        // the same way. Only anchors are set; offsets are left as they were.
        if (mn==default && mx==default) { mn=Vector2.zero; mx=Vector2.one; }
        rt.anchorMin=mn; rt.anchorMax=mx;
    }
    static Vector2 V2(float x, float y) => new Vector2(x,y);
    static void SetAX(RectTransform rt, float x) { var p=rt.anchoredPosition;p.x=x;rt.anchoredPosition=p; }
    static void SetAY(RectTransform rt, float y) { var p=rt.anchoredPosition;p.y=y;rt.anchoredPosition=p; }
    static void SetAlpha(Image img, float a)      { var c=img.color;c.a=a;img.color=c; }
    static void SetW(Image img, float w)         { var s=img.rectTransform.sizeDelta;s.x=w;img.rectTransform.sizeDelta=s; }

    // ═══════════════════════════════════════════════
    // SPRITES
    // ═══════════════════════════════════════════════

    Sprite MkRound(int w, int h, int r) {
        // The radius is clamped to half the shorter side. For w=64, h=32 and r=40 the radius
        // becomes 16.
        r=Mathf.Clamp(r,0,Mathf.Min(w,h)/2);
        var tex=new Texture2D(w,h,TextureFormat.RGBA32,false); tex.filterMode=FilterMode.Bilinear;
        var px=new Color32[w*h];
        for (int y=0;y<h;y++) for (int x=0;x<w;x++) {
            bool inside=RoundPx(x,y,w,h,r);
            // Pixels are opaque white or fully transparent, so the Image colour alone sets the
            // tint.
            px[y*w+x]=inside?new Color32(255,255,255,255):new Color32(0,0,0,0);
        }
        tex.SetPixels32(px); tex.Apply();
        // The sprite uses 100 pixels per unit, and r is the border on every edge for 9-slice
        // scaling.
        return Sprite.Create(tex,new Rect(0,0,w,h),V2(.5f,.5f),100f,0,SpriteMeshType.FullRect,
                             new Vector4(r,r,r,r));
    }
    static bool RoundPx(int x, int y, int w, int h, int r) {
        // Each corner square is tested against its arc centre. With w=h=32 and r=8, pixel (0,0) is
        // 11.3 from (8,8), so it is transparent. The right and top centres sit at w-r-1 and h-r-1,
        // which is 23.
        if (x<r && y<r)         return Dist(x,y,r,r)<=r;
        if (x>w-r-1 && y<r)     return Dist(x,y,w-r-1,r)<=r;
        if (x<r && y>h-r-1)     return Dist(x,y,r,h-r-1)<=r;
        if (x>w-r-1 && y>h-r-1) return Dist(x,y,w-r-1,h-r-1)<=r;
        // Pixels outside the four corner squares are always inside the shape.
        return true;
    }
    static float Dist(int x,int y,int cx,int cy) =>
        Mathf.Sqrt((x-cx)*(x-cx)+(y-cy)*(y-cy));
}
