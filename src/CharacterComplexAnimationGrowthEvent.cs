/*
 * Plays the base transition, then clips from one child node chosen by growth events, repeating
 * while loop is set. growthSimpleEvent looks up the event's name in eventList and switches to the
 * animationList entry at the same index. Unless skipSwapping is set, the running child is cut off
 * before its next clip; otherwise the switch waits until that child has finished.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CharacterComplexAnimationGrowthEvent : CharacterComplexAnimation
{
	public CharacterComplexAnimation baseAnimation;
	public string[] eventList;
	public CharacterComplexAnimation[] animationList;

	protected CharacterComplexAnimation currentAnimation;
	protected bool swapped=false;
	protected bool skipSwapping=false;

	protected override void onSetup()
	{
		baseAnimation.setup(characterBase);

		foreach(CharacterComplexAnimation a in animationList)
		{
			a.setup(characterBase);
		}

		if(currentAnimation==null)
		{
			currentAnimation=baseAnimation;
		}
	}

	protected override void onReset()
	{
		if(!propagate)
		{
			return;
		}

		if(currentAnimation==null)
		{
			currentAnimation=baseAnimation;
		}

		foreach(CharacterComplexAnimation a in animationList)
		{
			a.reset();
		}

		baseAnimation.reset();
	}

	protected void growthSimpleEvent(GrowthEventSimple.Event evt)
	{
		// An unknown name leaves the current child in place.
		int index=Array.IndexOf(eventList,evt.name);

		if(index>=0)
		{
			currentAnimation=animationList[index];
			swapped=!skipSwapping;
		}
	}

	public override IEnumerable<string> animations()
	{
		foreach (string s in getBaseAnimations())
		{
			yield return s;
		}

		swapped=false;

		do
		{
			IEnumerator<string> e=currentAnimation.getAnimations().GetEnumerator();
			
			while(!swapped && e.MoveNext())
			{
				yield return e.Current;
			}

			swapped=false;
		}
		while(loop);
	}
}
