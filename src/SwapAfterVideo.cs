/*
 * When the MediaPlayerCtrl on this object reports its end, sends swapWithMessage to this object
 * and its ancestors, such as SwapSceneAfterTouch.
 */
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class SwapAfterVideo : MonoBehaviour {
	
	protected void Awake() {
		GetComponent<MediaPlayerCtrl>().OnEnd += finished;
	}
	
	protected void finished() {
		this.SendMessageUpwards("swapWithMessage");
	}
}
