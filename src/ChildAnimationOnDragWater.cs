/*
 * Lets the player drag a water object onto the baby, and the area selector highlights the baby
 * while the water is over the baby area. Releasing there raises the water level one step, adds a
 * bonus, flags the drink in the child's character state and hides the target renderers. Those
 * renderers come back when babyAnimationEnded receives one of the names in hiddenAnimations, and
 * reset returns the water to the first level.
 */
using System;
using UnityEngine;
using static DragGesture;

public class ChildAnimationOnDragWater : MonoBehaviour, IDragGesture 
{
	public DropArea babyArea;

	public Transform child;
	public Camera dragCamera;
	public float targetSize = 0.2f;
	public float targetDepth;
	public InputObject	input;
	public InputObject	water;
	
	public Transform waterReference;
	public Transform waterMinimum;
	public Transform waterMaximum;
	
	public float[] waterLevels;
	
	public ObjectViewerInfo info;
	public HighChairAction highChair;
	
	public AreaSelector dispatcher;

	public int spoonLayer = 5;

	protected CharacterBase characterBase;
	protected string anim;
	protected Vector3 position;
	protected Vector3 screenPosition;
	protected Vector3 size;
	
	protected int currentLevel;

	public bool started = false;
	public bool inDrop = false;
	
	public MonoBehaviour backObject;
	
	public Transform babyTransform;

	protected bool baby = false;
	
	protected Vector2 currentPosition;
		
	protected int originalLayer;
	
	
	// these are used to try to force the hiding of the water until the animation ends.
	public string[] hiddenAnimations;
	public Renderer[] targetsHidden;

	void IDragGesture.drag(DragInfo info)
	{
		if (info.start)
		{
			started = true;
			inDrop = false;
			baby = false;
			startFeed();
			screenPosition = dragCamera.WorldToScreenPoint(this.position);
			transform.localScale *= targetSize;
			gameObject.layer = spoonLayer;
			
		}
		if (!started)
		{
			return;
		}
		
		// This is recomputed on every event, so leaving the area clears it at once.
		inDrop = babyArea.drop(info.endPos);
		
		if (inDrop)
		{
			currentPosition = info.endPos;
		}
		
		if (info.stop)
		{
			// stop runs before the baby flag below is updated, so a release counts as on the baby
			// only if the previous move event already had the water inside the area.
			stop();
			gameObject.layer = originalLayer;			
			return;
		}
		
		Vector3 newPosition = screenPosition + (Vector3)info.delta;
		newPosition.z = targetDepth;
		
		Vector3 position = dragCamera.ScreenToWorldPoint(newPosition);
		transform.position = position;
		
		// The selector is only called on transitions into or out of the area, not on every move.
		if (!baby && inDrop)
		{
			baby = true;
			dispatcher.selectArea(true, babyTransform);
		}
		else if (baby && !inDrop)
		{
			baby = false;
			dispatcher.selectArea(false, babyTransform);
			
		}
	}

	protected void Awake()
	{
		originalLayer = gameObject.layer;
	}

	protected void startFeed()
	{
		position = transform.position;
		size = transform.localScale;
		gameObject.layer = originalLayer;
	}
	
	public void reset()
	{
		currentLevel = 0;
		// waterLevels holds Lerp fractions between the two markers, so a value of 0 puts the
		// reference exactly at waterMinimum.
		waterReference.position = Vector3.Lerp(waterMinimum.position, waterMaximum.position, waterLevels[currentLevel]);
		water.enabled = true;
	}

	protected void stop(bool goBack = false)
	{
		if (!started)
		{
			return;
		}
		
		started = false;
		transform.position = position;
		transform.localScale = size;
		
		dispatcher.selectArea(false, babyTransform);
		
		// The bound keeps ++currentLevel inside waterLevels. Example: with levels {0, 0.5, 1}, the
		// first drink moves the reference halfway, and after the second drink no further drinks
		// count.
		if (baby && currentLevel < waterLevels.Length-1)
		{
			waterReference.position = Vector3.Lerp(waterMinimum.position, waterMaximum.position, waterLevels[++currentLevel]);
			water.enabled = false;
			
			highChair.addBonus(info);
			
			CharacterBase character = child.GetComponentInChildren<CharacterBase>();
			CharacterBase.State state = character.state;
			state.highChairFeedWater = true;
			
			character.state = state;
			
			foreach (Renderer renderer in targetsHidden)
			{
				renderer.enabled = false;			
			}
		}
	}
	
	protected void babyAnimationEnded(string animationName)
	{
		if (Array.Exists(hiddenAnimations, (string x) => x == animationName))
		{
			foreach (Renderer renderer in targetsHidden)
			{
				renderer.enabled = true;			
			}
			// The water can be dragged again only while a higher level remains.
			water.enabled = currentLevel < (waterLevels.Length - 1);
		}	
	}
}
