using UnityEngine;

/// <summary>
/// Positions of a bone sampled along an animation, in the local space of the animated object.
/// </summary>
public class BonePositionInformations : MonoBehaviour
{
	public Vector3[] positions;
}
