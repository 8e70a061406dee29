// Stand-in for TextMesh Pro's TMPro.TMP_InputField (package not available here).
// text: setting a different string invokes onValueChanged and refreshes the shown label
// (textComponent, masked with '*' while inputType is Password). The scene builder (or a test)
// plays the user finishing an edit with onEndEdit. Setting contentType applies its
// input type; setting a different inputType makes the content type Custom, as in TextMesh Pro.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            Alphanumeric,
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

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private bool m_ReadOnly;

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>The text component that shows the text.</summary>
        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public bool readOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        /// <summary>Moves the caret to the start of the text (a selection, extended with shift, is not modelled).</summary>
        public void MoveTextStart(bool shift)
        {
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                if (m_ContentType == value)
                    return;
                m_ContentType = value;
                EnforceContentType();
            }
        }

        public InputType inputType
        {
            get { return m_InputType; }
            set
            {
                if (m_InputType == value)
                    return;
                m_InputType = value;
                m_ContentType = ContentType.Custom;
            }
        }

        private void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Custom:
                    return;
                case ContentType.Autocorrected:
                    m_InputType = InputType.AutoCorrect;
                    break;
                case ContentType.Password:
                case ContentType.Pin:
                    m_InputType = InputType.Password;
                    break;
                default:
                    m_InputType = InputType.Standard;
                    break;
            }
        }

        protected void SetText(string value, bool sendCallback)
        {
            if (value == null)
                value = "";
            value = value.Replace("\0", string.Empty);
            if (m_Text == value)
                return;
            m_Text = value;
            if (sendCallback)
                onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent == null)
                return;
            m_TextComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
        }
    }
}
