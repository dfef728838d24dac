using UnityEngine;

/// <summary>
/// Builds the character models and clip managers into a CharacterAnimator.
/// </summary>
public abstract class PlayerGenerator : MonoBehaviour
{
	public abstract void Create(CharacterAnimator animator);
}
