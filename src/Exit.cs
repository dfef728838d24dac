/*
 * Quits the application on every frame the Escape key is held.
 */
using UnityEngine;

public class Exit : MonoBehaviour {
	void Update(){
		if (Input.GetKey(KeyCode.Escape)){
			Application.Quit();
		}
	}
}
