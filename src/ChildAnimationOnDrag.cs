/*
 * Lets the player drag a sponge over a child character to wash it, adding up washing time while
 * the pointer is over the main or face drop area. When a drag starts it locks the back stack,
 * shrinks the object and moves it to the sponge layer. On each update it follows the finger,
 * spawns drop objects from a coroutine while over an area, and switches the character's
 * face-washing animation on entering or leaving the face area. A stroke ends on release, after
 * maxDragPoints seconds of washing, or once the total reaches washPoints. stop then restores the
 * object and, on completion, marks current objectives and the wash as done and goes back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChildAnimationOnDrag : MonoBehaviour, DragGesture.IDragGesture {
	public DropArea mainArea;
	public DropArea faceArea;
	public Transform child;
	public Camera dragCamera;
	public float targetSize = 0.2f;
	public float targetDepth;

	public InputHighlighterButton.DraggingType type = InputHighlighterButton.DraggingType.Wash;

	public InputObject input;
	public InputObject soap;

	CharacterBase characterBase;
	string anim;
	Vector3 position;
	Vector3 screenPosition;
	Vector3 size;

	public bool started = false;
	public bool inDrop = false;
	public Drop drop;
	public float washPoints = 12.0f;
	public float maxDragPoints = 4.0f;
	public float dropMinTime = 0.2f;
	public float dropMaxTime = 1.0f;
	public int spongeLayer = 5;
	public Objective[] objectives;
	public MonoBehaviour backObject;
	public WashBaby washBaby;

	float washed;
	float currentWash;

	float oldTime;
	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
		if (info.start) {
			// backStack is assigned in startWash, which also records the home position used just
			// below.
			this.backStack.locked = true;

			this.currentWash = 0;

			this.started = true;
			this.inDrop = false;
			this.oldTime = 0.0f;
			this.screenPosition = this.dragCamera.WorldToScreenPoint(this.position);

			// The scale is shrunk relative to the size saved in startWash, and stop restores that
			// size.
			this.transform.localScale *= this.targetSize;

			this.gameObject.layer = this.spongeLayer;
		}

		if (!this.started) {
			return;
		}

		// info.deltaTime is treated as a running total, so its difference from oldTime is the time
		// since the previous call, and it counts only while over an area.
		var dt = info.deltaTime - this.oldTime;
		this.oldTime = info.deltaTime;

		DropArea mainHit = this.mainArea.drop(info.endPos);
		DropArea faceHit = this.faceArea.drop(info.endPos);
		bool oldDrop = this.inDrop;
		// A DropArea converts to false when it is null, so a miss on both areas means the pointer
		// is outside.
		this.inDrop = mainHit || faceHit;
		if (this.inDrop) {
			currentWash += dt;
			currentPosition = info.endPos;
		}

		// The coroutine is restarted only on transitions, so each entry into an area begins a
		// fresh random interval.
		if (this.inDrop != oldDrop) {
			this.StopCoroutine("dropGeneration");
			if (this.inDrop) {
				this.StartCoroutine("dropGeneration");
			}
		}

		this.currentWash = Mathf.Min(this.currentWash, this.maxDragPoints);

		// Example with washPoints 12 and maxDragPoints 4: a stroke lasts at most 4 seconds of
		// washing, so at least three strokes are needed; with 10 already washed, a stroke ends
		// once currentWash reaches 2.
		if (info.stop || this.currentWash >= this.maxDragPoints || this.currentWash + this.washed >= this.washPoints) {
			this.stop();
			this.StopCoroutine("dropGeneration");

			this.gameObject.layer = this.originalLayer;

			return;
		}

		// The object follows the finger's offset from its own starting screen point, held at
		// targetDepth.
		var newPosition = this.screenPosition + (Vector3)info.delta;
		newPosition.z = this.targetDepth;
		var worldPosition = this.dragCamera.ScreenToWorldPoint(newPosition);
		this.transform.position = worldPosition;

		// The character's animation changes only when the face state flips; the state struct is
		// copied, edited and assigned back before setupAnimationNow applies it.
		if (!this.face && faceHit) {
			face = true;

			//change animationdata
			CharacterBase character = this.child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State state = character.state;
			state.washingFace = true;
			character.fastState = state;
			character.setupAnimationNow(true);
		} else if (this.face && !faceHit) {
			face = false;

			//change animationdata
			CharacterBase character = this.child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State state = character.state;
			state.washingFace = false;
			character.fastState = state;
			character.setupAnimationNow(true);
		}

	}

	bool face;

	BackStack backStack;
	
	int originalLayer = 0;

	/// <summary>
	/// Records the layer before any drag changes it, so stop can put it back.
	/// </summary>
	void Awake() {
		this.originalLayer = this.gameObject.layer;
	}

	void startWash() {
		this.washed = 0;

		this.position = this.transform.position;
		this.size = this.transform.localScale;

		this.backStack = BackStack.getBackStack();

		this.gameObject.layer = this.originalLayer;
	}

	/// <summary>
	/// Unlocking the back stack and swapping input for soap happen on every call; the remainder
	/// runs once per stroke.
	/// </summary>
	void stop(bool goBack = false) {
		this.backStack.locked = false;

		this.input.enabled = false;
		this.soap.enabled = true;

		if (!this.started) {
			return;
		}

		this.started = false;

		this.washed += this.currentWash;
		this.currentWash = 0;

		this.transform.position = this.position;
		this.transform.localScale = this.size;

		// Once washing is finished, the face pose is kept unless goBack is requested.
		if (this.face) {
			if (this.washed < this.washPoints || goBack) {
				CharacterBase character = this.child.GetComponentInChildren<CharacterBase>();
				CharacterBase.State state = character.state;
				state.washingFace = false;
				character.state = state;
				character.setupAnimationNow(true);
			}
		}

		var done = this.washed >= this.washPoints;

		if (done || goBack) {
			if (done) {
				// Only objectives flagged as current are completed.
				foreach (Objective o in this.objectives) {
					if (o.current) {
						o.tryDone();
					}
				}
			}

			//hack for setter
			this.washBaby.completed = true;

			if (this.backObject != null) {
				this.backStack.goBack(this.backObject as IBackStack);
			}
		}
	}

	HashSet<Drop> drops = new HashSet<Drop>();

	/// <summary>
	/// Runs until stopped by name. Each wait is uniform between dropMinTime and dropMaxTime; for
	/// example a random value of 0.5 gives 0.2 + 0.5 × 0.8 = 0.6 seconds. Each drop spawns at the
	/// last in-area pointer position and is tracked in drops.
	/// </summary>
	IEnumerator dropGeneration() {
		System.Random random = new System.Random();
		while (true) {
			yield return new WaitForSeconds((float)random.NextDouble() * (this.dropMaxTime - this.dropMinTime) + this.dropMinTime);

			Drop newdrop = GameObject.Instantiate(this.drop);
			drops.Add(newdrop);
			newdrop.generator = this;
			newdrop.setupPosition(this.currentPosition);
		}
	}
	Vector2 currentPosition;

	/// <summary>
	/// Drops call back through generator to remove themselves from the set and be destroyed.
	/// </summary>
	public void removeDrop(Drop drop) {
		this.drops.Remove(drop);
		Destroy(drop.gameObject);
	}

	public void destroyDrops() {
		foreach (Drop drop in this.drops) {
			Destroy(drop.gameObject);
		}
		this.drops = new HashSet<Drop>();
	}
}
