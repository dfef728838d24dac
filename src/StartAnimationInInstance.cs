/*
 * Plays this object's default animation when it receives the instantiated message.
 */
using UnityEngine;


[RequireComponent(typeof(Animation))]
public class StartAnimationInInstance : MonoBehaviour {
	protected void instantiated(){
		GetComponent<Animation>().Play();
	}
}
