// Stand-in for UnityEngine.Canvas (Unity engine): render mode, sorting and scale; a screen-space root canvas covers the screen, in screen pixels.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The scale factor comes from an enabled CanvasScaler on a root canvas that is not
    /// world-space, and otherwise from the stored value. Nested canvases use their root's scale
    /// factor, and a value near zero counts as one when sizing.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = Mathf.Clamp(value, -32768, 32767); }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }

        public float scaleFactor
        {
            get
            {
                if (!isRootCanvas) { var r = rootCanvas; return r != null && r != this ? r.scaleFactor : m_ScaleFactor; }
                if (m_RenderMode != RenderMode.WorldSpace)
                {
                    var sc = GetComponent<UnityEngine.UI.CanvasScaler>();
                    if (sc != null && sc.enabled) return sc.ComputeScale();
                }
                return m_ScaleFactor;
            }
            set => m_ScaleFactor = value;
        }

        public bool isRootCanvas
        {
            get
            {
                for (var p = transform.parent; p != null; p = p.parent)
                    if (p.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var p = transform.parent; p != null; p = p.parent)
                {
                    var c = p.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        public static void ForceUpdateCanvases() => UnityEngine.UI.UIScene.SyncAll();

        // ---- stand-in internals ----

        internal Vector2 ScreenCanvasSize()
        {
            float s = scaleFactor; if (s <= 1e-5f) s = 1f;
            return new Vector2(Screen.width / s, Screen.height / s);
        }

        // A screen-space root canvas sits at the screen centre, unrotated, scaled by scaleFactor,
        // so its children's world positions are screen pixels.
        internal void DriveRoot()
        {
            // ScreenSpaceCamera is driven like ScreenSpaceOverlay here, ignoring worldCamera and
            // planeDistance, whereas Unity places such a canvas planeDistance in front of its
            // camera.
            if (m_RenderMode == RenderMode.WorldSpace) return;
            var t = transform;
            float s = scaleFactor; if (s <= 1e-5f) s = 1f;
            var want = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            if (t.rotation != Quaternion.identity) t.rotation = Quaternion.identity;
            Vector3 ls = new Vector3(s, s, s);
            if (t.parent != null)
            {
                Vector3 pl = t.parent.lossyScale;
                ls = new Vector3(pl.x != 0 ? s / pl.x : s, pl.y != 0 ? s / pl.y : s, pl.z != 0 ? s / pl.z : s);
            }
            if ((t.localScale - ls).sqrMagnitude > 1e-10f) t.localScale = ls;
            if ((t.position - want).sqrMagnitude > 1e-6f) t.position = want;
        }
    }
}
