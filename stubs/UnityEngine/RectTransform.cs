// Stand-in for UnityEngine.RectTransform (Unity engine): anchors, pivot and size; the local position they give is computed from the parent rect up to the Canvas.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // What the last sync wrote into localPosition, so a direct write to localPosition/position
        // (a tween, a script) is noticed and turned back into anchoredPosition.
        [NonSerialized] bool m_Synced;
        [NonSerialized] Vector2 m_Written, m_WrittenRef;

        public Vector2 anchorMin { get => m_AnchorMin; set { Pull(); m_AnchorMin = value; Changed(true); } }
        public Vector2 anchorMax { get => m_AnchorMax; set { Pull(); m_AnchorMax = value; Changed(true); } }
        public Vector2 pivot { get => m_Pivot; set { Pull(); m_Pivot = value; Changed(true); } }
        public Vector2 sizeDelta { get => m_SizeDelta; set { Pull(); m_SizeDelta = value; Changed(true); } }

        public Vector2 anchoredPosition
        {
            get { Pull(); return DrivenByParent ? m_AnchoredPosition : (Vector2)localPosition; }
            set
            {
                if (!DrivenByParent) { var lp = localPosition; localPosition = new Vector3(value.x, value.y, lp.z); return; }
                Pull(); m_AnchoredPosition = value; Changed(false);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { var lp = localPosition; if (lp.z != value.z) localPosition = new Vector3(lp.x, lp.y, value.z); anchoredPosition = new Vector2(value.x, value.y); }
        }

        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return a - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                var a = anchoredPosition + Vector2.Scale(d, Vector2.one - m_Pivot);
                SetAnchored(a); Changed(true);
            }
        }

        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return a + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                var a = anchoredPosition + Vector2.Scale(d, m_Pivot);
                SetAnchored(a); Changed(true);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            if (corners == null || corners.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            if (corners == null || corners.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            SyncChain();
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentSize();
            var sd = m_SizeDelta;
            sd[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Pull();
            float anchor = end ? 1f : 0f;
            m_AnchorMin[axis] = anchor; m_AnchorMax[axis] = anchor;
            m_SizeDelta[axis] = size;
            var a = m_AnchoredPosition;
            a[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchoredPosition = a;
            Changed(true);
        }

        public void ForceUpdateRectTransforms() { SyncChain(); UnityEngine.UI.UIScene.SyncTree(this); }

        // ---- stand-in internals ----

        // A RectTransform under another RectTransform is placed by its anchors; a root canvas is
        // placed by the Canvas; anything else (under a plain Transform) keeps its localPosition.
        internal bool DrivenByParent => parent is RectTransform && !IsRootCanvas;

        internal bool IsRootCanvas
        {
            get { var c = GetComponent<Canvas>(); return c != null && c.isRootCanvas; }
        }

        internal Vector2 Size()
        {
            var c = GetComponent<Canvas>();
            if (c != null && c.isRootCanvas) return c.renderMode != RenderMode.WorldSpace ? c.ScreenCanvasSize() : m_SizeDelta;
            var p = parent as RectTransform;
            return p == null ? m_SizeDelta : Vector2.Scale(p.Size(), m_AnchorMax - m_AnchorMin) + m_SizeDelta;
        }

        Vector2 ParentSize() => DrivenByParent ? ((RectTransform)parent).Size() : Vector2.zero;

        void SetAnchored(Vector2 a)
        {
            if (DrivenByParent) m_AnchoredPosition = a;
            else { var lp = localPosition; localPosition = new Vector3(a.x, a.y, lp.z); }
        }

        // Takes in a direct write to localPosition made since the last sync.
        internal void Pull()
        {
            // A direct localPosition write made while m_Synced is false is not taken in: the next
            // sync sets localPosition from m_AnchoredPosition, whereas in Unity a localPosition
            // write always moves anchoredPosition with it.
            if (!m_Synced || !DrivenByParent) return;
            var lp = localPosition;
            // Moves of 1e-4 or less on both x and y are not noticed here, so anchoredPosition
            // keeps its old value, while in Unity it follows any localPosition change.
            if (Mathf.Abs(lp.x - m_Written.x) > 1e-4f || Mathf.Abs(lp.y - m_Written.y) > 1e-4f)
            {
                m_AnchoredPosition = new Vector2(lp.x, lp.y) - m_WrittenRef;
                m_Written = new Vector2(lp.x, lp.y);
            }
        }

        // Writes localPosition from the anchors (the Canvas drives a root canvas instead).
        internal void SyncSelf() => SyncIn(DrivenByParent ? ((RectTransform)parent).rect : (Rect?)null);

        // The same, with the parent's rect already known (null: not placed by a parent rect); returns the own rect.
        internal Rect SyncIn(Rect? parentRect)
        {
            var c = GetComponent<Canvas>();
            if (c != null && c.isRootCanvas) { c.DriveRoot(); return rect; }
            if (parentRect == null || !(parent is RectTransform)) { m_Synced = false; return RectFor(Vector2.zero); }
            Rect pr = parentRect.Value;
            Pull();
            Vector2 a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            Vector2 r = pr.position + Vector2.Scale(pr.size, a);
            Vector2 target = r + m_AnchoredPosition;
            var lp = localPosition;
            if (lp.x != target.x || lp.y != target.y) localPosition = new Vector3(target.x, target.y, lp.z);
            m_Written = target; m_WrittenRef = r; m_Synced = true;
            return RectFor(pr.size);
        }

        Rect RectFor(Vector2 parentSize)
        {
            Vector2 size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
            return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
        }

        // Layout groups place children along an axis from the left or top edge (size < 0 keeps it); the layout walk syncs them next.
        internal void PlaceForLayout(int axis, float inset, float size)
        {
            if (size < 0) size = m_SizeDelta[axis];
            float anchor = axis == 1 ? 1f : 0f;
            m_AnchorMin[axis] = anchor; m_AnchorMax[axis] = anchor;
            m_SizeDelta[axis] = size;
            m_AnchoredPosition[axis] = axis == 1 ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
        }

        // Syncs the ancestors from the canvas down to this one.
        internal void SyncChain()
        {
            var p = parent as RectTransform;
            if (p != null) p.SyncChain();
            SyncSelf();
        }

        void Changed(bool sizeChanged)
        {
            SyncSelf();
            if (sizeChanged) UnityEngine.UI.UIScene.SyncChildren(this);
        }
    }
}
