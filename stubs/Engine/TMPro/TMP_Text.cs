// Stand-in for the text components of the TMPro namespace: TMP_Text (text, font size, and a measured preferred size),
// TextMeshProUGUI (on a canvas), TextMeshPro (in the world) and TMP_InputField. Nothing is drawn. Text is measured with a
// fixed metric (no fonts here): each character advances 0.5 font sizes, a line is 1.2 font sizes high, rich-text tags take
// no room, and lines wrap at the rectangle's width between words.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        internal const float Advance = 0.5f, LineHeight = 1.2f;

        string m_text = "";
        float m_fontSize = 36f;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        // The engine fills its layout cache here; the preferred size is measured when asked, so nothing is left to do.
        public void CalculateLayoutInputVertical() { }

        // Width of the longest line without wrapping.
        internal float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (string line in Plain(m_text).Split('\n')) w = Mathf.Max(w, line.Length * Advance * m_fontSize);
                return w;
            }
        }

        // Height of the lines once wrapped at the rectangle's width.
        internal float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int lines = 0;
                foreach (string line in Plain(m_text).Split('\n')) lines += WrappedLines(line, width);
                return lines * LineHeight * m_fontSize;
            }
        }

        int WrappedLines(string line, float width)
        {
            float charW = Advance * m_fontSize;
            if (width <= 0f || charW <= 0f || line.Length * charW <= width) return 1;
            int perLine = Mathf.Max(1, (int)(width / charW));
            int lines = 1, used = 0;
            foreach (string word in line.Split(' '))
            {
                int len = word.Length;
                int need = used == 0 ? len : used + 1 + len;
                if (need <= perLine) { used = need; continue; }
                if (used > 0) { lines++; used = 0; }
                while (len > perLine) { lines++; len -= perLine; }
                used = len;
            }
            return lines;
        }

        // The text without rich-text tags (<b>, <color=#fff>, </size>, ...).
        internal static string Plain(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '<')
                {
                    int end = s.IndexOf('>', i + 1);
                    if (end > i + 1 && IsTag(s.Substring(i + 1, end - i - 1))) { i = end; continue; }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static readonly HashSet<string> tags = new HashSet<string> {
            "b", "i", "u", "s", "color", "size", "sprite", "font", "material", "alpha", "mark", "sup", "sub", "align", "br",
            "voffset", "cspace", "mspace", "indent", "line-height", "line-indent", "link", "lowercase", "uppercase",
            "smallcaps", "nobr", "noparse", "page", "pos", "rotate", "space", "style", "width", "margin", "gradient" };

        static bool IsTag(string inner)
        {
            string name = inner.TrimStart('/');
            if (name.StartsWith("#")) return true;
            int cut = name.IndexOfAny(new[] { '=', ' ' });
            if (cut >= 0) name = name.Substring(0, cut);
            return tags.Contains(name.ToLowerInvariant());
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
