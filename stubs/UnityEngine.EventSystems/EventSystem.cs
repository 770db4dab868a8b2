// Stand-in for UnityEngine.EventSystems (Unity UI package): UIBehaviour, EventSystem (selection, RaycastAll), input module and raycaster bases.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public virtual void Process() { }
    }

    // Pointer input is delivered by UnityEngine.UI.UIHost (the host's taps and drags), not polled here.
    public class StandaloneInputModule : BaseInputModule
    {
        [SerializeField] string m_HorizontalAxis = "Horizontal";
        [SerializeField] string m_VerticalAxis = "Vertical";
        [SerializeField] string m_SubmitButton = "Submit";
        [SerializeField] string m_CancelButton = "Cancel";
        public string horizontalAxis { get => m_HorizontalAxis; set => m_HorizontalAxis = value; }
        public string verticalAxis { get => m_VerticalAxis; set => m_VerticalAxis = value; }
        public string submitButton { get => m_SubmitButton; set => m_SubmitButton = value; }
        public string cancelButton { get => m_CancelButton; set => m_CancelButton = value; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual Camera eventCamera => null;
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        [SerializeField] int m_DragThreshold = 10;

        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                if (s_Current != null && s_Current.isActiveAndEnabled) return s_Current;
                s_Current = null;
                foreach (var go in EngineHost.AllGameObjects(false))
                {
                    var es = go.GetComponent<EventSystem>();
                    if (es != null && es.enabled) { s_Current = es; break; }
                }
                return s_Current;
            }
            set => s_Current = value;
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public bool alreadySelecting => m_SelectionGuard;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) return;
            if (selected == m_CurrentSelected && (selected != null || (object)m_CurrentSelected == null)) return;
            m_SelectionGuard = true;
            var old = m_CurrentSelected;
            if (old != null) ExecuteEvents.Execute<IDeselectHandler>(old, pointer, (h, d) => h.OnDeselect(d));
            m_CurrentSelected = selected;
            if (selected != null) ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
            m_SelectionGuard = false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // This stub takes its hits from UIScene.Raycast at the pointer position, while Unity
            // asks every active raycaster component and sorts their results.
            UnityEngine.UI.UIScene.Raycast(eventData.position, raycastResults);
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>
        /// This stub ignores pointerId and raycasts at the current mouse position, counting any
        /// hit, while Unity checks the input module's last known data for that pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var hits = new List<RaycastResult>();
            UnityEngine.UI.UIScene.Raycast(Input.mousePosition, hits);
            return hits.Count > 0;
        }

        protected override void OnEnable() { if (s_Current == null || !s_Current.isActiveAndEnabled) s_Current = this; }
        protected override void OnDisable() { if (s_Current == this) s_Current = null; }

        internal static void ResetStatic() { s_Current = null; }
    }
}
