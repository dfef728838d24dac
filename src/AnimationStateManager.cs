using UnityEngine;

/// <summary>
/// One clip of a CharacterAnimator across all its models: it is told when models are added,
/// removed or replaced, plays and stops the clip, and blends with the state it replaced.
/// </summary>
public abstract class AnimationStateManager
{
	public string name;
	public bool rotations;
	public CharacterAnimator animator;
	public AnimationStateManager previousState;

	/// <summary>
	/// Receives the clip events routed by RouteAnimationEvent.
	/// </summary>
	public abstract void clipCall(AnimationEvent evt);
	public abstract void animationAdded();
	public abstract void animationRemoved(int animation, Animation oldAnimation);
	public abstract void animationReplaced(int animation, Animation oldAnimation);
	public abstract void Play(float transition);
	public abstract void Stop();
	public abstract AnimationStep Step();
	public abstract void setWeight(float w);
	public abstract void frame();
	public abstract void rototranslateUpdate(float weight);

	public virtual void lateFrame()
	{
	}
}
