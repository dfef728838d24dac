/*
 * Holds this object's private copies of an animation set's clips on its Animation component and
 * replaces them whenever the manager assigns a new set. It registers and unregisters itself with
 * the manager above it through messages.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class AnimationSetObject : MonoBehaviour {
	public bool mainObject;
	protected List<AnimationClip> currentClips;

	public void assignAnimations(AnimationClip[] clips)
	{
		destroy();
		currentClips = new List<AnimationClip>();
		foreach(AnimationClip c in clips)
		{
			// Copies are needed because the manager destroys its loaded clips after assigning
			// them. Each copy is added under the source clip's name, so lookups do not depend on
			// the clone's name.
			AnimationClip newclip = Instantiate(c);
			currentClips.Add(newclip);
			GetComponent<Animation>().AddClip(newclip,c.name);
			if(mainObject)
			{
				SendMessageUpwards("registerClip",new Character.RegisterClip(GetComponent<Animation>(),newclip));
			}
		}
	}

	protected void Start()
	{
		SendMessageUpwards("addObjectToAnimationSet", this);
	}

	protected void destroy()
	{
		if(currentClips!=null)
		{
			foreach(AnimationClip clip in currentClips)
			{
				GetComponent<Animation>().RemoveClip(clip);
				Destroy(clip);
			}
		}
	}

	protected void OnDestroy()
	{
		destroy();
		SendMessageUpwards("removeObjectToAnimationSet", this);
	}
}
