// Stand-in for TextMeshPro's TMP_InputField: keeps its text, caret and focus as UnityEngine.UI.InputField does; fires onValueChanged on a change and onEndEdit when editing ends. It takes typed keys from Input while focused and draws nothing.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// IUpdateSelectedHandler is not implemented, while TMP_InputField reads keyboard events in
    /// OnUpdateSelected, so this stub polls Input in LateUpdate instead.
    /// </summary>
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        /// <summary>
        /// A single bool takes the place of TMP_InputField's lineType, so there is no
        /// MultiLineSubmit mode, in which text wraps over lines but Return still ends the edit.
        /// </summary>
        [SerializeField] private bool m_MultiLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] protected string m_Text = string.Empty;
        /// <summary>
        /// There is no onSubmit, onSelect or onDeselect event, unlike TMP_InputField, so pressing
        /// Return in a single-line field fires only onEndEdit here.
        /// </summary>
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private int m_StringPosition;
        private int m_StringSelectPosition;
        private bool m_AllowInput;
        private bool m_ShouldActivateNextUpdate;
        private bool m_WasCanceled;
        private string m_OriginalText = "";
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public int caretPosition
        {
            get { return m_StringSelectPosition; }
            set
            {
                m_StringPosition = m_StringSelectPosition = Mathf.Clamp(value, 0, m_Text.Length);
            }
        }

        private InputField.CharacterValidation validation
        {
            get
            {
                switch (m_ContentType)
                {
                    case ContentType.IntegerNumber:
                    case ContentType.Pin:
                        return InputField.CharacterValidation.Integer;
                    case ContentType.DecimalNumber:
                        return InputField.CharacterValidation.Decimal;
                    case ContentType.Alphanumeric:
                        return InputField.CharacterValidation.Alphanumeric;
                    case ContentType.Name:
                        return InputField.CharacterValidation.Name;
                    case ContentType.EmailAddress:
                        return InputField.CharacterValidation.EmailAddress;
                }
                return InputField.CharacterValidation.None;
            }
        }

        private InputField.OnValidateInput Validator()
        {
            if (onValidateInput != null)
            {
                return (t, i, c) => onValidateInput(t, i, c);
            }
            var mode = validation;
            if (mode == InputField.CharacterValidation.None)
            {
                return null;
            }
            return (t, i, c) => InputText.Validate(mode, t, i, c);
        }

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            if (m_Text == value)
            {
                return;
            }
            m_Text = InputText.Clean(value, !m_MultiLine, m_CharacterLimit, Validator());
            m_StringPosition = Math.Min(m_StringPosition, m_Text.Length);
            m_StringSelectPosition = Math.Min(m_StringSelectPosition, m_Text.Length);
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                bool hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        public void ForceLabelUpdate()
        {
            UpdateLabel();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused)
            {
                return;
            }
            m_ShouldActivateNextUpdate = true;
        }

        private void ActivateInputFieldInternal()
        {
            if (EventSystem.current == null)
            {
                return;
            }
            if (EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            m_StringPosition = m_Text.Length;
            m_StringSelectPosition = 0;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
            if (IsInteractable())
            {
                if (m_WasCanceled)
                {
                    text = m_OriginalText;
                }
                m_OnEndEdit.Invoke(m_Text);
            }
            if (clearSelection)
            {
                m_StringPosition = m_StringSelectPosition = 0;
            }
        }

        // Keys typed while focused (Input.inputString, '\b' for backspace) edit the text at the caret; Return ends a single-line edit, Escape cancels it.
        protected virtual void LateUpdate()
        {
            if (m_ShouldActivateNextUpdate)
            {
                m_ShouldActivateNextUpdate = false;
                if (!isFocused)
                {
                    ActivateInputFieldInternal();
                    return;
                }
            }
            if (!isFocused)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                m_WasCanceled = true;
                DeactivateInputField();
                return;
            }
            InputField.OnValidateInput validator = Validator();
            // Only characters that appear in Input.inputString reach the text, so arrow keys,
            // Delete, Home, End and copy and paste shortcuts, which TMP_InputField handles, have
            // no effect here.
            foreach (char c in Input.inputString)
            {
                if ((c == '\n' || c == '\r') && !m_MultiLine)
                {
                    DeactivateInputField();
                    return;
                }
                string edited = InputText.Edit(m_Text, ref m_StringPosition, ref m_StringSelectPosition, c == '\r' ? '\n' : c, validator, m_CharacterLimit);
                if (edited != m_Text)
                {
                    m_Text = edited;
                    m_OnValueChanged.Invoke(m_Text);
                    UpdateLabel();
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (!isFocused)
            {
                m_ShouldActivateNextUpdate = true;
            }
        }
    }
}
