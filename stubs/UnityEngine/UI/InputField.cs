// Stand-in for Unity's UnityEngine.UI.InputField: keeps its text (validated as its content type asks), caret and focus; fires onValueChanged on a change and onEndEdit when editing ends. It takes typed keys from Input while focused and draws nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Setting text and typing both pass characters through onValidateInput, or through the
    /// built-in validation that contentType picks when none is set, and through the character
    /// limit, then fire onValueChanged and refresh the label. Focus comes a frame late: selecting,
    /// clicking or submitting only raise a flag, and the next LateUpdate takes focus, selects
    /// everything and saves the text so that Escape can restore it. Ending the edit, by Enter on a
    /// non-newline line type, Escape, deselect or disable, fires onEndEdit with the final text
    /// while the field is interactable.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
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

        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password
        }

        public enum CharacterValidation
        {
            None,
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            EmailAddress
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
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

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private OnValidateInput m_OnValidateInput;
        [SerializeField] protected string m_Text = string.Empty;

        protected int m_CaretPosition;
        protected int m_CaretSelectPosition;
        private bool m_AllowInput;
        private bool m_ShouldActivateNextUpdate;
        private bool m_WasCanceled;
        private string m_OriginalText = "";

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                EnforceContentType();
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }

        public int caretPosition
        {
            get { return m_CaretSelectPosition; }
            set
            {
                selectionAnchorPosition = value;
                selectionFocusPosition = value;
            }
        }

        public int selectionAnchorPosition
        {
            get { return m_CaretPosition; }
            set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        public int selectionFocusPosition
        {
            get { return m_CaretSelectPosition; }
            set { m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            if (text == value)
            {
                return;
            }
            OnValidateInput validator = onValidateInput;
            if (validator == null && m_CharacterValidation != CharacterValidation.None)
            {
                validator = Validate;
            }
            m_Text = InputText.Clean(value, m_LineType == LineType.SingleLine, m_CharacterLimit, validator);
            if (validator != null)
            {
                m_CaretPosition = m_CaretSelectPosition = m_Text.Length;
            }
            m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
            m_CaretSelectPosition = Math.Min(m_CaretSelectPosition, m_Text.Length);
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
            UpdateLabel();
        }

        protected char Validate(string text, int pos, char ch)
        {
            if (m_CharacterValidation == CharacterValidation.None || !enabled)
            {
                return ch;
            }
            return InputText.Validate(m_CharacterValidation, text, pos, ch);
        }

        private void EnforceContentType()
        {
            switch (contentType)
            {
                case ContentType.Standard:
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.Autocorrected:
                    m_InputType = InputType.AutoCorrect;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.IntegerNumber:
                    SetSingleLine(InputType.Standard, CharacterValidation.Integer);
                    break;
                case ContentType.DecimalNumber:
                    SetSingleLine(InputType.Standard, CharacterValidation.Decimal);
                    break;
                case ContentType.Alphanumeric:
                    SetSingleLine(InputType.Standard, CharacterValidation.Alphanumeric);
                    break;
                case ContentType.Name:
                    SetSingleLine(InputType.Standard, CharacterValidation.Name);
                    break;
                case ContentType.EmailAddress:
                    SetSingleLine(InputType.Standard, CharacterValidation.EmailAddress);
                    break;
                case ContentType.Password:
                    SetSingleLine(InputType.Password, CharacterValidation.None);
                    break;
                case ContentType.Pin:
                    SetSingleLine(InputType.Password, CharacterValidation.Integer);
                    break;
            }
        }

        private void SetSingleLine(InputType type, CharacterValidation validation)
        {
            m_LineType = LineType.SingleLine;
            m_InputType = type;
            m_CharacterValidation = validation;
        }

        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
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

        public void SelectAll()
        {
            m_CaretPosition = m_Text.Length;
            m_CaretSelectPosition = 0;
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (isFocused)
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
            m_OriginalText = text;
            m_WasCanceled = false;
            SelectAll();
        }

        public void DeactivateInputField()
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
                m_CaretPosition = m_CaretSelectPosition = 0;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        // Keys typed while focused (Input.inputString, '\b' for backspace) edit the text at the caret; Return ends a single-line edit, Escape cancels it.
        protected virtual void LateUpdate()
        {
            // Typed keys are read here from Input.inputString in LateUpdate, unlike Unity's
            // InputField, which takes key events from the IMGUI event queue in OnUpdateSelected;
            // arrows, Delete and editing shortcuts therefore do nothing in this stub.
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
            OnValidateInput validator = onValidateInput;
            if (validator == null && m_CharacterValidation != CharacterValidation.None)
            {
                validator = Validate;
            }
            foreach (char c in Input.inputString)
            {
                if ((c == '\n' || c == '\r') && m_LineType != LineType.MultiLineNewline)
                {
                    DeactivateInputField();
                    return;
                }
                if (c == '\t' && m_LineType == LineType.SingleLine)
                {
                    continue;
                }
                string edited = InputText.Edit(m_Text, ref m_CaretPosition, ref m_CaretSelectPosition, c == '\r' ? '\n' : c, validator, m_CharacterLimit);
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
            if (m_Text == null)
            {
                m_Text = string.Empty;
            }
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

    // Text cleaning and character validation shared by InputField and TMPro's TMP_InputField.
    internal static class InputText
    {
        internal static string Clean(string value, bool singleLine, int characterLimit, InputField.OnValidateInput validator)
        {
            if (value == null)
            {
                value = "";
            }
            value = value.Replace("\0", string.Empty);
            if (singleLine)
            {
                value = value.Replace("\n", "").Replace("\t", "");
            }
            if (validator == null)
            {
                return characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            }
            string result = "";
            int charactersToCheck = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
            for (int i = 0; i < charactersToCheck; ++i)
            {
                char c = validator(result, result.Length, value[i]);
                if (c != 0)
                {
                    result += c;
                }
            }
            return result;
        }

        // One typed character at the selection: backspace deletes the selection or the character before the caret; any other goes through the validator and the character limit.
        internal static string Edit(string text, ref int anchor, ref int focus, char c, InputField.OnValidateInput validator, int characterLimit)
        {
            int start = Math.Min(Math.Min(anchor, focus), text.Length);
            int end = Math.Min(Math.Max(anchor, focus), text.Length);
            if (c == '\b')
            {
                if (start == end && start > 0)
                {
                    start--;
                }
                text = text.Remove(start, end - start);
            }
            else
            {
                if (validator != null)
                {
                    c = validator(text, start, c);
                }
                if (c == 0)
                {
                    return text;
                }
                text = text.Remove(start, end - start);
                if (characterLimit <= 0 || text.Length < characterLimit)
                {
                    text = text.Insert(start, c.ToString());
                    start++;
                }
            }
            anchor = focus = start;
            return text;
        }

        internal static char Validate(InputField.CharacterValidation validation, string text, int pos, char ch)
        {
            switch (validation)
            {
                case InputField.CharacterValidation.Integer:
                case InputField.CharacterValidation.Decimal:
                    bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
                    if (!cursorBeforeDash)
                    {
                        if (ch >= '0' && ch <= '9')
                        {
                            return ch;
                        }
                        if (ch == '-' && pos == 0)
                        {
                            return ch;
                        }
                        if (ch == '.' && validation == InputField.CharacterValidation.Decimal && !text.Contains("."))
                        {
                            return ch;
                        }
                    }
                    return (char)0;
                case InputField.CharacterValidation.Alphanumeric:
                    return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : (char)0;
                // Unlike Unity, which keeps the typed case of a letter after an apostrophe and
                // allows only one apostrophe in the text, this stub lowercases a letter after an
                // apostrophe (O' followed by B gives O'b) and accepts an apostrophe after any
                // character that is neither a space nor an apostrophe.
                case InputField.CharacterValidation.Name:
                    char prev = pos > 0 ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch))
                    {
                        return prev == ' ' ? char.ToUpper(ch) : char.ToLower(ch);
                    }
                    if ((ch == ' ' || ch == '\'') && prev != ' ' && prev != '\'' && pos > 0)
                    {
                        return ch;
                    }
                    return (char)0;
                case InputField.CharacterValidation.EmailAddress:
                    if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                    {
                        return ch;
                    }
                    if (ch == '@' && text.IndexOf('@') == -1)
                    {
                        return ch;
                    }
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) != -1)
                    {
                        return ch;
                    }
                    if (ch == '.' && pos > 0 && text[pos - 1] != '.')
                    {
                        return ch;
                    }
                    return (char)0;
            }
            return ch;
        }
    }
}
