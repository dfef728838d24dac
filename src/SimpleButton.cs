/*
 * Turns a touch gesture into an ActionSelected message to this object's components. The message is
 * ignored if no component handles it.
 */
using UnityEngine;

public class SimpleButton : MonoBehaviour, TouchGesture.ITouchGesture {
	void TouchGesture.ITouchGesture.act (){
		SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
	}
}
