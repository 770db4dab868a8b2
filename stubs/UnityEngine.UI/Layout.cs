// Stand-in for UnityEngine.UI layout (Unity UI package): LayoutElement, vertical/horizontal layout groups, ContentSizeFitter, RectMask2D and LayoutRebuilder, applied by a plain layout pass.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value ?? new RectOffset(); }
        protected RectTransform rectTransform => transform as RectTransform;

        internal abstract float Size(int axis, bool preferred);
        internal abstract void Arrange(Rect own);

        internal List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            var t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i) as RectTransform;
                // Children are skipped by their own activeSelf, and only a LayoutElement can opt
                // out. Unity checks activeInHierarchy and honours any ILayoutIgnorer component.
                if (c == null || !c.gameObject.activeSelf) continue;
                var le = c.GetComponent<LayoutElement>();
                if (le != null && le.enabled && le.ignoreLayout) continue;
                list.Add(c);
            }
            return list;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true;
        [SerializeField] bool m_ChildControlWidth = true, m_ChildControlHeight = true;
        [SerializeField] bool m_ReverseArrangement;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        public bool reverseArrangement { get => m_ReverseArrangement; set => m_ReverseArrangement = value; }

        internal abstract int MainAxis { get; }
        bool Control(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
        bool Expand(int axis) => axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
        int Pad(int axis) => axis == 0 ? m_Padding.horizontal : m_Padding.vertical;

        float ChildSize(RectTransform c, int axis, bool preferred)
            => Control(axis) ? LayoutUtility.GetSize(c, axis, preferred) : c.sizeDelta[axis];

        internal override float Size(int axis, bool preferred)
        {
            var kids = Children();
            float total = 0;
            foreach (var c in kids)
            {
                float s = ChildSize(c, axis, preferred);
                total = axis == MainAxis ? total + s : Mathf.Max(total, s);
            }
            if (axis == MainAxis && kids.Count > 1) total += m_Spacing * (kids.Count - 1);
            return total + Pad(axis);
        }

        internal override void Arrange(Rect own)
        {
            var kids = Children();
            if (m_ReverseArrangement) kids.Reverse();
            Vector2 size = own.size;
            int main = MainAxis, cross = 1 - main;

            float inner = size[cross] - Pad(cross);
            float startCross = cross == 0 ? m_Padding.left : m_Padding.top;
            foreach (var c in kids)
            {
                if (Control(cross))
                {
                    float s = Expand(cross) ? inner : Mathf.Clamp(LayoutUtility.GetSize(c, cross, true), LayoutUtility.GetSize(c, cross, false), Mathf.Max(inner, 0));
                    Place(c, cross, startCross, s);
                }
                else Place(c, cross, startCross, -1);
            }

            float used = 0; var sizes = new List<float>();
            foreach (var c in kids) { float s = ChildSize(c, main, true); sizes.Add(s); used += s; }
            float avail = size[main] - Pad(main) - m_Spacing * Mathf.Max(0, kids.Count - 1);
            // Spare space goes to the children in equal parts, and only when the group both
            // controls and force-expands this axis. Unity shares it by flexible sizes, which this
            // stub never reads, and Unity shrinks children toward their minimum when space is
            // short, which the stub does not do.
            float extra = Control(main) && Expand(main) && kids.Count > 0 && avail > used ? (avail - used) / kids.Count : 0;
            float pos = main == 0 ? m_Padding.left : m_Padding.top;
            for (int i = 0; i < kids.Count; i++)
            {
                float s = sizes[i] + extra;
                Place(kids[i], main, pos, Control(main) ? s : -1);
                pos += s + m_Spacing;
            }
        }

        // Puts a child at an inset from the left (axis 0) or top (axis 1) edge; size < 0 keeps its size.
        static void Place(RectTransform c, int axis, float inset, float size) => c.PlaceForLayout(axis, inset, size);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int MainAxis => 1; }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int MainAxis => 0; }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        internal void Fit()
        {
            var rt = transform as RectTransform;
            if (rt == null) return;
            for (int axis = 0; axis < 2; axis++)
            {
                var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
                if (mode == FitMode.Unconstrained) continue;
                float s = LayoutUtility.GetSize(rt, axis, mode == FitMode.PreferredSize);
                if (Mathf.Abs(rt.rect.size[axis] - s) > 1e-3f) rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, s);
            }
        }
    }

    /// <summary>
    /// Only padding is stored and nothing is clipped or culled, unlike Unity, which masks child
    /// graphics to this rect.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        [SerializeField] Vector4 m_Padding;
        public Vector4 padding { get => m_Padding; set => m_Padding = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public static class LayoutUtility
    {
        public static float GetMinWidth(RectTransform rect) => GetSize(rect, 0, false);
        public static float GetMinHeight(RectTransform rect) => GetSize(rect, 1, false);
        public static float GetPreferredWidth(RectTransform rect) => GetSize(rect, 0, true);
        public static float GetPreferredHeight(RectTransform rect) => GetSize(rect, 1, true);

        // A LayoutElement value wins, then a layout group, then a text's own size.
        internal static float GetSize(RectTransform rt, int axis, bool preferred)
        {
            float min = -1, pref = -1;
            var le = rt.GetComponent<LayoutElement>();
            if (le != null && le.enabled)
            {
                min = axis == 0 ? le.minWidth : le.minHeight;
                pref = axis == 0 ? le.preferredWidth : le.preferredHeight;
            }
            var g = rt.GetComponent<LayoutGroup>();
            if (g == null || !g.enabled) g = null;
            if (min < 0) min = g != null ? g.Size(axis, false) : 0;
            if (!preferred) return min;
            if (pref < 0)
            {
                pref = 0;
                if (g != null) pref = g.Size(axis, true);
                else
                {
                    // Only a TextMeshPro text reports its own size. In Unity an Image (from its
                    // sprite) and a legacy Text also give preferred sizes, which count as 0 here.
                    var tmp = rt.GetComponent<TMPro.TMP_Text>();
                    if (tmp != null && tmp.enabled) pref = axis == 0 ? tmp.preferredWidth : tmp.preferredHeight;
                }
            }
            return Mathf.Max(min, pref);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { if (layoutRoot != null) { layoutRoot.SyncChain(); UIScene.SyncTree(layoutRoot); } }
        /// <summary>
        /// Empty body: nothing is queued, whereas Unity rebuilds the marked layout at the next
        /// canvas update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
