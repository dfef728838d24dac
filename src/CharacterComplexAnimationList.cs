/*
 * Plays the base transition, then one entry per pass, repeating while loop is set and reporting
 * animationEnded after each pass; skipList ends the sequence after the transition. Strings are
 * used only when animationStrings is longer than animationList. A single entry never changes, and
 * the first pass picks at random.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CharacterComplexAnimationList : CharacterComplexAnimation
{
	public string[] animationStrings;
	public CharacterComplexAnimation[] animationList;
	public AnimationBoolean skipList;

	public float changeFactor=0.2f;

	protected System.Random r=new System.Random();

	protected override void onSetup()
	{
		foreach(CharacterComplexAnimation a in animationList)
		{
			a.setup(characterBase);
		}
	}

	protected override void onReset()
	{
		if(!propagate)
		{
			return;
		}

		foreach(CharacterComplexAnimation a in animationList)
		{
			a.reset();
		}
	}

	public override IEnumerable<string> animations()
	{
		foreach (string s in getBaseAnimations())
		{
			yield return s;
		}

		if(AnimationBoolean.staticEvaluation(false,skipList,characterBase))
		{
			yield break;
		}

		int i=-1;
		int len=Mathf.Max(animationStrings.Length,animationList.Length);

		do
		{
			if(len==1)
			{
				i=0;
			}
			else
				if(i<0)
			{
				i=r.Next(len);
			}
			else
				if((changeFactor==1.0 || r.NextDouble()<changeFactor))
			{
				// With probability changeFactor, switches to a different entry: with len 3 and old
				// index 1, Next(2) gives 0 or 1, and 1 shifts up to 2.
				int oldi=i;
				i=r.Next(len-1);
				
				if(i>=oldi)
				{
					i++;
				}
			}


			if(animationStrings.Length>animationList.Length)
			{
				yield return animationStrings[i];
			}
			else
			{
				CharacterComplexAnimation a=animationList[i];

				foreach (string s in a.getAnimations())
				{
					yield return s;
				}
			}

			animationEnded();
		}
		while(loop);
	}
}
