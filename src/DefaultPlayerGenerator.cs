/*
 * Builds a character's animator. It sets eye and ear deformations to -0.5, attaches an instance of
 * model's Animation to the main joint, and gives each other clip a standard state manager before
 * starting.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DefaultPlayerGenerator : PlayerGenerator
{
	public GameObject model;
    
    public override void Create( CharacterAnimator animator )
	{
		animator.initAnimator();
		animator.deformators = new string[]{"eye", "ear"};
		animator.deformations = new float[animator.deformators.Length];
		for (int i = 0; i < animator.deformators.Length; i++)
			animator.deformations [i] = -0.5f;
        animator.addAnimation(animator.mainJoint, ((GameObject)Object.Instantiate(model, Vector3.zero, Quaternion.identity)).GetComponent<Animation>());

        // Clips whose names match a deformator get no standard manager.
        foreach (AnimationState state in animator.animations[0]) {
            if(Array.IndexOf(animator.deformators, state.name)<0)
                new StandardAnimationStateManager(animator, state.name);
        }

		animator.startAnimator();
	}
}
