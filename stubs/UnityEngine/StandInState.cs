// Stand-in for the Unity engine: the static state of the stand-ins for shaders, quality settings,
// gizmos and Random, cleared by EngineLoop.Reset.
namespace UnityEngine {
    static class StandInState {
        internal static void Reset() {
            Shader.Reset();
            QualitySettings.Reset();
            Gizmos.Reset();
            Random.Reset();
        }
    }
}
