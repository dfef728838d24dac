/*
 * Abstract contract whose subclasses implement playing, queued playing, executing and removing an
 * animation step.
 */
using UnityEngine;

public abstract class AnimationStep {
    public abstract void Play(float transition = 0);
    public abstract void Execute();
    public abstract void Remove();
    public abstract void PlayQueued(float transition = 0);

}
