// Stand-in for TMPro's TMP_Text, TextMeshProUGUI and TextMeshPro (TextMeshPro): the text and its style values; textInfo is computed from the text, nothing is laid out.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableVertexGradient;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_maxVisibleWords = 99999;
        [SerializeField] protected int m_maxVisibleLines = 99999;
        [SerializeField] protected int m_pageToDisplay = 1;

        [NonSerialized] private TMP_TextInfo m_textInfo;
        [NonSerialized] private string m_parsedText;
        [NonSerialized] private bool m_parsedRichText;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public Material fontSharedMaterial { get { return material; } set { material = value; } }
        public Material fontMaterial { get { return material; } set { material = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
        public bool enableVertexGradient { get { return m_enableVertexGradient; } set { m_enableVertexGradient = value; } }
        public VertexGradient colorGradient { get { return m_fontColorGradient; } set { m_fontColorGradient = value; } }
        public bool enableWordWrapping { get { return m_enableWordWrapping; } set { m_enableWordWrapping = value; } }
        public TextOverflowModes overflowMode { get { return m_overflowMode; } set { m_overflowMode = value; } }
        public Vector4 margin { get { return m_margin; } set { m_margin = value; } }
        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; } }
        public int maxVisibleWords { get { return m_maxVisibleWords; } set { m_maxVisibleWords = value; } }
        public int maxVisibleLines { get { return m_maxVisibleLines; } set { m_maxVisibleLines = value; } }
        public int pageToDisplay { get { return m_pageToDisplay; } set { m_pageToDisplay = value; } }

        public bool richText
        {
            get { return m_isRichText; }
            set
            {
                m_isRichText = value;
            }
        }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get { return (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF); }
            set { m_textAlignment = (TextAlignmentOptions)((int)value | ((int)m_textAlignment & 0xFF00)); }
        }

        public VerticalAlignmentOptions verticalAlignment
        {
            get { return (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00); }
            set { m_textAlignment = (TextAlignmentOptions)((int)value | ((int)m_textAlignment & 0xFF)); }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                {
                    m_textInfo = new TMP_TextInfo(this);
                }
                if (m_parsedText == null || m_parsedText != m_text || m_parsedRichText != m_isRichText)
                {
                    m_textInfo.Compute(m_text, m_isRichText, this);
                    m_parsedText = m_text;
                    m_parsedRichText = m_isRichText;
                }
                return m_textInfo;
            }
        }

        public bool isTextOverflowing
        {
            get { return false; }
        }

        public virtual float preferredWidth
        {
            get { return 0f; }
        }

        public virtual float preferredHeight
        {
            get { return 0f; }
        }

        public float renderedWidth
        {
            get { return 0f; }
        }

        public float renderedHeight
        {
            get { return 0f; }
        }

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(string text)
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public string GetParsedText()
        {
            return TMP_TextInfo.Parse(m_text, m_isRichText, new System.Collections.Generic.List<TMP_LinkInfo>(), this);
        }

        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            m_parsedText = null;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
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

        public void SetText(StringBuilder sourceText)
        {
            text = sourceText != null ? sourceText.ToString() : string.Empty;
        }

        public void SetText(char[] sourceText)
        {
            text = sourceText != null ? new string(sourceText) : string.Empty;
        }

        // "{0}" shows an argument as is, "{0:2}" with two decimals.
        private static string Format(string format, float arg0, float arg1, float arg2)
        {
            if (format == null)
            {
                return string.Empty;
            }
            float[] args = { arg0, arg1, arg2 };
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < format.Length)
            {
                int close = format[i] == '{' ? format.IndexOf('}', i) : -1;
                if (close > i + 1 && format[i + 1] >= '0' && format[i + 1] <= '2')
                {
                    float arg = args[format[i + 1] - '0'];
                    string spec = format.Substring(i + 2, close - i - 2);
                    int decimals;
                    if (spec.Length > 1 && spec[0] == ':' && int.TryParse(spec.Substring(1), out decimals))
                    {
                        result.Append(arg.ToString("F" + decimals, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        result.Append(arg.ToString(CultureInfo.InvariantCulture));
                    }
                    i = close + 1;
                    continue;
                }
                result.Append(format[i]);
                i++;
            }
            return result.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
