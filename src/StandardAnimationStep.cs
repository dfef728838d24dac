/*
 * Wraps a state manager as a step in the animator's queue. Play clears the queue, becomes the
 * current step and starts the manager, while PlayQueued only appends itself and stores the
 * transition. Remove makes the first queued step current, executes it and drops it from the list,
 * or clears the current step when nothing is queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class StandardAnimationStep : AnimationStep
{
	private AnimationStateManager stateManager;
	private float transitionTime;
	
	public StandardAnimationStep(AnimationStateManager state, CharacterAnimator character)
	{
		stateManager = state;
	}
	public override void Play(float transition)
	{
		stateManager.animator.animationList.Clear();
		stateManager.animator.currentAnimationStep = this;
		transitionTime = transition;
		Execute ();
	}
	public override void Execute()
	{
		stateManager.Play(transitionTime);
	}
	public override void Remove()
	{
		List<AnimationStep> list = stateManager.animator.animationList;
		if(list.Count != 0) 
		{
			stateManager.animator.currentAnimationStep = list[0];
			list[0].Execute();
			stateManager.animator.animationList.RemoveAt(0);
		}
		else 
		{
			stateManager.animator.currentAnimationStep = null; 
		}
	}
	public override void PlayQueued(float transition)
	{
		stateManager.animator.animationList.Add(this);
		transitionTime = transition;
	}
}
