// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package): content moved inside a viewport by normalized position, drags and scroll events; no inertia or elastic animation.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] Vector2 m_DragStartLocal, m_ContentStart;
        [NonSerialized] bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // The view and content extents on one axis, in the space of the content's parent.
        bool Bounds(int axis, out float vMin, out float vSize, out float cMin, out float cSize)
        {
            vMin = vSize = cMin = cSize = 0;
            var view = ViewRect;
            if (m_Content == null || view == null || m_Content.parent == null) return false;
            var space = m_Content.parent;
            var corners = new Vector3[4];
            view.GetWorldCorners(corners);
            Extent(space, corners, axis, out vMin, out float vMax);
            m_Content.GetWorldCorners(corners);
            Extent(space, corners, axis, out cMin, out float cMax);
            vSize = vMax - vMin; cSize = cMax - cMin;
            return true;
        }

        static void Extent(Transform space, Vector3[] corners, int axis, out float min, out float max)
        {
            min = float.MaxValue; max = float.MinValue;
            foreach (var w in corners) { float v = space.InverseTransformPoint(w)[axis]; min = Mathf.Min(min, v); max = Mathf.Max(max, v); }
        }

        float GetNormalized(int axis)
        {
            if (!Bounds(axis, out float vMin, out float vSize, out float cMin, out float cSize)) return 0;
            if (cSize <= vSize) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (!Bounds(axis, out float vMin, out float vSize, out float cMin, out float cSize)) return;
            float wantMin = vMin - value * (cSize - vSize);
            float delta = wantMin - cMin;
            if (Mathf.Abs(delta) < 1e-3f) return;
            var p = m_Content.anchoredPosition; p[axis] += delta; m_Content.anchoredPosition = p;
            // onValueChanged fires right away, once per moved axis, so the normalizedPosition
            // setter can fire it twice. Unity raises it from LateUpdate at most once per frame.
            m_OnValueChanged.Invoke(new Vector2(GetNormalized(0), GetNormalized(1)));
        }

        void Clamp()
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                if (!Bounds(axis, out _, out float vSize, out _, out float cSize)) return;
                float n = GetNormalized(axis);
                // Content no larger than the view is pinned to the top (vertical) or left
                // (horizontal). Unity instead widens the content bounds to the view size around
                // the content's pivot.
                float want = cSize <= vSize ? (axis == 1 ? 1f : 0f) : Mathf.Clamp01(n);
                if (Mathf.Abs(want - n) > 1e-4f) SetNormalized(want, axis);
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Any pointer button starts a drag here, whereas Unity's drag handlers act only on the
            // left button.
            if (m_Content == null || !IsActive()) return;
            // A null camera maps the point as for a Screen Space - Overlay canvas. Unity passes
            // the event's press camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, null, out m_DragStartLocal);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || m_Content == null || !IsActive()) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, null, out var local);
            Vector2 d = local - m_DragStartLocal;
            var p = m_ContentStart;
            if (m_Horizontal) p.x += d.x;
            if (m_Vertical) p.y += d.y;
            m_Content.anchoredPosition = p;
            if (m_MovementType == MovementType.Clamped) Clamp();
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; Clamp(); }

        public virtual void OnScroll(PointerEventData data)
        {
            if (m_Content == null || !IsActive()) return;
            Vector2 d = data.scrollDelta; d.y *= -1;
            // Only the vertical-only case remaps the wheel. When only horizontal is enabled, Unity
            // turns vertical wheel motion into horizontal motion, whereas here that motion is
            // dropped.
            if (m_Vertical && !m_Horizontal && Mathf.Abs(d.x) > Mathf.Abs(d.y)) d.y = d.x;
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            m_Content.anchoredPosition = m_Content.anchoredPosition + d * m_ScrollSensitivity;
            Clamp();
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        // Scrolls so the target's centre sits inside the view (used by UIHost.Click).
        internal void ScrollIntoView(RectTransform target)
        {
            var view = ViewRect;
            if (m_Content == null || view == null || target == null) return;
            var corners = new Vector3[4];
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                view.GetWorldCorners(corners);
                Extent(m_Content.parent, corners, axis, out float vMin, out float vMax);
                target.GetWorldCorners(corners);
                Extent(m_Content.parent, corners, axis, out float tMin, out float tMax);
                float centre = (tMin + tMax) * 0.5f;
                if (centre >= vMin && centre <= vMax) continue;
                var p = m_Content.anchoredPosition; p[axis] += (vMin + vMax) * 0.5f - centre; m_Content.anchoredPosition = p;
                Clamp();
            }
        }
    }
}
