// Stand-in for the Unity engine: the namespace UnityEngine.Events (src only imports it).
namespace UnityEngine.Events {
    /// <summary>Placeholder so that `using UnityEngine.Events;` compiles; src uses nothing from it.</summary>
    public class UnityEvent { }
}
