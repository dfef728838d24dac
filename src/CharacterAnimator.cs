/*
 * Builds a Translator, Antitranslator and Directionator chain of transforms under the character
 * and tracks the hips bone, which is found by name. initAnimator must run before startAnimator and
 * before any animation is added. LateUpdate needs refBone before it keeps the chain offsets in
 * step. Additive deformation states are reapplied every LateUpdate and after each add, removal or
 * replacement of an animation, and clip managers are told of each such change.
 * synchronizeRototranslation starts a timed smoothing that doRototranslation spreads over the
 * following frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterAnimator : MonoBehaviour
{
	public Animation[] animations;
	public string[] deformators;
	public float[] deformations;
	public Transform translate;
	public Transform antitranslate;
	public Transform directionate;
	public Transform mainJoint;
	public List<AnimationStep> animationList;
	public AnimationStateManager currentAnimation;
	public AnimationStep currentAnimationStep;
	public Dictionary<string, AnimationStateManager> clips;
	public Transform refBone;
	
	// Visual smoothness
	private bool rototranslate;
	private bool rotateStep;
	private Vector3 translateStep;
	private Vector3 rotateAxisStep;
	private float angleStep;
	private float oldTimeStep;
	private float timeStep;
	
	/// <summary>
	/// Depth-first search that checks the node itself before its children and returns the first
	/// match or null.
	/// </summary>
	private Transform getChildByName(Transform parent, string name)
	{
		if (parent.name == name)
			return parent;
		
		foreach (Transform child in parent)
		{
			Transform found = getChildByName(child, name);
			if (found)
				return found;
		}
		
		return null;
	}
	
	public void initAnimator()
	{
		rototranslate = false;

		antitranslate = (new GameObject("Antitranslator")).transform;
		translate = (new GameObject("Translator")).transform;
		directionate = (new GameObject("Directionator")).transform;
		translate.transform.parent = transform;
		antitranslate.transform.parent = translate.transform;
		directionate.transform.parent = antitranslate.transform;
		mainJoint = directionate;
		
		animations = new Animation[0];
		animationList = new List<AnimationStep>();
		clips = new Dictionary<string, AnimationStateManager>();
		
	}
	
	public void startAnimator()
	{
		// refBone stays null if no transform named Bn_Hips exists, and LateUpdate then skips
		// doRototranslation.
		refBone = getChildByName(transform, "Bn_Hips");
	}
	
	public void refreshDeformations()
	{
		foreach (Animation animation in animations)
		{
			for (int i = 0; i < Mathf.Min(deformators.Length, deformations.Length); ++i)
			{
			 	AnimationState state = animation[deformators[i]];
				if (state == null)
					continue;
				
				state.enabled = false;
				state.layer = 31;
				state.blendMode = AnimationBlendMode.Additive;
				// Maps a deformation to normalized time: -1 gives 0, 0 gives 0.5 and 1 gives 1.
				state.normalizedTime = 0.5f+deformations[i]/2f;
				state.speed = 0;
				state.wrapMode = WrapMode.ClampForever;
				state.weight = 1;
				
				if (deformations[i] < 0)
				{
					state.enabled = false;
				}
				else
				{
					state.enabled = true;
				}
			}
		}
	}
	
	public void RotateCharacter(Vector3 axis, float angle)
	{
		Quaternion rotate = Quaternion.AngleAxis(angle, axis);
		// rotateVector is the hips offset from Directionator, and translating the root by the
		// negated change cancels how far the rotation moves that point. Example: hips 1 unit along
		// +x with 90 degrees about +y moves it to -z, so the offset is (-1,0,-1) and the root
		// translates by (1,0,1) in its local space.
		Vector3 rotateVector = refBone.position - directionate.position;
		Vector3 offsetVector = rotate*rotateVector - rotateVector;
		directionate.Rotate(axis, angle);
		transform.Translate(-offsetVector);
	}
	
	public void Update()
	{
		if (currentAnimation != null)
			currentAnimation.frame();
	}
	
	private void doRototranslation()
	{
		// Efectua el suavizado de las transformaciones después de un cambio de animación
		if (rototranslate)
		{
			// Visual smoothness
			float newTime = Time.time;
			float increaseTime = newTime-oldTimeStep;
			float mult = 1f;
			// mult is the share of the remaining transition that elapsed since the last frame, and
			// it is applied to what is left of the steps. Once a frame covers the rest, or
			// timeStep is 0, mult stays 1 and the whole remainder is applied. Example: 0.5 s left
			// and a 0.1 s frame give mult 0.2.
			if (timeStep != 0f && increaseTime < timeStep)
			{
				mult = increaseTime/timeStep;
			}
			timeStep -= increaseTime;
			oldTimeStep = newTime;
			
			Vector3 partialTranslate = translateStep*mult;
			translateStep -= partialTranslate;
			transform.Translate(partialTranslate);
			
			if (rotateStep)
			{
				float partialAngle = angleStep*mult;
				angleStep -= partialAngle;
				directionate.Rotate(rotateAxisStep, partialAngle);
			}
			
			// Fin de el periodo de suavizado
			if (timeStep <= 0f)
				rototranslate = false;
		}
		
		// The horizontal offset to the hips goes to Translator and its negation to Antitranslator,
		// so the two local offsets cancel for Directionator.
		Vector3 newPosition = refBone.position - directionate.position;
		newPosition.y = 0f;
		translate.localPosition = newPosition;
		antitranslate.localPosition = -newPosition;
	}
	
	public void LateUpdate()
	{
		refreshDeformations();
		
		if (currentAnimation != null)
			currentAnimation.lateFrame();
		
		if (refBone == null)
			return;
		
		doRototranslation();
	}
	
	public void startNextAnimation()
	{
		if (currentAnimationStep == null)
			return;

		currentAnimationStep.Remove();
	}
	
	public void synchronizeRototranslation(bool rotations, float transition)
	{
		timeStep = transition;
		// Starting one frame back makes the first smoothing step cover a full frame's share.
		oldTimeStep = Time.time-Time.deltaTime;
		rototranslate = true;
		
		translateStep = refBone.position - directionate.position;
		translateStep.y = 0f;
		
		rotateStep = rotations;
		if (rotations)
		{
			Quaternion.Euler(refBone.eulerAngles).ToAngleAxis(out angleStep, out rotateAxisStep);
		}
	}
	
	public void addAnimation(Transform parent, Animation child)
	{
		child.transform.parent = parent;
		System.Array.Resize<Animation>(ref animations, animations.Length+1);
		animations[animations.Length-1] = child;
		
		foreach (KeyValuePair<string, AnimationStateManager> pair in clips)
		{
			pair.Value.animationAdded();
		}
		
		refreshDeformations();
	}

	public void removeAnimation(int animNumber)
	{
		// Drops index animNumber by copying the parts before and after it, and later indices shift
		// down by one. Example: removing index 1 of [A,B,C] copies A and then C into slot 1,
		// giving [A,C].
		Animation[] newAnimations = new Animation[animations.Length-1];
		System.Array.Copy(animations, 0, newAnimations, 0, animNumber);
		System.Array.Copy(animations, animNumber+1, newAnimations, animNumber, newAnimations.Length-animNumber);
		Animation oldAnimation = animations[animNumber];
		animations = newAnimations;
		
		foreach (KeyValuePair<string, AnimationStateManager> pair in clips)
		{
			pair.Value.animationRemoved(animNumber, oldAnimation);
		}
		
		refreshDeformations();
	}

	public void substAnimation(Transform parent, Animation child, int animNumber)
	{
		child.transform.parent = parent;
		Animation oldAnimation = animations[animNumber];
		animations[animNumber] = child;
		
		foreach (KeyValuePair<string, AnimationStateManager> pair in clips)
		{
			pair.Value.animationReplaced(animNumber, oldAnimation);
		}
		
		refreshDeformations();
	}
}
