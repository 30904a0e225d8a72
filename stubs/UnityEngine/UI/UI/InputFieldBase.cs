// Stand-in for what Unity UI's InputField and TextMeshPro's TMP_InputField share: text with validation and limit, focus, and the change/end-edit/submit/select events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    public abstract class InputFieldBase<TText> : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler where TText : MaskableGraphic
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

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        public enum CharacterValidation
        {
            None,
            Digit,
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            EmailAddress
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

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TText m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private bool m_ShouldActivateOnSelect = true;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private OnValidateInput m_OnValidateInput;

        [NonSerialized] private bool m_AllowInput;
        [NonSerialized] private int m_CaretPosition;
        [NonSerialized] private int m_AnchorPosition;

        public TText textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool shouldActivateOnSelect { get { return m_ShouldActivateOnSelect; } set { m_ShouldActivateOnSelect = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public SelectionEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
        public bool isFocused { get { return m_AllowInput; } }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.IntegerNumber:
                        m_CharacterValidation = CharacterValidation.Integer;
                        break;
                    case ContentType.DecimalNumber:
                        m_CharacterValidation = CharacterValidation.Decimal;
                        break;
                    case ContentType.Alphanumeric:
                        m_CharacterValidation = CharacterValidation.Alphanumeric;
                        break;
                    case ContentType.Name:
                        m_CharacterValidation = CharacterValidation.Name;
                        break;
                    case ContentType.EmailAddress:
                        m_CharacterValidation = CharacterValidation.EmailAddress;
                        break;
                    case ContentType.Pin:
                        m_CharacterValidation = CharacterValidation.Digit;
                        break;
                    case ContentType.Custom:
                        break;
                    default:
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                }
                if (value != ContentType.Custom && value != ContentType.Standard && value != ContentType.Autocorrected)
                {
                    m_LineType = LineType.SingleLine;
                }
                UpdateLabel();
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                {
                    SetText(m_Text.Substring(0, m_CharacterLimit), true);
                }
            }
        }

        public virtual string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public int caretPosition
        {
            get { return m_CaretPosition; }
            set
            {
                m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
                m_AnchorPosition = m_CaretPosition;
            }
        }

        public int selectionAnchorPosition
        {
            get { return m_AnchorPosition; }
            set { m_AnchorPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        public int selectionFocusPosition
        {
            get { return m_CaretPosition; }
            set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine)
            {
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            }
            string result = value;
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                result = string.Empty;
                foreach (char c in value)
                {
                    if (m_CharacterLimit > 0 && result.Length >= m_CharacterLimit)
                    {
                        break;
                    }
                    char valid = m_OnValidateInput != null ? m_OnValidateInput(result, result.Length, c) : Validate(result, result.Length, c);
                    if (valid != 0)
                    {
                        result += valid;
                    }
                }
            }
            else if (m_CharacterLimit > 0 && result.Length > m_CharacterLimit)
            {
                result = result.Substring(0, m_CharacterLimit);
            }
            if (result == m_Text)
            {
                return;
            }
            m_Text = result;
            m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            m_AnchorPosition = Mathf.Clamp(m_AnchorPosition, 0, m_Text.Length);
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
            UpdateLabel();
        }

        protected char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Digit:
                    return char.IsDigit(ch) ? ch : '\0';
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    if (char.IsDigit(ch))
                    {
                        return ch;
                    }
                    if (ch == '-' && pos == 0 && !text.Contains("-"))
                    {
                        return ch;
                    }
                    if ((ch == '.' || ch == ',') && m_CharacterValidation == CharacterValidation.Decimal && !text.Contains(".") && !text.Contains(","))
                    {
                        return ch;
                    }
                    return '\0';
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) ? ch : '\0';
                case CharacterValidation.Name:
                    return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-' ? ch : '\0';
                case CharacterValidation.EmailAddress:
                    return char.IsLetterOrDigit(ch) || "!#$%&'*+-/=?^_`{|}~.@".IndexOf(ch) >= 0 ? ch : '\0';
                default:
                    return ch;
            }
        }

        private protected abstract void ShowText(TText label, string value);

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                ShowText(m_TextComponent, m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text);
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

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_AllowInput = false;
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || m_AllowInput)
            {
                return;
            }
            m_AllowInput = true;
            m_AnchorPosition = 0;
            m_CaretPosition = m_Text.Length;
        }

        private protected void EndEdit()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        // Keyboard input from the host: each character as typed; '\b' erases, a line break in a single-line field submits.
        public void TypeText(string input)
        {
            ActivateInputField();
            if (!m_AllowInput || m_ReadOnly || input == null)
            {
                return;
            }
            foreach (char c in input)
            {
                if (!m_AllowInput)
                {
                    return;
                }
                if (m_AnchorPosition != m_CaretPosition && ((c != '\n' && c != '\r') || m_LineType == LineType.MultiLineNewline))
                {
                    // what is typed replaces the selection (a field selects all of its text when it gets the focus)
                    int from = Mathf.Min(m_AnchorPosition, m_CaretPosition);
                    m_Text = m_Text.Remove(from, Mathf.Abs(m_CaretPosition - m_AnchorPosition));
                    m_CaretPosition = m_AnchorPosition = from;
                    if (c == '\b')
                    {
                        m_OnValueChanged.Invoke(m_Text);
                        UpdateLabel();
                        continue;
                    }
                }
                if (c == '\b')
                {
                    if (m_CaretPosition > 0)
                    {
                        m_CaretPosition--;
                        m_Text = m_Text.Remove(m_CaretPosition, 1);
                        m_AnchorPosition = m_CaretPosition;
                        m_OnValueChanged.Invoke(m_Text);
                        UpdateLabel();
                    }
                    continue;
                }
                if ((c == '\n' || c == '\r') && m_LineType != LineType.MultiLineNewline)
                {
                    m_OnSubmit.Invoke(m_Text);
                    EndEdit();
                    return;
                }
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
                {
                    continue;
                }
                char valid = m_OnValidateInput != null ? m_OnValidateInput(m_Text, m_CaretPosition, c) : Validate(m_Text, m_CaretPosition, c);
                if (valid == 0)
                {
                    continue;
                }
                m_Text = m_Text.Insert(m_CaretPosition, valid.ToString());
                m_CaretPosition++;
                m_AnchorPosition = m_CaretPosition;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            if (m_ShouldActivateOnSelect)
            {
                ActivateInputField();
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            EndEdit();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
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
            ActivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
        }
    }
}
