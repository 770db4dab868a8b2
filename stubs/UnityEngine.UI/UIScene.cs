// Stand-in for the Unity UI canvas update and graphic raycasting (Unity engine / UI package): syncs RectTransforms and layout, lists what is drawn, in draw order, and what a screen point hits.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UIScene
    {
        static int s_Walking;
        internal static bool Walking => s_Walking > 0;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.AfterUpdate += SyncAll;
            EngineHost.Resetting += () => { s_Walking = 0; EventSystem.ResetStatic(); UIHost.ResetState(); };
        }

        // ---- RectTransform sync and layout ----

        internal static List<RectTransform> Roots()
        {
            var roots = new List<RectTransform>();
            foreach (var go in EngineHost.AllGameObjects(false))
            {
                if (go.transform is RectTransform rt && (!(rt.parent is RectTransform) || rt.IsRootCanvas)) roots.Add(rt);
            }
            return roots;
        }

        internal static void SyncAll()
        {
            foreach (var rt in Roots()) if (rt != null) SyncTree(rt);
        }

        // Fitter, own position, layout group, then the children.
        internal static void SyncTree(RectTransform rt)
        {
            s_Walking++;
            try { Walk(rt, rt.DrivenByParent ? ((RectTransform)rt.parent).rect : (Rect?)null); }
            finally { s_Walking--; }
        }

        static void Walk(RectTransform rt, Rect? parentRect)
        {
            var fitter = rt.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled) fitter.Fit();
            Rect own = rt.SyncIn(parentRect);
            var group = rt.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange(own);
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform c && c.gameObject.activeSelf) Walk(c, own);
        }

        internal static void SyncChildren(RectTransform rt)
        {
            if (Walking) return;
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform c) SyncTree(c);
        }

        // ---- what is drawn ----

        internal struct Drawn
        {
            public Graphic graphic;
            public Canvas canvas;        // nearest canvas
            public int sortingOrder;
            public int order;            // hierarchy (draw) order
            public float alpha;          // CanvasGroup alpha product
            public bool interactable, blocksRaycasts;
            public Rect clip;            // screen rect left by RectMask2D parents
            public bool world;           // on a world-space canvas (seen through the main camera)
        }

        struct Ctx { public Canvas canvas; public int sort; public float alpha; public bool inter, blocks, world; public Rect clip; }

        static readonly Rect Huge = new Rect(-1e9f, -1e9f, 2e9f, 2e9f);

        // Every enabled graphic on an active canvas, in draw order (world-space canvases first, below the screen-space ones).
        internal static List<Drawn> Collect()
        {
            // Here the layout of every root is re-run on each call. Unity rebuilds only the
            // layouts marked dirty, during the canvas update before rendering.
            SyncAll();
            var list = new List<Drawn>();
            int order = 0;
            foreach (var go in EngineHost.AllGameObjects(false))
            {
                var c = go.GetComponent<Canvas>();
                if (c == null || !c.isActiveAndEnabled || !c.isRootCanvas) continue;
                bool world = c.renderMode == RenderMode.WorldSpace;
                var ctx = new Ctx { canvas = c, sort = world ? int.MinValue : c.sortingOrder, alpha = 1f, inter = true, blocks = true, clip = Huge, world = world };
                Visit(go.transform, ctx, list, ref order);
            }
            return list;
        }

        static void Visit(Transform t, Ctx ctx, List<Drawn> list, ref int order)
        {
            if (!t.gameObject.activeSelf) return;
            var c = t.GetComponent<Canvas>();
            if (c != null)
            {
                if (!c.enabled) return;
                if (c != ctx.canvas && c.overrideSorting && !ctx.world) ctx.sort = c.sortingOrder;
                ctx.canvas = c;
            }
            var g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled)
            {
                if (g.ignoreParentGroups) { ctx.alpha = g.alpha; ctx.inter = g.interactable; ctx.blocks = g.blocksRaycasts; }
                else { ctx.alpha *= g.alpha; ctx.inter &= g.interactable; ctx.blocks &= g.blocksRaycasts; }
            }
            var mask = t.GetComponent<RectMask2D>();
            // RectMask2D clips only screen-space canvases here. In Unity it also clips on
            // world-space canvases.
            if (mask != null && mask.enabled && !ctx.world && t is RectTransform mrt) ctx.clip = Intersect(ctx.clip, ScreenRect(mrt));
            foreach (var gr in t.GetComponents<Graphic>())
            {
                if (gr == null || !gr.enabled) continue;
                list.Add(new Drawn { graphic = gr, canvas = ctx.canvas, sortingOrder = ctx.sort, order = order++, alpha = ctx.alpha, interactable = ctx.inter, blocksRaycasts = ctx.blocks, clip = ctx.clip, world = ctx.world });
            }
            for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i), ctx, list, ref order);
        }

        // Topmost first: higher canvas sorting order, then later in the hierarchy.
        internal static void SortTopmostFirst(List<Drawn> list)
        {
            list.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.order.CompareTo(a.order));
        }

        internal static Rect ScreenRect(RectTransform rt) => ScreenRect(rt, false);

        // World-space canvases are projected through the main camera (an empty rect when behind it or without a camera).
        internal static Rect ScreenRect(RectTransform rt, bool world)
        {
            var w = new Vector3[4];
            rt.GetWorldCorners(w);
            if (world)
            {
                var cam = Camera.main;
                if (cam == null) return new Rect(0, 0, 0, 0);
                for (int i = 0; i < 4; i++) { w[i] = cam.WorldToScreenPoint(w[i]); if (w[i].z <= 0) return new Rect(0, 0, 0, 0); }
            }
            float x0 = Mathf.Min(Mathf.Min(w[0].x, w[1].x), Mathf.Min(w[2].x, w[3].x));
            float x1 = Mathf.Max(Mathf.Max(w[0].x, w[1].x), Mathf.Max(w[2].x, w[3].x));
            float y0 = Mathf.Min(Mathf.Min(w[0].y, w[1].y), Mathf.Min(w[2].y, w[3].y));
            float y1 = Mathf.Max(Mathf.Max(w[0].y, w[1].y), Mathf.Max(w[2].y, w[3].y));
            return Rect.MinMaxRect(x0, y0, x1, y1);
        }

        internal static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Mathf.Max(a.xMin, b.xMin), y0 = Mathf.Max(a.yMin, b.yMin);
            float x1 = Mathf.Min(a.xMax, b.xMax), y1 = Mathf.Min(a.yMax, b.yMax);
            return x1 > x0 && y1 > y0 ? Rect.MinMaxRect(x0, y0, x1, y1) : new Rect(x0, y0, 0, 0);
        }

        static float Cross(Vector3 a, Vector3 b, Vector2 p) => (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);

        // Inside the (possibly rotated or scaled) quad of the rect.
        internal static bool Contains(RectTransform rt, Vector2 p)
        {
            var w = new Vector3[4];
            rt.GetWorldCorners(w);
            float c0 = Cross(w[0], w[1], p), c1 = Cross(w[1], w[2], p), c2 = Cross(w[2], w[3], p), c3 = Cross(w[3], w[0], p);
            // Either corner winding counts as inside, so a mirrored graphic is still hit. Unity's
            // GraphicRaycaster skips reversed graphics while ignoreReversedGraphics is on, which
            // is its default.
            bool neg = c0 <= 0 && c1 <= 0 && c2 <= 0 && c3 <= 0, pos = c0 >= 0 && c1 >= 0 && c2 >= 0 && c3 >= 0;
            return (neg || pos) && ScreenRect(rt).width > 0 && ScreenRect(rt).height > 0;
        }

        static bool HasRaycaster(Canvas c)
        {
            var r = c.GetComponent<GraphicRaycaster>();
            return r != null && r.enabled;
        }

        internal static void Raycast(Vector2 p, List<RaycastResult> results)
        {
            var drawn = Collect();
            SortTopmostFirst(drawn);
            int idx = 0;
            foreach (var d in drawn)
            {
                var g = d.graphic;
                // World-space canvases are never hit here, while Unity's GraphicRaycaster hits
                // them through the canvas's event camera. Graphic raycast filters, such as an
                // image's alpha hit threshold, are not applied either.
                if (d.world || !g.raycastTarget || !d.blocksRaycasts || !HasRaycaster(d.canvas)) continue;
                var rt = g.rectTransform;
                if (rt == null || !d.clip.Contains(p) || !Contains(rt, p)) continue;
                results.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = d.canvas.GetComponent<GraphicRaycaster>(), distance = 0, index = idx++,
                    depth = d.order, sortingOrder = d.sortingOrder, screenPosition = p, worldPosition = new Vector3(p.x, p.y, rt.position.z),
                    worldNormal = Vector3.back
                });
            }
        }
    }
}
