// Stand-in for UnityEngine.Camera (Unity engine): projection state and plain world/screen conversions, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Conversions assume a view centred on the camera's forward axis. Its half-height is
    /// orthographicSize, or |z| × tan(fieldOfView/2) in perspective, widened by the Screen aspect;
    /// at 60° and z = 10 that is about 5.77. No projection matrix or camera viewport rect is used,
    /// unlike Unity.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;

        static readonly List<Camera> s_All = new List<Camera>();
        public Camera() { s_All.Add(this); }
        internal static void ResetAll() => s_All.Clear();

        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                foreach (var c in s_All)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Half extents of the view at distance z (in camera space, z along the camera's forward).
        Vector2 HalfView(float z)
        {
            float h = m_Orthographic ? m_OrthographicSize : Mathf.Abs(z) * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 hv = HalfView(l.z);
            float sx = hv.x > 0 ? l.x / hv.x : 0f, sy = hv.y > 0 ? l.y / hv.y : 0f;
            if (!m_Orthographic && l.z < 0) { sx = -sx; sy = -sy; }
            return new Vector3((sx + 1f) * 0.5f, (sy + 1f) * 0.5f, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 hv = HalfView(v.z);
            var l = new Vector3((v.x * 2f - 1f) * hv.x, (v.y * 2f - 1f) * hv.y, v.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(Screen.width > 0 ? s.x / Screen.width : 0f, Screen.height > 0 ? s.y / Screen.height : 0f, s.z));

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, m_NearClipPlane));
            Vector3 dir = m_Orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }
    }
}
