/*
 * Plays a queue of animation clip names on every registered Animation model at once and applies
 * deformation poses over them. Entries sit in three parallel queues (name, fade, start time), and
 * the head is the clip that is playing. The animationBaby model sets the pace: registerClip puts
 * an event at the end of each of its clips, and that event calls StopAnimationInternal, then
 * changeAnimationInStack, which moves to the next entry. When the queue runs dry, each modifier is
 * asked for more through requestAnimation. Start must run first, because it builds the collections
 * that modifiers fill through addModel while they initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Character : MonoBehaviour
{
	/// <summary>
	/// The names in deformator.deformations are treated as deformation clips: they get deformation
	/// entries and are never counted as normal animations.
	/// </summary>
	public CharacterDeformations deformator;
	/// <summary>
	/// The model whose clip-end events advance the queue; currentState is never taken from it.
	/// </summary>
	public Animation animationBaby;
	public string[] aliasAnimations;
	public string[] deltaAnimations;
	public Transform deltaAnimationReference;
	public float defaultBlendTime = 0.2f;
	public float lastBlendTime = 0.2f;
	public Environment environment = Environment.Nursery;
	public string aliasSuffix = "_duplicate";

	protected CharacterModifier[] modifiers;
	protected List<Animation> animations;
	protected Dictionary<string, float> deformations;
	/// <summary>
	/// The three queues are always enqueued and dequeued together, so their heads describe the same
	/// entry.
	/// </summary>
	protected Queue<string> animationsQueue;
	protected Queue<float> animationBlendsQueue;
	protected Queue<float> animationTimesQueue;
	protected AnimationState currentState;
	/// <summary>
	/// States set up in the current round; emptyAnimationStack freezes them by setting speed to 0.
	/// </summary>
	protected List<AnimationState> currentStates = new List<AnimationState> ();
	/// <summary>
	/// Makes only the very first setup skip its fade; the fade stored in the queue stays unchanged.
	/// </summary>
	protected bool firstAnimation = true;
	protected Dictionary<string, DeltaTransform> deltaTransforms = new Dictionary<string, DeltaTransform> ();

	public struct RegisterClip
	{
		public Animation animation;
		public AnimationClip clip;

		public RegisterClip (Animation _anim, AnimationClip _clip)
		{
			animation = _anim;
			clip = _clip;
		}
	}

	public delegate void AnimationEnded ();

	public AnimationEnded animationEnded;

	public Action<string> animationStarted;

	public struct DeltaTransform
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	/// <summary>
	/// Filled in Start as name to name+aliasSuffix, for example "walk" to "walk_duplicate" with the
	/// default suffix.
	/// </summary>
	public Dictionary<string, string> aliasAnimationMap = new Dictionary<string, string> ();
	/// <summary>
	/// The name resolved by the previous setupAnimation call on any model, used for alias
	/// switching.
	/// </summary>
	protected string lastName = string.Empty;

	/// <summary>
	/// Reads only the first model, so at least one model must be registered; setting the value
	/// pauses or resumes every model.
	/// </summary>
	public bool pause {
		get { return !animations [0].enabled; }
		set {
			foreach (var a in animations) {
				a.enabled = !value;
			}
		}
	}

	/// <summary>
	/// Returns the head of the queue, or null when the queue is empty.
	/// </summary>
	public string currentAnimation {
		get { 
			if (animationsQueue.Count == 0) {
				return null;
			}
			return animationsQueue.Peek ();
		}
	}

	/// <summary>
	/// Returns 0 until a normal animation has been set up on a model other than animationBaby.
	/// </summary>
	public float time {
		get {
			if (currentState == null) {
				return 0;
			}
			return currentState.time;
		}
	}

	public float normalizedTime {
		get {
			if (currentState == null) {
				return 0;
			}
			return currentState.normalizedTime;
		}
	}

	public float length {
		get {
			if (currentState == null) {
				return 0;
			}
			return currentState.length;
		}
	}

	/// <summary>
	/// Returns the length from the first model that has a state with that name, or 0 if no model
	/// has one.
	/// </summary>
	public float animationLength (string name)
	{
		foreach (var a in animations) {
			var state = a [name];
			if (state != null) {
				return state.length;
			}
		}
		return 0;
	}

	public enum Environment
	{
		None, Nursery, Room, Outdoor
	}

	/// <summary>
	/// Holds only names from deltaAnimations measured in Start; any other name throws
	/// KeyNotFoundException.
	/// </summary>
	public DeltaTransform getDeltaTransform (string animation)
	{
		return deltaTransforms [animation];
	}

	/// <summary>
	/// Starts playback only when the new entry is the only one in the queue and fast is false.
	/// Otherwise the entry waits until changeAnimationInStack reaches it. An entry added with fast
	/// to an empty queue is queued but not set up.
	/// </summary>
	protected void addAnimationToStack (string name, float fade, float time = 0, bool fast = false)
	{
		animationsQueue.Enqueue (name);
		animationBlendsQueue.Enqueue (fade);
		animationTimesQueue.Enqueue (time);

		if (firstAnimation) {
			firstAnimation = false;
			fade = 0;
		}
		if (animationsQueue.Count == 1 && !fast) {
			setupAnimations (name, fade, time);
		}
	}

	/// <summary>
	/// Fires animationEnded, drops the head, then asks the modifiers for more if the queue is
	/// empty, and sets up whatever is now at the head. Entries appended during requestAnimation are
	/// counted by the second check.
	/// </summary>
	public void changeAnimationInStack ()
	{
		if (animationEnded != null) {
			animationEnded ();
		}
				
		if (animationsQueue.Count > 0) {
			animationsQueue.Dequeue ();
			animationBlendsQueue.Dequeue ();
			animationTimesQueue.Dequeue ();
		}

		if (animationsQueue.Count == 0) {
			emptyAnimationStack ();
		}

		if (animationsQueue.Count > 0) {
			var clip = animationsQueue.Peek ();
			var blend = animationBlendsQueue.Peek ();
			var time = animationTimesQueue.Peek ();

			// Modifiers' endAnimation receives the name of the next clip here, and only after some
			// state has been set up.
			if (currentState != null) {
				foreach (var c in modifiers) {
					c.endAnimation (clip);
				}
			}

			setupAnimations (clip, blend, time);
		}
	}

	/// <summary>
	/// Freezes the playing states, tells the modifiers the head name is ending, clears all three
	/// queues, then calls requestAnimation on each modifier, highest priority first.
	/// </summary>
	protected void emptyAnimationStack ()
	{
		foreach (var a in currentStates) {
			if (a) {
				a.speed = 0;
			}
		}
		currentStates = new List<AnimationState> ();
		if (animationsQueue.Count > 0) {
			foreach (var c in modifiers) {
				c.endAnimation (animationsQueue.Peek ());
			}
		}
		animationsQueue = new Queue<string> ();
		animationBlendsQueue = new Queue<float> ();
		animationTimesQueue = new Queue<float> ();

		foreach (var c in modifiers) {
			c.requestAnimation ();
		}
	}

	/// <summary>
	/// Each call compares the name with lastName from the previous call, so repeated calls with the
	/// same aliased name alternate. For example, "walk" becomes "walk_duplicate", and the next call
	/// uses "walk" again. A null or unknown name falls back to the model's default clip.
	/// </summary>
	protected AnimationState setupAnimation (Animation model, string name = null, float fade = 0, float time = 0, bool starting = false)
	{
		if (lastName == name && name != null && aliasAnimationMap.ContainsKey(name)) {
			name = aliasAnimationMap [name];
		}
		lastName = name;

		AnimationState current = (name != null) ? model [name] : null;
		if (current == null) {
			current = model [model.clip.name];
		}
		current.layer = 0;
		// ClampForever holds the last frame, so the clip stays posed until the end event moves the
		// queue on.
		current.wrapMode = WrapMode.ClampForever;

		current = model.CrossFadeQueued (current.clip.name, fade, QueueMode.PlayNow);
		current.time = time;
		if (starting) {
			// A model added partway through catches up by one frame's time.
			current.time += Time.deltaTime;
		}
		// Default clips and deformation clips are neither tracked nor reported to the modifiers.
		if (normalAnimation (model, current.clip.name)) {
			currentStates.Add (current);
				
			// currentState ends up as the state of the last non-animationBaby model in the list.
			if (model.GetInstanceID () != animationBaby.GetInstanceID ()) {
				currentState = current;
			}
			foreach (var c in modifiers) {
				c.newAnimation (name);
			}
		}

		// Sample applies the pose right away instead of waiting for the next animation update.
		model.Sample ();
		return current;
	}

	/// <summary>
	/// Rebuilds currentStates, sets up the clip on each model in list order, then fires
	/// animationStarted with the requested name.
	/// </summary>
	protected void setupAnimations (string name = null, float fade = 0, float time = 0)
	{
		currentStates = new List<AnimationState> ();
		foreach (var model in animations) {
			setupAnimation (model, name, fade, time);
		}
		if (animationStarted != null) {
			animationStarted (name);
		}
	}

	protected void Start ()
	{
		modifiers = GetComponents<CharacterModifier> ();

		animations = new List<Animation> ();
		deformations = new Dictionary<string, float> ();

		animationsQueue = new Queue<string> ();
		animationBlendsQueue = new Queue<float> ();
		animationTimesQueue = new Queue<float> ();

		foreach (var a in aliasAnimations) {
			aliasAnimationMap [a] = a + aliasSuffix;
		}

		if (deformator != null) {
			foreach (var def in deformator.deformations) {
				// -10 is below the -1 threshold in deformParameter, so every deformation starts
				// out disabled.
				deformations [def] = -10.0f;
			}
		}

		// Sorts by priority, highest first, so higher-priority modifiers get each callback first.
		Array.Sort (modifiers, (CharacterModifier cm1, CharacterModifier cm2) => -cm1.priority.CompareTo (cm2.priority));

		foreach (var c in modifiers) {
			if (c.match (this)) {
				c.initialize (this);
			} else {
				c.enabled = false;
			}
		}

		// Measures each delta animation's root motion. Every model is sampled at the start and the
		// reference pose is recorded, then every model is sampled at the end. The stored delta is
		// the position difference and the end rotation times the inverse of the start rotation.
		foreach (var anim in deltaAnimations) {
			foreach (var model in animations) {
				var newState = model.PlayQueued (anim, QueueMode.PlayNow);
				newState.normalizedTime = 0;
				model.Sample ();
			}	

			Vector3 pos = deltaAnimationReference.position;
			Quaternion rot = deltaAnimationReference.rotation;
			foreach (var model in animations) {
				var newState = model.PlayQueued (anim, QueueMode.PlayNow);
				newState.normalizedTime = 1;
				model.Sample ();
			}	

			DeltaTransform t;
			t.position = deltaAnimationReference.position - pos;
			t.rotation = deltaAnimationReference.rotation * Quaternion.Inverse (rot);
			deltaTransforms [anim] = t;
		}
	}

	/// <summary>
	/// False for a null or empty name, for any deformation name, and for the model's default clip.
	/// </summary>
	protected bool normalAnimation (Animation model, string name)
	{
		if (name == null || name == string.Empty) {
			return false;
		}
		if (deformator != null) {
			foreach (var def in deformator.deformations) {
				if (def == name) {
					return false;
				}
			}
		}
		return (model.clip.name != name);
	}

	/// <summary>
	/// Acts only for animationBaby clips that are normal animations. It adds an event at the clip's
	/// end that sends StopAnimationInternal with the model, and each call adds one more event to
	/// the clip.
	/// </summary>
	public void registerClip (RegisterClip register)
	{
		if (register.animation.GetInstanceID () != animationBaby.GetInstanceID ()) {
			return;
		}
		if (!normalAnimation (register.animation, register.clip.name)) {
			return;
		}
		var ev = new AnimationEvent ();
		ev.functionName = "StopAnimationInternal";
		ev.time = register.clip.length;
		ev.objectReferenceParameter = register.animation;
		ev.messageOptions = SendMessageOptions.DontRequireReceiver;
		register.clip.AddEvent (ev);
	}

	/// <summary>
	/// Registers the model, stops whatever it was playing, then sets up the current head at the
	/// character's current time so it stays in step. With an empty queue it gets its default clip.
	/// Finally it applies every stored deformation.
	/// </summary>
	public void addModel (Animation model, bool starting = false)
	{
		animations.Add (model);
		if (model.GetInstanceID () == animationBaby.GetInstanceID ()) {
			foreach (AnimationState state in model) {
				registerClip (new RegisterClip (model, state.clip));
			}
		}
		model.Stop ();
		setupAnimation (model, currentAnimation, 0, time, starting);
		setupDeformations (model);
	}

	public void removeModel (Animation model)
	{
		animations.Remove (model); 
	}

	/// <summary>
	/// Maps value -1..1 to normalizedTime 0..1 (for example, 0 gives 0.5 and -1 gives 0), frozen at
	/// speed 0 on additive layer 100. Values below -1 leave the state disabled, and models without
	/// the state are skipped.
	/// </summary>
	protected void deformParameter (Animation model, string name, float value)
	{
		AnimationState state = model [name];
		if (state == null) {
			return;
		}
		state.enabled = false;
		state.layer = 100;
		state.blendMode = AnimationBlendMode.Additive;
		state.normalizedTime = value * 0.5f + 0.5f;
		state.speed = 0;
		state.wrapMode = WrapMode.ClampForever;
		state.weight = 1;
		if (value >= -1.0f) {
			state.enabled = true;
		}
	}

	protected void setupDeformations (Animation model)
	{
		foreach (var def in deformations) {
			deformParameter (model, def.Key, def.Value);
		}
	}

	/// <summary>
	/// Expects the name to already be in deformations; deform stores it before calling.
	/// </summary>
	protected void setupDeformations (string name)
	{
		foreach (var model in animations) {
			deformParameter (model, name, deformations [name]);
		}
	}

	/// <summary>
	/// Receives the clip-end event; events from models other than animationBaby are ignored.
	/// </summary>
	public void StopAnimationInternal (Animation model)
	{
		if (model.GetInstanceID () != animationBaby.GetInstanceID ()) {
			return;
		}
		changeAnimationInStack ();
	}

	public void deform (string name, float value)
	{
		// Sets the value, then reapplies it to all models.
		deformations [name] = value;
		setupDeformations (name);
	}

	/// <summary>
	/// Throws for a name that is neither a deformator entry nor set earlier through deform.
	/// </summary>
	public float getDeform (string name)
	{
		return deformations [name];
	}

	/// <summary>
	/// Clears the queue and asks the modifiers for new animations.
	/// </summary>
	public void resetAnimations (bool fade = false)
	{
		emptyAnimationStack ();
	}

	public void appendAnimation (string name, float fadeTime = -1, float time = 0, bool fast = false)
	{
		// A fadeTime of -1 or below uses defaultBlendTime, so -1 gives 0.2 with the default, while
		// 0 switches with no fade.
		float fade = (fadeTime > -1) ? fadeTime : defaultBlendTime;
	
		addAnimationToStack (name, fade, time, fast);
	}

	/// <summary>
	/// Stores the request for LateUpdate, so only the last call made within a frame is appended,
	/// once.
	/// </summary>
	public void appendAnimationOnce (string name, float fadeTime = -1, float time = 0, bool fast = false)
	{
		appendName = name;
		appendFadeTime = fadeTime;
		appendTime = time;
		appendFast = fast;
		doAppend = true;
	}

	protected string appendName;
	protected float appendFadeTime;
	protected float appendTime;
	protected bool appendFast;
	protected bool doAppend;

	protected void LateUpdate ()
	{
		if (doAppend) {
			doAppend = false;
			appendAnimation (appendName, appendFadeTime, appendTime, appendFast);
		}
	}
}
