using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DefaultPlayerGenerator : PlayerGenerator
{
	public GameObject model;
    
    /// <summary>
    /// Deformator clips start at -0.5; every other clip in the model gets a standard state manager.
    /// </summary>
    public override void Create( CharacterAnimator obj )
	{
		obj.initAnimator();
		obj.deformators = new string[]{"eye", "ear"};
		obj.deformations = new float[obj.deformators.Length];
		for (int i = 0; i < obj.deformators.Length; i++)
			obj.deformations [i] = -0.5f;
        obj.addAnimation(obj.mainJoint, ((GameObject)Object.Instantiate(model, Vector3.zero, Quaternion.identity)).GetComponent<Animation>());

        foreach (AnimationState state in obj.animations[0]) {
            if(Array.IndexOf(obj.deformators, state.name)<0)
                new StandardAnimationStateManager(obj, state.name);
        }

		obj.startAnimator();
	}
}
