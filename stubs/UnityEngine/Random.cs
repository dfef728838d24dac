// Stand-in for the Unity engine: UnityEngine.Random (seeded, so runs repeat; EngineLoop.Reset
// goes back to the same seed).
namespace UnityEngine {
    public static class Random {
        const int DefaultSeed = 12345;
        static System.Random generator = new System.Random(DefaultSeed);

        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max) {
            return min + (float)generator.NextDouble() * (max - min);
        }

        internal static void Reset() { InitState(DefaultSeed); }
    }
}
