// Stand-in for the TextMesh Pro plug-in: TMP_TextInfo, TMP_WordInfo and TMP_PageInfo, the layout
// results of a TMP_Text (filled by TMP_Text from its text; see TMP_Text for the model).
namespace TMPro {
    public class TMP_TextInfo {
        /// <summary>Characters laid out: every character of the text, spaces and line feeds
        /// included, rich-text tags not counted except a sprite, which is one character.</summary>
        public int characterCount;
        /// <summary>Runs of non-whitespace characters.</summary>
        public int wordCount;
        public int lineCount;
        /// <summary>At least 1, also for an empty text.</summary>
        public int pageCount = 1;
        /// <summary>wordCount entries, then default entries up to the number of pieces String.Split()
        /// makes of the raw text (the caller indexes by those), as a reused buffer would be.</summary>
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
        /// <summary>pageCount entries.</summary>
        public TMP_PageInfo[] pageInfo = new[] { new TMP_PageInfo { firstCharacterIndex = 0, lastCharacterIndex = -1 } };
    }

    public struct TMP_WordInfo {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }

    public struct TMP_PageInfo {
        public int firstCharacterIndex;
        /// <summary>-1 for the empty page of an empty text.</summary>
        public int lastCharacterIndex;
    }
}
