/*
 * Plays idle animations on a character until its CharacterBase becomes enabled. The quiet mode
 * picks random clips held for a random time, and the active mode plays clips back to back. A seed
 * from seedGenerator makes each sequence repeatable, and stop() ends it permanently.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterNurseryMovements : CharacterModifier
{
	public bool isQuiet = true;

	public string[] quietAnimations;
	public string[] activeAnimations;

	public float minimumTime = 2;
	public float maximumTime = 100;
	public float meanTime = 20;
	public float standardDeviation = 10;
	public float linearForce = 0.3f;
	public float startLinear = 2;
	public float stopLinear = 20;

	public SeedGenerator seedGenerator;

	protected bool stopped;

	public override void initialize(Character character)
	{
		// Nothing runs without a seed source or after stop().
		if (seedGenerator == null || stopped) {
			return;
		}

		if (isQuiet) {
			StartCoroutine("doAnimationQuiet", character);
		}
		else {
			StartCoroutine("doAnimationActive", character);
		}
	}

	public void stop()
	{
		stopped = true;
		StopAllCoroutines();
	}

	protected IEnumerator doAnimationQuiet(Character character)
	{
		System.Random rand = new System.Random(seedGenerator.getSeed());

		bool first = true;
		string currentAnimation = string.Empty;

		while (true) {
			if (GetComponentInChildren<CharacterBase>().enabled) {
				break;
			}
			
			string newAnimation = null;
			// Never repeats the previous clip, unless it is the only quiet animation.
			do {
				newAnimation = quietAnimations[rand.Next(quietAnimations.Length)];
			} while (newAnimation == currentAnimation && quietAnimations.Length > 1);

			character.resetAnimations(true);
			
			
			character.appendAnimation(newAnimation, first ? 0 : -1, 0, false);
			
			first = false;
			currentAnimation = newAnimation;
			
			float v1 = (float)rand.NextDouble();
			float v2 = (float)rand.NextDouble();
			// Box–Muller transform: two uniform values give one standard normal sample.
			float normal = Mathf.Sqrt(-2 * Mathf.Log(v1)) * Mathf.Sin(2 * Mathf.PI * v2);

			float value = meanTime + standardDeviation * normal;
			float linear = (float)rand.NextDouble() * (stopLinear - startLinear) + startLinear;
			
			// Blends the normal value with a uniform value between startLinear and stopLinear.
			// With mean 20, deviation 10, normal 0.5, linear 10 and force 0.3: 25·0.7 + 10·0.3 =
			// 20.5 s, then clamped to the 2–100 range.
			value *= 1 - linearForce;
			value += linear * linearForce;

			yield return new WaitForSeconds(Mathf.Clamp(value, minimumTime, maximumTime));
		}
	}

	protected IEnumerator doAnimationActive(Character character)
	{
		System.Random rand = new System.Random(seedGenerator.getSeed());
		
		bool first = true;

		while (true) {
			if (GetComponent<CharacterBase>().enabled) {
				break;
			}

			var newAnimation = activeAnimations[rand.Next(activeAnimations.Length)];
			
			float length = character.animationLength(newAnimation);
			
			float start = 0;
			if (first) {
				// Only the first clip starts at a random offset, so instances are not in step.
				start = Mathf.Min((float)rand.NextDouble() * length, length);
			}
			
			character.resetAnimations(true);
			
			character.appendAnimation(newAnimation, first ? 0 : -1, start, false);
			
			first = false;

			// The wait covers the clip's remaining length, so the next clip starts as this one
			// ends.
			yield return new WaitForSeconds(length - start);
		}
	}
}
