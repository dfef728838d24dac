/*
 * Lets the player drag a spoon over a plate to load food and then to the child's face. While the
 * spoon is at the face, drops spawn at random intervals, and on release the high chair decides
 * whether the food is eaten. The drag start saves the spoon's pose and locks the back stack. Each
 * move event updates the plate and face flags and moves the spoon. The stop event restores the
 * pose and writes the result into the child's character state.
 */
using UnityEngine;
using static DragGesture;

public class ChildAnimationOnDragSpoon : MonoBehaviour, IDragGesture 
{
	public DropArea faceArea;
	public DropArea plateArea;

	public Transform child;
	public Camera dragCamera;
	public float targetSize = 0.2f;
	public float targetDepth;
	public InputObject	input;
	public InputObject	spoon;
	public Renderer		foodMesh;
	public float dropMinTime = 0.2f;
	public float dropMaxTime = 1.0f;

	public int spoonLayer = 5;

	protected CharacterBase characterBase;
	protected string anim;
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;
	protected bool inPlate;

	public bool started = false;
	public bool inDrop = false;

	public DropSpoon drop = null;

	protected System.Collections.Generic.HashSet<DropSpoon> drops = new System.Collections.Generic.HashSet<DropSpoon>();

	public MonoBehaviour backObject;
	public HighChairAction highChair;

	protected bool face = false;

	protected BackStack backStack;
	protected Vector2 currentPosition;

		
	protected int originalLayer;

	void IDragGesture.drag(DragInfo info)
	{
		if (info.start)
		{
			backStack.locked = true;
			started = true;
			inDrop = false;
			inPlate = false;
			foodMesh.enabled = false;
			startFeed();
			screenPosition = dragCamera.WorldToScreenPoint(this.position);
			transform.localScale *= targetSize;
			gameObject.layer = spoonLayer;
			
		}
		if (!started)
		{
			return;
		}
		
		bool oldDrop = inDrop;
		bool oldPlate = inPlate;
		// Once the spoon has touched the plate, inPlate stays true until the next drag start, so
		// the face only counts as a target after food was picked up.
		inPlate |= plateArea.drop(info.endPos);
		inDrop = inPlate && faceArea.drop(info.endPos);
		
		// The food mesh is hidden at drag start, so the sound, mesh and plate update happen once
		// per drag, the first time the plate is reached.
		if (inPlate != oldPlate && inPlate && !foodMesh.enabled)
		{
			GetComponent<AudioSource>().Play();
			foodMesh.enabled = true; 
			setupPlate(true);
		}
		if (inDrop)
		{
			currentPosition = info.endPos;
		}
		if (inDrop != oldDrop)
		{
			// Stopping before any restart keeps at most one drop generator running, whether the
			// spoon enters or leaves the face.
			StopCoroutine("dropGeneration");	
			if (inDrop)
			{				
				StartCoroutine("dropGeneration");
			}	
		}
		
		if (info.stop)
		{
			stop();
			StopCoroutine("dropGeneration");
			gameObject.layer = originalLayer;
			
			if (inDrop)
			{
				bool acceptFood = highChair.tryToEat();
				
				if (characterBase == null)
				{
					characterBase = child.GetComponentInChildren<CharacterBase>();
				}
			
				CharacterBase.State state = characterBase.state;
				state.highChairFeedAccepted = acceptFood;
				state.highChairFeedRefused = !acceptFood;
				characterBase.state = state;
			}
			
			setupPlate(false);
			foodMesh.enabled = false;
			
			return;
		}
		
		// The drag offset is added to the spoon's screen position from drag start, then mapped
		// back to world space at a fixed depth.
		Vector3 newPosition = screenPosition + (Vector3)info.delta;
		newPosition.z = targetDepth;
		
		Vector3 position = dragCamera.ScreenToWorldPoint(newPosition);
		transform.position = position;
		
		if (!face && inDrop)
		{
			face = true;
			feedingAnimation(true);
		}
		else if (face && !inDrop)
		{
			face = false;
			feedingAnimation(false);
		}
	}
	protected void setupPlate(bool spoonAdded)
	{
		// Example: with two spoons eaten, one added and a spoonsNumbers array of length 5, the
		// fill amount is 3 / 4 = 0.75.
		float food = highChair.spoons + (spoonAdded ? 1 : 0);
		float filledAmount = food / (highChair.spoonsNumbers.Length-1) ;
		
		highChair.setupPlate(filledAmount);
	}
	
	
	protected void Awake()
	{
		originalLayer = gameObject.layer;
		backStack = BackStack.getBackStack();
	}
	
	protected void feedingAnimation(bool inFace)
	{
		// The character component is looked up on first use and cached for later calls, including
		// the one made at drag stop.
		if (characterBase == null)
		{
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}
			
		CharacterBase.State state = characterBase.state;
		state.highChairFeedReady = inFace;
		characterBase.state = state;
		

	}

	protected void startFeed()
	{
		position = transform.position;
		size = transform.localScale;
		backStack = BackStack.getBackStack();
		gameObject.layer = originalLayer;
		
	}

	protected void stop(bool goBack = false)
	{		
		// The unlock runs before the started check, so every stop call releases the back stack.
		backStack.locked = false;
		if (!started)
		{
			return;
		}
		
		started = false;
		transform.position = position;
		transform.localScale = size;
		
		feedingAnimation(false);
		
		if (face)
		{
		}
	}


	protected System.Collections.IEnumerator dropGeneration()
	{
		if (drop == null)
		{
			yield break;
		}
		
		System.Random random = new System.Random ();
		
		while (true)
		{	
			// This gives a uniform wait between dropMinTime and dropMaxTime: with the defaults 0.2
			// and 1.0 and a random value of 0.5, the wait is 0.6 seconds.
			float timeToWait = (float)random.NextDouble() * (dropMaxTime - dropMinTime) + dropMinTime;
			
			yield return new WaitForSeconds(timeToWait);
			
			DropSpoon newDrop = GameObject.Instantiate (drop) as DropSpoon;
			drops.Add (newDrop);
			newDrop.generator = this;
			// Each drop starts at the last pointer position seen inside the face area and gets
			// this component as its generator.
			newDrop.setupPosition(currentPosition);
		}
	}
	
	public void removeDrop(DropSpoon drop)
	{
		drops.Remove (drop);
		Destroy (drop.gameObject);
	}
	
	public void destroyDrops()
	{
		foreach (DropSpoon drop in drops)
		{
			Destroy (drop.gameObject);
		}
		
		// The set is replaced after the loop instead of being changed inside the foreach.
		drops = new System.Collections.Generic.HashSet<DropSpoon>();
	}
}
