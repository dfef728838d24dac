/*
 * Plays one named clip on all of a CharacterAnimator's Animations and blends into it from the
 * previous state. Attaching a clip also adds an end-of-clip event that calls clipCall, which
 * starts the animator's next animation. When Play finds a previous state, rototranslateUpdate
 * moves the animator toward the reference bone over the transition time and shifts weight from the
 * previous state to this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StandardAnimationStateManager : AnimationStateManager
{
	/// <summary>
	/// Holds one slot for each index of animator.animations, null where that Animation lacks this
	/// clip; the add, remove and replace handlers keep the indexes aligned.
	/// </summary>
	private AnimationState[] clips;
	private bool play;

	/// <summary>
	/// While true, translateStep and angleStep hold the movement and rotation still to apply, and
	/// timeStep holds the seconds of transition left.
	/// </summary>
	private bool rototranslate;
	private Boolean rotateStep;
	private Vector3 translateStep, rotateAxisStep;
	private float angleStep, oldTimeStep, timeStep, firstTimeStep;

	public StandardAnimationStateManager(CharacterAnimator anim, string clipName)
	{
		name = clipName;
		rotations = false;
		play = false;
		anim.clips.Add(name, this);
		List<AnimationState> states = new List<AnimationState>();
		foreach (Animation a in anim.animations)
		{
			joinRouter(a);
			// The placeholder goes in first so the slot index matches the Animation's index even
			// when the clip is missing.
			states.Add(null);
			AnimationState state = a[clipName]; 
			if(state != null)
			{
				joinClip(state.clip, a);
				states[states.Count-1] = state;
			}
		}
		clips = states.ToArray();
		animator = anim;
		rototranslate = false;
	}
	
	public override void clipCall(AnimationEvent evt)
	{
		animator.startNextAnimation();
	}
	
	private void joinClip(AnimationClip clip, Animation animObject)
	{
		AnimationEvent animevent = new AnimationEvent();
		animevent.functionName = "clipCall";
		// Firing at the clip's length makes clipCall run each time a pass of the clip ends.
		animevent.time = clip.length;
		animevent.objectReferenceParameter = animObject;
		clip.AddEvent(animevent);
	}
	
	private void joinRouter(Animation anim)
	{
		// Each Animation object gets one router, so a clip end advances the animator once.
		RouteAnimationEvent r = anim.gameObject.GetComponent<RouteAnimationEvent>();
		if (r == null)
			r = anim.gameObject.AddComponent<RouteAnimationEvent>();
		r.stateManager = this;
	}
	
	public override void animationAdded()
	{
		Animation animation = animator.animations[animator.animations.Length - 1];
		AnimationState[] newClips = new AnimationState[clips.Length + 1];
		
		joinRouter(animation);
		
		clips.CopyTo(newClips, 0);
		newClips[clips.Length] = null;
		AnimationState state = animation[name];
		if(state != null)
		{
			joinClip(state.clip, animation);
			newClips[clips.Length] = state;
			if(play)
			{
				animation.Play(name);
				// Syncs the new clip to the first animation that holds a running state.
				AnimationState running = Array.Find(clips, c => c != null);
				if(running != null)
					state.time = running.time;
			}
		}
		clips = newClips;
	}
	
	public override void animationRemoved(int animation, Animation oldAnimation)
	{
		// Drops the removed index and shifts later slots down; with four slots and index 1
		// removed, entries 0, 2 and 3 remain.
		AnimationState[] newClips = new AnimationState[clips.Length - 1];
		Array.Copy(clips, 0, newClips, 0, animation);
		Array.Copy(clips, animation + 1, newClips, animation, clips.Length - animation - 1);
		clips = newClips;
	}
	
	public override void animationReplaced(int animation, Animation oldAnimation)
	{
		joinRouter(animator.animations[animation]);
		clips[animation] = animator.animations[animation][name];
		if(clips[animation] == null)
			return;
		joinClip(clips[animation].clip, animator.animations[animation]);
		if(play)
		{
			animator.animations[animation].Play(name);
			// Resumes at the old Animation's clip time so the swap does not restart playback.
			if(oldAnimation[name] != null)
				clips[animation].time = oldAnimation[name].time;
		}
	}
	
	public override void Play(float transition)
	{
		previousState = animator.currentAnimation;
		animator.currentAnimation = this;
		play = true;
		foreach(Animation anim in animator.animations)
		{
			// With a transition, clips start enabled at weight 0 and rototranslateUpdate raises
			// their weight; with none, they are played outright.
			if(transition != 0)
			{
				if(anim[name] == null)
					continue;
				anim[name].enabled = true;
				anim[name].weight = 0;
				anim[name].speed = 1;
			}
			else
			{
				anim.Play(name);
			}
		}
		if(previousState != null)
		{
			timeStep = transition;
			firstTimeStep = oldTimeStep = Time.time;
			rototranslate = true;
			// This is the offset from directionate to refBone; y is zeroed so only horizontal
			// movement is applied.
			translateStep = animator.refBone.position - animator.directionate.position;
			translateStep.y = 0;
			rotateStep = rotations;
			if(rotations)
				Quaternion.Euler(animator.refBone.eulerAngles).ToAngleAxis(out angleStep, out rotateAxisStep);
		    rototranslate = true;
		}
	}
	public override void Stop()
	{
		play = false;
		foreach(Animation anim in animator.animations)
		{
			anim.Stop(name);
		}
	}
	public override AnimationStep Step()
	{
		return new StandardAnimationStep(this, animator);
	}
	
	public override void setWeight(float w)
	{
		if (play) {
			foreach(AnimationState clip in clips)
			{
				if(clip != null)
					clip.weight = w;
			}
		}
	}
	
	public override void frame()
	{
		if(rototranslate)
		{
			rototranslateUpdate(1);
		}
	}
	
	public override void rototranslateUpdate(float weight)
	{
		if(rototranslate)
		{
			float t = Time.time, tdiff = t - oldTimeStep; //seconds from last
			float translationWeight = 1;
			
			// This is the share of the remaining transition that passed since the last update.
			// With 0.5 s left and 0.1 s elapsed it is 0.2, so a fifth of the remaining offset and
			// angle is applied. Once elapsed time reaches what is left, the rest is applied at
			// once.
			if(timeStep != 0 && tdiff < timeStep)
			{
				translationWeight = tdiff / timeStep;
			}
			
			timeStep -= tdiff;
			oldTimeStep = t;
						
			Vector3 mov = translateStep * translationWeight;
			translateStep -= mov;
			animator.transform.Translate(mov);
			

			if(rotateStep)
			{
				float rotateAngle = angleStep * translationWeight;
				angleStep -= rotateAngle;
				animator.directionate.Rotate(rotateAxisStep, rotateAngle);
			}
			
			// Progress through the whole transition: after the decrement, the denominator is
			// elapsed plus remaining time. For a 1 s transition 0.4 s in, with tdiff equal to
			// deltaTime, it gives 0.4, so this state gets 0.4 and the previous one 0.6, each
			// clamped to 0..1.
			float partialWeight = (t - firstTimeStep + tdiff - Time.deltaTime) / (timeStep + t - firstTimeStep);
			float currentWeight = Math.Max(Math.Min(partialWeight * weight, 1), 0);
			float previousWeight = Math.Max(Math.Min((1-partialWeight) * weight, 1), 0);
			
			if(timeStep <= 0)
			{
				currentWeight = 1;
				previousWeight = 0;
			}

			setWeight(currentWeight);
			// The previous state takes the complementary weight; if it is not transitioning
			// itself, its else branch sets that weight or stops it at zero.
			previousState.rototranslateUpdate(previousWeight);

			if(timeStep <= 0)
				rototranslate = false;
		}
		else
		{
			if(weight != 0)
				setWeight(weight);
			else
				Stop();
		}
	}
	
	
}
