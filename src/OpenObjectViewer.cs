using UnityEngine;

/// <summary>
/// A touch on this part of the baby opens the target viewer, which expands from the part's
/// sphere (set as the viewer's reference by GenerateChildren).
/// </summary>
public class OpenObjectViewer : MonoBehaviour, TouchGesture.ITouchGesture {
	public ObjectViewer target;

	void TouchGesture.ITouchGesture.act() {
		target.expand();
	}
}
