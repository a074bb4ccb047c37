// Stand-in for TMPro (TextMesh Pro package): TMP_Text, TextMeshProUGUI, TMP_InputField (focused when activated, selected or
// clicked; ends its edit on Enter or when deselected), TMP_FontAsset; text and style values kept, no mesh generated.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        protected Material m_fontMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
                m_fontMaterial = null;
            }
        }

        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                m_fontMaterial = null;
            }
        }

        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null && m_sharedMaterial != null)
                {
                    m_fontMaterial = new Material(m_sharedMaterial) { name = m_sharedMaterial.name + " (Instance)" };
                    m_sharedMaterial = m_fontMaterial;
                }
                return m_fontMaterial;
            }
            set
            {
                m_fontMaterial = value;
                m_sharedMaterial = value;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, float arg0)
        {
            text = Format(sourceText, arg0, 0f, 0f);
        }

        public void SetText(string sourceText, float arg0, float arg1)
        {
            text = Format(sourceText, arg0, arg1, 0f);
        }

        public void SetText(string sourceText, float arg0, float arg1, float arg2)
        {
            text = Format(sourceText, arg0, arg1, arg2);
        }

        // TMP placeholders: {n} prints the value, {n:d} prints it with d decimals (n = argument index).
        static string Format(string source, float a0, float a1, float a2)
        {
            if (source == null) return string.Empty;
            var sb = new StringBuilder(source.Length + 8);
            for (int i = 0; i < source.Length; i++)
            {
                char ch = source[i];
                int close = ch == '{' ? source.IndexOf('}', i) : -1;
                if (close > i + 1)
                {
                    string inner = source.Substring(i + 1, close - i - 1);
                    int colon = inner.IndexOf(':');
                    string idx = colon >= 0 ? inner.Substring(0, colon) : inner;
                    if (int.TryParse(idx, NumberStyles.None, CultureInfo.InvariantCulture, out int n) && n >= 0 && n <= 2)
                    {
                        float v = n == 0 ? a0 : n == 1 ? a1 : a2;
                        if (colon >= 0 && int.TryParse(inner.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int decimals))
                            sb.Append(v.ToString("F" + decimals, CultureInfo.InvariantCulture));
                        else
                            sb.Append(v.ToString(CultureInfo.InvariantCulture));
                        i = close;
                        continue;
                    }
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        bool m_Focused;

        protected TMP_InputField()
        {
        }

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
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

        public void ActivateInputField()
        {
            m_Focused = true;
        }

        // Selecting or clicking the field focuses it again.
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }

        // A focused field ends its edit on Enter.
        internal override void EngineUpdate()
        {
            // Only Enter is read in this stub, so typed characters never reach text, unlike
            // TextMesh Pro, which edits the text from key input.
            if (m_Focused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                m_Focused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (m_Focused)
            {
                m_Focused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
