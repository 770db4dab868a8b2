// Stand-in for TMPro.TMP_InputField (TextMesh Pro package): text, focus and edit events; typing comes from UIHost.Type.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] RectTransform m_TextViewport;
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();

        [NonSerialized] bool m_Focused;

        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); } }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }
        public LineType lineType { get => m_LineType; set => m_LineType = value; }
        public InputType inputType { get => m_InputType; set => m_InputType = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool multiLine => m_LineType != LineType.SingleLine;
        public bool isFocused => m_Focused;
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\r", "");
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text) { UpdateLabel(); return; }
            m_Text = value;
            UpdateLabel();
            if (notify) m_OnValueChanged.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            // Masks with a fixed '*', whereas TMP_InputField uses its settable asteriskChar.
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin || m_InputType == InputType.Password
                    ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable()) return;
            // Focus is taken at once here; TMP_InputField defers activation to its next
            // LateUpdate, so there isFocused turns true a frame later.
            m_Focused = true;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !m_Focused) ActivateInputField();
        }

        // Typed characters: '\n' submits (or breaks the line in MultiLineNewline), '\b' deletes.
        internal void TypeText(string s)
        {
            if (!m_Focused) ActivateInputField();
            if (m_ReadOnly || s == null) return;
            foreach (char ch in s)
            {
                // There is no caret here, so backspace always drops the last character;
                // TMP_InputField deletes at the caret or removes the selection.
                if (ch == '\b') { if (m_Text.Length > 0) SetText(m_Text.Substring(0, m_Text.Length - 1), true); continue; }
                if (ch == '\n' || ch == '\r')
                {
                    if (m_LineType == LineType.MultiLineNewline) { Append('\n'); continue; }
                    m_OnSubmit.Invoke(m_Text);
                    DeactivateInputField();
                    continue;
                }
                Append(ch);
            }
        }

        void Append(char ch)
        {
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) return;
            // Pin takes a leading '-' here and DecimalNumber takes any number of '.', while
            // TMP_InputField lets Pin have only digits and a decimal field only one point;
            // char.IsDigit and char.IsLetterOrDigit also pass non-ASCII digits and letters that
            // the package's ASCII range checks reject.
            if (m_ContentType == ContentType.IntegerNumber || m_ContentType == ContentType.Pin)
            { if (!char.IsDigit(ch) && !(ch == '-' && m_Text.Length == 0)) return; }
            else if (m_ContentType == ContentType.DecimalNumber)
            { if (!char.IsDigit(ch) && ch != '.' && !(ch == '-' && m_Text.Length == 0)) return; }
            else if (m_ContentType == ContentType.Alphanumeric && !char.IsLetterOrDigit(ch)) return;
            SetText(m_Text + ch, true);
        }
    }
}
