/*
 * Loads the clips named by the current animation set from Resources and hands them to every
 * AnimationSetObject below this object, each of which keeps its own copies. The loaded clips are
 * then destroyed, and the scene destroyer is asked to free memory. Objects join and leave the list
 * through SendMessageUpwards calls made by AnimationSetObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AnimationSetManager : MonoBehaviour {
	/// <summary>
	/// Format pattern for the resource path: a clip named idle becomes animations/idle.
	/// </summary>
	public string baseName = "animations/{0}";
	public SwapScene scene;
	public AnimationSet animationSet
	{
		get
		{
			return _animationSet;
		}
		set
		{
			_animationSet = value;
			AnimationClip[] clips = _animationSet.clips.Select(c => load(c)).ToArray();
			foreach(AnimationSetObject o in objects)
			{
				assign(o,clips);
			}
			foreach(AnimationClip clip in clips)
			{
				Destroy(clip);
			}
			scene.destroyer.cleanMemory();
		}
	}
	protected AnimationSet _animationSet = null;
	protected List<AnimationSetObject> objects;
	protected bool initialized = false;

	protected AnimationClip load(string clipName)
	{
		// Each resource is expected to be a GameObject with an Animation component, whose clip is
		// the one used.
		GameObject loaded = (GameObject)Resources.Load(string.Format(baseName,clipName));
		AnimationClip c = loaded.GetComponent<Animation>().clip;
		Destroy(loaded);
		return c;
	}

	protected void init()
	{
		// Lazy setup, so the add and remove messages work whether or not Awake has run yet.
		if(initialized) return;
		initialized = true;
		
		objects = GetComponentsInChildren<AnimationSetObject>().ToList();
	}

	protected void Awake()
	{
		init();
	}

	protected void addObjectToAnimationSet(AnimationSetObject animObj)
	{
		init();
		if(!objects.Contains(animObj))
			objects.Add(animObj);
		// Requires animationSet to be assigned already, since its clip list is reloaded for the
		// newly added object.
		AnimationClip[] clips = _animationSet.clips.Select(c => load(c)).ToArray();
		assign(animObj,clips);
		foreach(AnimationClip clip in clips)
		{
			Destroy(clip);
		}
		scene.destroyer.cleanMemory();
	}

	protected void removeObjectToAnimationSet(AnimationSetObject animObj)
	{
		init();
		objects.Remove(animObj);
		scene.destroyer.cleanMemory();
	}

	protected void assign(AnimationSetObject animObj, AnimationClip[] clips)
	{
		animObj.assignAnimations(clips);
	}
}
