/*
 * Forwards touches and animation event callbacks from this object to an ObjectiveShower. It also
 * pushes the position field to the shower whenever the value changes.
 */
using UnityEngine;

public class ObjectiveShowerProxy : MonoBehaviour,TouchGesture.ITouchGesture {
	[HideInInspector]
	public ObjectiveShower shower;
	public Transform coinsPos;
	public Transform pointsPos;
	public Renderer icon;
	public Renderer coins;
	public Renderer points;
	public GameObject coinsElement;
	public float position;
	public GameObject[] objects;
	protected float oldPosition;
	void TouchGesture.ITouchGesture.act (){
		shower.act();
		
	}
	
	protected void Awake(){
		// Recording the starting position keeps Update from resending the same value.
		oldPosition = position;
		setupPosition(position);
	}
	
	protected void Update(){
		// Polling lets an animation drive position. setupPosition runs only when the value
		// actually changes.
		if(oldPosition != position){
			oldPosition = position;
			setupPosition(position);
		}
	}
	
	public void setupPosition(float t){
		// Skipped while no shower is assigned.
		if(shower){
			shower.setupPosition(t);
		}
		
	}
	
	public void animationEnded(){
		shower.animationEnded();
	}
	
	public void endAnimationEnded(){
		shower.endAnimationEnded();
	}
	
	public void posted(){
		shower.posted();
	}
	
	public void ActionSelected(){
		shower.act();
	}
}
