// Stand-in for the Unity engine: UnityEngine.Application (the save folder, the device language,
// OpenURL and Quit recorded instead of done, screenshots as empty files).
using System.Collections.Generic;

namespace UnityEngine {
    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application {
        /// <summary>A writable folder chosen by the start program or the test.</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url) { openedUrls.Add(url); }
        public static void Quit() { quitRequested = true; }

        /// <summary>Nothing is drawn here, so the screenshot is an empty file at that path.</summary>
        public static void CaptureScreenshot(string filename) { System.IO.File.WriteAllBytes(filename, new byte[0]); }

        internal static void Reset() {
            openedUrls.Clear();
            quitRequested = false;
            systemLanguage = SystemLanguage.English;
        }
    }
}
