// Stand-in for the Unity engine: UnityEngine.Light and QualitySettings (values kept, nothing lit).
namespace UnityEngine {
    public sealed class Light : Behaviour {
        [SerializeField] float m_Intensity = 1f;

        public float intensity {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }
    }

    public static class QualitySettings {
        static int level;

        /// <summary>Recorded; GetQualityLevel reads it back.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }

        public static int GetQualityLevel() { return level; }

        internal static void Reset() { level = 0; }
    }
}
