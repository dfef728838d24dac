/*
 * Plays an animation on each touch gesture, ignoring touches while it still plays.
 */
using UnityEngine;
using static TouchGesture;

public class AnimationOnTouch : MonoBehaviour, ITouchGesture
{
	public Animation animationToPlay;
	public int numberOfAnimations;
	public MonoBehaviour[] componentsDisabledAfterNumberAnimations;
	protected int currentNumber;
	
	void ITouchGesture.act()
	{
		if(animationToPlay.isPlaying)
			return;
		animationToPlay.Play();
		// Zero means unlimited; at the limit the counter resets, parents get
		// completedAnimationNTimes and listed components are disabled.
		if(numberOfAnimations != 0)
		{
			if(++currentNumber == numberOfAnimations)
			{
				currentNumber = 0;
				SendMessageUpwards("completedAnimationNTimes");
				foreach(var obj in componentsDisabledAfterNumberAnimations)
					obj.enabled = false;
			}
		}
	}
}
