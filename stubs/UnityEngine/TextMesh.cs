// Stand-in for the Unity engine: UnityEngine.TextMesh, Font, FontStyle, TextAnchor and TextAlignment
// (text settings, and a crude text metrics model that gives the object's Renderer its bounds).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine {
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum TextAlignment { Left, Center, Right }

    public sealed class Font : Object {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    /// <summary>Text metrics (what the object's Renderer.bounds reports, in local units before the
    /// transform): em = (fontSize, or 13 when 0) * characterSize / 10; every character, space
    /// included, advances 0.5 em, a tab tabSize spaces; a line is 1 em high and lines are
    /// lineSpacing em apart. The box covers the visible characters only (spaces at the ends of a
    /// line add no width), lines are placed by alignment and the block by anchor around the origin,
    /// offsetZ moves it along z. With richText on, the tags b, i, color, size and material are not
    /// measured and a quad counts as one character.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component {
        internal const int DefaultFontSize = 13;
        internal const float Advance = 0.5f;

        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] float m_OffsetZ;
        [SerializeField] TextAlignment m_Alignment;
        [SerializeField] TextAnchor m_Anchor;
        [SerializeField] float m_CharacterSize = 1f;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] float m_TabSize = 4f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] Color m_Color = Color.white;

        public string text {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Font font {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public float offsetZ {
            get { return m_OffsetZ; }
            set { m_OffsetZ = value; }
        }

        public TextAlignment alignment {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public TextAnchor anchor {
            get { return m_Anchor; }
            set { m_Anchor = value; }
        }

        public float characterSize {
            get { return m_CharacterSize; }
            set { m_CharacterSize = value; }
        }

        public float lineSpacing {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        public float tabSize {
            get { return m_TabSize; }
            set { m_TabSize = value; }
        }

        public bool richText {
            get { return m_RichText; }
            set { m_RichText = value; }
        }

        public Color color {
            get { return m_Color; }
            set { m_Color = value; }
        }

        static readonly Regex Tags = new Regex(@"</?(b|i|color|size|material)(=[^>]*)?>|<quad(\s[^>]*)?/?>", RegexOptions.Compiled);

        /// <summary>The visible text: rich-text tags dropped, each quad replaced by one character.</summary>
        internal static string Measured(string text, bool richText) {
            if(string.IsNullOrEmpty(text))
                return "";
            if(!richText)
                return text;
            return Tags.Replace(text, m => m.Value.StartsWith("<quad") ? "\u25A0" : "");
        }

        internal Bounds LocalBounds() {
            float em = (m_FontSize > 0 ? m_FontSize : DefaultFontSize) * m_CharacterSize * 0.1f;
            float step = Advance * em;
            var lines = Measured(m_Text, m_RichText).Replace("\r", "").Split('\n');

            // Per line: the full advance, and the extent of its visible characters.
            int n = lines.Length;
            var advance = new float[n];
            var first = new float[n];
            var last = new float[n];
            float blockWidth = 0f;
            for(int i = 0; i < n; ++i) {
                float x = 0f;
                first[i] = float.NaN;
                foreach(char c in lines[i]) {
                    float w = c == '\t' ? step * m_TabSize : step;
                    if(!char.IsWhiteSpace(c)) {
                        if(float.IsNaN(first[i]))
                            first[i] = x;
                        last[i] = x + w;
                    }
                    x += w;
                }
                advance[i] = x;
                blockWidth = Math.Max(blockWidth, x);
            }
            float lineStep = em * m_LineSpacing;
            float blockHeight = em + (n - 1) * lineStep;

            int column = (int)m_Anchor % 3, row = (int)m_Anchor / 3;
            float left = -blockWidth * column * 0.5f;
            float top = blockHeight * row * 0.5f;
            float align = (int)m_Alignment * 0.5f;

            bool any = false;
            float xMin = 0f, xMax = 0f, yMin = 0f, yMax = 0f;
            for(int i = 0; i < n; ++i) {
                if(float.IsNaN(first[i]))
                    continue;
                float shift = left + (blockWidth - advance[i]) * align;
                float lineTop = top - i * lineStep;
                float x0 = shift + first[i], x1 = shift + last[i], y0 = lineTop - em, y1 = lineTop;
                if(!any) {
                    xMin = x0; xMax = x1; yMin = y0; yMax = y1;
                    any = true;
                } else {
                    xMin = Math.Min(xMin, x0); xMax = Math.Max(xMax, x1);
                    yMin = Math.Min(yMin, y0); yMax = Math.Max(yMax, y1);
                }
            }
            if(!any)
                return new Bounds(new Vector3(0f, 0f, m_OffsetZ), Vector3.zero);
            var b = new Bounds();
            b.SetMinMax(new Vector3(xMin, yMin, m_OffsetZ), new Vector3(xMax, yMax, m_OffsetZ));
            return b;
        }
    }
}
