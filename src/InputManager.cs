using UnityEngine;

/// <summary>
/// Root component of the "input" prefab, the input service that SwapScene finds among the
/// manager's children or creates there.
/// </summary>
public class InputManager : MonoBehaviour {
}
