/*
 * After its camera renders, sends the call message with this component to target; nothing happens
 * without a target.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SignalPostRendering : MonoBehaviour {
	
	[HideInInspector]
	public Component target;
	
	public string call = "cameraPostRender";
	
	protected void OnPostRender() {
		if (target != null)
			target.SendMessage(call, this, SendMessageOptions.DontRequireReceiver);
	}
}
