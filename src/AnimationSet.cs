using UnityEngine;

/// <summary>
/// Names of the clips that AnimationSetManager loads from Resources and gives to its objects.
/// </summary>
public class AnimationSet : MonoBehaviour {
	public string[] clips;
}
