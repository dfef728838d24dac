// Stand-in for the Unity engine: UnityEngine.Screen (the size of the screen in pixels; settable,
// 1280x720 by default and again after EngineLoop.Reset).
namespace UnityEngine {
    public static class Screen {
        internal const int defaultWidth = 1280;
        internal const int defaultHeight = 720;

        public static int width { get; set; } = defaultWidth;
        public static int height { get; set; } = defaultHeight;

        internal static void Reset() {
            width = defaultWidth;
            height = defaultHeight;
        }
    }
}
