// Stand-in for UnityEngine.UI.CanvasScaler and GraphicRaycaster (Unity UI package): the scale a screen-space canvas gets, and the marker that lets a canvas receive raycasts.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] float m_DynamicPixelsPerUnit = 1f;
        [SerializeField] Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] float m_FallbackScreenDPI = 96f;
        [SerializeField] float m_DefaultSpriteDPI = 96f;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float dynamicPixelsPerUnit { get => m_DynamicPixelsPerUnit; set => m_DynamicPixelsPerUnit = value; }
        public Unit physicalUnit { get => m_PhysicalUnit; set => m_PhysicalUnit = value; }
        public float fallbackScreenDPI { get => m_FallbackScreenDPI; set => m_FallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set => m_DefaultSpriteDPI = Mathf.Max(1, value); }

        internal float ComputeScale()
        {
            switch (m_UiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                {
                    float rw = m_ReferenceResolution.x > 0 ? m_ReferenceResolution.x : 1f;
                    float rh = m_ReferenceResolution.y > 0 ? m_ReferenceResolution.y : 1f;
                    float sw = Screen.width / rw, sh = Screen.height / rh;
                    switch (m_ScreenMatchMode)
                    {
                        case ScreenMatchMode.Expand: return Mathf.Min(sw, sh);
                        case ScreenMatchMode.Shrink: return Mathf.Max(sw, sh);
                        default:
                            float lw = Mathf.Log(sw, 2), lh = Mathf.Log(sh, 2);
                            return Mathf.Pow(2, Mathf.Lerp(lw, lh, m_MatchWidthOrHeight));
                    }
                }
                case ScaleMode.ConstantPhysicalSize:
                    // The stub divides Screen.dpi by defaultSpriteDPI and ignores physicalUnit and
                    // fallbackScreenDPI. Unity uses the fallback DPI when the screen reports 0,
                    // then divides by the DPI of the chosen unit.
                    return Screen.dpi / (m_DefaultSpriteDPI > 0 ? m_DefaultSpriteDPI : 96f);
                default:
                    return m_ScaleFactor;
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        [SerializeField] bool m_IgnoreReversedGraphics = true;
        [SerializeField] BlockingObjects m_BlockingObjects = BlockingObjects.None;
        public bool ignoreReversedGraphics { get => m_IgnoreReversedGraphics; set => m_IgnoreReversedGraphics = value; }
        public BlockingObjects blockingObjects { get => m_BlockingObjects; set => m_BlockingObjects = value; }
        /// <summary>
        /// The canvas sortingOrder is returned for every render mode here. Unity returns it only
        /// for a Screen Space - Overlay canvas and gives the base priority otherwise.
        /// </summary>
        public override int sortOrderPriority { get { var c = GetComponent<Canvas>(); return c != null ? c.sortingOrder : 0; } }
    }
}
