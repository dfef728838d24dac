/*
 * Plays audio that is matched by name to each new animation, using the CharacterAudioName
 * components on the same object. A looping clip keeps playing when the same animation repeats. A
 * non-looping clip starts at the character's current animation time and stops at endAnimation.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class CharacterAnimationAudio : CharacterModifier
{
	protected Dictionary<string, CharacterAudioName> audioDict;
	protected Character character;
	protected string lastAnimation = string.Empty;
	protected bool looping = false;

	public override void initialize (Character _character)
	{
		character = _character;
		audioDict = new Dictionary<string, CharacterAudioName> ();
		foreach (var p in GetComponents<CharacterAudioName>()) {
			// Keyed by audioName; with duplicate names, the last component wins.
			audioDict [p.audioName] = p;	
		}
	}

	public override void newAnimation (string name)
	{
		var previousAnimation = lastAnimation;
		lastAnimation = name;
		// A repeat of a looping animation leaves the sound playing without a restart.
		if (looping && previousAnimation == name) {
			return;
		}
		looping = false;
		foreach (var p in audioDict) {
			if (p.Key != name) {
				continue;
			}
			looping = p.Value.loop;
			if (previousAnimation == name && looping) {
				return;
			}
			GetComponent<AudioSource>().clip = p.Value.audioClip;
			GetComponent<AudioSource>().Play();
			// The time is set after Play, so a non-looping sound jumps to match the animation's
			// progress.
			GetComponent<AudioSource>().time = looping ? 0 : character.time;
			GetComponent<AudioSource>().loop = looping;
			return;
		}
		GetComponent<AudioSource>().Stop();
	}

	public override void endAnimation (string name)
	{
		if (!looping) {
			GetComponent<AudioSource>().Stop();
		}
	}
}
