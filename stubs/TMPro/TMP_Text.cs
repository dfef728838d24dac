// Stand-in for the TextMesh Pro plug-in: TMP_Text (base of TextMeshPro and TextMeshProUGUI), with a
// crude layout model so textInfo and bounds follow the text. Nothing is drawn.
// The model: em = fontSize * unitsPerPoint (0.1 local units per point for the 3-D TextMeshPro, 1
// pixel per point for TextMeshProUGUI). Every character, spaces included, advances 0.5 em; a sprite
// (<sprite=...>) advances 1 em; lines are 1.2 em high. Rich-text tags (<...> starting with a letter,
// '/' or '#') are not characters, except <sprite...> (one character), <br> (a line feed) and <page>
// (a page break). Lines break at '\n', and, when wrapWidth > 0, before a word that would pass
// wrapWidth (a longer word stays whole on its own line). When pageHeight > 0 a page holds
// max(1, floor(pageHeight / line height)) lines; otherwise pages only break at <page>. bounds covers
// the lines of the first page, centred on the local origin.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public abstract class TMP_Text : MaskableGraphic {
        internal const float Advance = 0.5f;
        internal const float SpriteAdvance = 1f;
        internal const float LineHeight = 1.2f;

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        /// <summary>Width of the text box in local units; 0 or less: no wrapping (stand-in setting,
        /// the plug-in takes it from the RectTransform).</summary>
        public float wrapWidth;
        /// <summary>Height of a page in local units; 0 or less: no paging except at &lt;page&gt;
        /// (stand-in setting, the plug-in takes it from the RectTransform in page overflow mode).</summary>
        public float pageHeight;

        readonly TMP_TextInfo info = new TMP_TextInfo();
        Bounds layoutBounds;
        bool laidOut;
        string laidText;
        float laidSize, laidWidth, laidHeight;

        public string text {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        /// <summary>How many characters are shown (the rest stay laid out but invisible).</summary>
        public int maxVisibleCharacters {
            get { return m_maxVisibleCharacters; }
            set { m_maxVisibleCharacters = value; }
        }

        /// <summary>The layout of the current text (laid out again whenever it changed).</summary>
        public TMP_TextInfo textInfo {
            get {
                LayoutIfChanged();
                return info;
            }
        }

        /// <summary>The box of the laid-out text in local space (zero size for an empty text).</summary>
        public Bounds bounds {
            get {
                LayoutIfChanged();
                return layoutBounds;
            }
        }

        /// <summary>Lays the text out now.</summary>
        public void ForceMeshUpdate() {
            Layout();
        }

        /// <summary>Local units per font point.</summary>
        internal virtual float unitsPerPoint { get { return 1f; } }

        void LayoutIfChanged() {
            if(!laidOut || laidText != m_text || laidSize != m_fontSize || laidWidth != wrapWidth || laidHeight != pageHeight)
                Layout();
        }

        struct Glyph {
            public char c;
            public bool sprite;
        }

        struct Line {
            public int first, last;
            public float width;
        }

        static bool IsTag(string s, int i, out int close) {
            close = -1;
            if(s[i] != '<' || i + 1 >= s.Length)
                return false;
            char c = s[i + 1];
            if(!(char.IsLetter(c) || c == '/' || c == '#'))
                return false;
            for(int j = i + 1; j < s.Length; ++j) {
                if(s[j] == '<')
                    return false;
                if(s[j] == '>') {
                    close = j;
                    return true;
                }
            }
            return false;
        }

        static string TagName(string tag) {
            int end = 0;
            while(end < tag.Length && (char.IsLetterOrDigit(tag[end]) || tag[end] == '-' || tag[end] == '_'))
                ++end;
            return tag.Substring(0, end).ToLowerInvariant();
        }

        static List<Glyph> Parse(string s, HashSet<int> pageBreaks) {
            var glyphs = new List<Glyph>();
            for(int i = 0; i < s.Length; ) {
                int close;
                if(IsTag(s, i, out close)) {
                    string name = TagName(s.Substring(i + 1, close - i - 1));
                    if(name == "sprite")
                        glyphs.Add(new Glyph { c = '\uFFFC', sprite = true });
                    else if(name == "br")
                        glyphs.Add(new Glyph { c = '\n' });
                    else if(name == "page")
                        pageBreaks.Add(glyphs.Count);
                    i = close + 1;
                    continue;
                }
                if(s[i] != '\r')
                    glyphs.Add(new Glyph { c = s[i] });
                ++i;
            }
            return glyphs;
        }

        void Layout() {
            laidOut = true;
            laidText = m_text;
            laidSize = m_fontSize;
            laidWidth = wrapWidth;
            laidHeight = pageHeight;

            string s = m_text ?? "";
            float em = m_fontSize * unitsPerPoint;
            var breaks = new HashSet<int>();
            var glyphs = Parse(s, breaks);
            int n = glyphs.Count;
            Func<Glyph, float> advance = g => g.c == '\n' ? 0f : (g.sprite ? SpriteAdvance : Advance) * em;

            // Words: runs of non-whitespace characters.
            var words = new List<TMP_WordInfo>();
            for(int i = 0; i < n; ) {
                if(char.IsWhiteSpace(glyphs[i].c)) {
                    ++i;
                    continue;
                }
                int j = i;
                while(j < n && !char.IsWhiteSpace(glyphs[j].c))
                    ++j;
                words.Add(new TMP_WordInfo { firstCharacterIndex = i, lastCharacterIndex = j - 1, characterCount = j - i });
                i = j;
            }

            // Lines: width is the advance up to the last non-space character.
            var lines = new List<Line>();
            int lineFirst = 0;
            float x = 0f, inked = 0f;
            bool hasWord = false;
            for(int i = 0; i < n; ) {
                if(i > lineFirst && breaks.Contains(i)) {
                    lines.Add(new Line { first = lineFirst, last = i - 1, width = inked });
                    lineFirst = i;
                    x = inked = 0f;
                    hasWord = false;
                }
                var g = glyphs[i];
                if(g.c == '\n') {
                    lines.Add(new Line { first = lineFirst, last = i, width = inked });
                    lineFirst = i + 1;
                    x = inked = 0f;
                    hasWord = false;
                    ++i;
                    continue;
                }
                if(char.IsWhiteSpace(g.c)) {
                    x += advance(g);
                    ++i;
                    continue;
                }
                int j = i;
                float w = 0f;
                while(j < n && !char.IsWhiteSpace(glyphs[j].c) && !(j > i && breaks.Contains(j))) {
                    w += advance(glyphs[j]);
                    ++j;
                }
                if(wrapWidth > 0f && hasWord && x + w > wrapWidth + 1e-4f) {
                    lines.Add(new Line { first = lineFirst, last = i - 1, width = inked });
                    lineFirst = i;
                    x = 0f;
                }
                x += w;
                inked = x;
                hasWord = true;
                i = j;
            }
            if(lineFirst < n)
                lines.Add(new Line { first = lineFirst, last = n - 1, width = inked });

            // Pages.
            float lineHeight = LineHeight * em;
            int perPage = pageHeight > 0f && lineHeight > 0f ? Math.Max(1, (int)Math.Floor(pageHeight / lineHeight + 1e-4f)) : int.MaxValue;
            var pages = new List<TMP_PageInfo>();
            int onPage = 0, firstPageLines = 0;
            float firstPageWidth = 0f;
            for(int l = 0; l < lines.Count; ++l) {
                var line = lines[l];
                if(pages.Count == 0 || onPage >= perPage || breaks.Contains(line.first)) {
                    pages.Add(new TMP_PageInfo { firstCharacterIndex = line.first, lastCharacterIndex = line.last });
                    onPage = 0;
                }
                var page = pages[pages.Count - 1];
                page.lastCharacterIndex = line.last;
                pages[pages.Count - 1] = page;
                ++onPage;
                if(pages.Count == 1) {
                    ++firstPageLines;
                    firstPageWidth = Math.Max(firstPageWidth, line.width);
                }
            }
            if(pages.Count == 0)
                pages.Add(new TMP_PageInfo { firstCharacterIndex = 0, lastCharacterIndex = -1 });

            int pieces = s.Split().Length;
            var wordInfo = new TMP_WordInfo[Math.Max(words.Count, pieces)];
            words.CopyTo(wordInfo);

            info.characterCount = n;
            info.wordCount = words.Count;
            info.lineCount = lines.Count;
            info.pageCount = pages.Count;
            info.wordInfo = wordInfo;
            info.pageInfo = pages.ToArray();

            layoutBounds = n == 0 ? new Bounds(Vector3.zero, Vector3.zero)
                                  : new Bounds(Vector3.zero, new Vector3(firstPageWidth, firstPageLines * lineHeight, 0f));
        }
    }
}
