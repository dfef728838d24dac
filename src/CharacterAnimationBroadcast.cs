/*
 * Sends newCharacterAnimation up the hierarchy only when the animation name differs from the
 * previous one.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CharacterAnimationBroadcast : CharacterModifier
{
	protected Character character;
	protected string lastAnimation = string.Empty;

	public override void initialize (Character _character)
	{
		character = _character;
	}

	public override void newAnimation (string name)
	{
		var previousAnimation = lastAnimation;
		lastAnimation = name;
		if (previousAnimation == name) {
			return;
		}

		SendMessageUpwards ("newCharacterAnimation", name, SendMessageOptions.DontRequireReceiver);
	}
}
