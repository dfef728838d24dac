using UnityEngine;

/// <summary>
/// Marker: AreaSelector leaves the materials of this renderer alone when it highlights a target.
/// </summary>
public class SkipMaterialSettings : MonoBehaviour
{
}
