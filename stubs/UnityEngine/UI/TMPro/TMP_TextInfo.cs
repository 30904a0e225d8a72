// Stand-in for TMPro's TMP_TextInfo, TMP_CharacterInfo and TMP_LinkInfo (TextMeshPro): counts and links computed from the parsed text.
using System.Collections.Generic;
using System.Text;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal string linkId;
        internal string linkText;

        public string GetLinkID()
        {
            return linkId ?? string.Empty;
        }

        public string GetLinkText()
        {
            return linkText ?? string.Empty;
        }
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }

        public void Clear()
        {
            characterCount = 0;
            spaceCount = 0;
            wordCount = 0;
            linkCount = 0;
            lineCount = 0;
            pageCount = 0;
            characterInfo = new TMP_CharacterInfo[0];
            linkInfo = new TMP_LinkInfo[0];
        }

        // Parses rich text: tags are dropped, <link="id">text</link> becomes a link.
        internal static string Parse(string source, bool richText, List<TMP_LinkInfo> links, TMP_Text owner)
        {
            StringBuilder parsed = new StringBuilder();
            string currentId = null;
            int linkStart = 0;
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                int close = c == '<' && richText ? source.IndexOf('>', i + 1) : -1;
                if (close > i + 1 && source.IndexOf('<', i + 1, close - i - 1) < 0)
                {
                    string tag = source.Substring(i + 1, close - i - 1);
                    if (tag.StartsWith("link", System.StringComparison.OrdinalIgnoreCase) && tag.Length > 4 && tag[4] == '=')
                    {
                        currentId = tag.Substring(5).Trim('"', '\'');
                        linkStart = parsed.Length;
                    }
                    else if (tag.Equals("/link", System.StringComparison.OrdinalIgnoreCase) && currentId != null)
                    {
                        TMP_LinkInfo link = new TMP_LinkInfo();
                        link.textComponent = owner;
                        link.hashCode = currentId.GetHashCode();
                        link.linkId = currentId;
                        link.linkIdLength = currentId.Length;
                        link.linkTextfirstCharacterIndex = linkStart;
                        link.linkTextLength = parsed.Length - linkStart;
                        link.linkText = parsed.ToString(linkStart, parsed.Length - linkStart);
                        links.Add(link);
                        currentId = null;
                    }
                    i = close + 1;
                    continue;
                }
                parsed.Append(c);
                i++;
            }
            return parsed.ToString();
        }

        internal void Compute(string source, bool richText, TMP_Text owner)
        {
            Clear();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            string parsed = Parse(source ?? string.Empty, richText, links, owner);
            characterCount = parsed.Length;
            characterInfo = new TMP_CharacterInfo[parsed.Length];
            bool inWord = false;
            int line = 0;
            for (int i = 0; i < parsed.Length; i++)
            {
                char c = parsed[i];
                characterInfo[i] = new TMP_CharacterInfo { character = c, index = i, lineNumber = line, isVisible = !char.IsWhiteSpace(c) };
                if (c == ' ')
                {
                    spaceCount++;
                }
                if (c == '\n')
                {
                    line++;
                }
                bool wordChar = char.IsLetterOrDigit(c) || c == '\'' || c == '-';
                if (wordChar && !inWord)
                {
                    wordCount++;
                }
                inWord = wordChar;
            }
            lineCount = parsed.Length > 0 ? line + 1 : 0;
            pageCount = parsed.Length > 0 ? 1 : 0;
            linkInfo = links.ToArray();
            linkCount = linkInfo.Length;
        }
    }
}
