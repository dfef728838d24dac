using UnityEngine;

/// <summary>
/// Touch bank: every frame it reads the touches and raises the delegate of each touch's phase.
/// </summary>
public class SelsaNiaBasicTouches : MonoBehaviour {
	public delegate void TouchDelegateType(Touch touch);
	public TouchDelegateType BeginTouchDelegate;
	public TouchDelegateType MoveTouchDelegate;
	public TouchDelegateType EndTouchDelegate;
	public TouchDelegateType CancelTouchDelegate;

	/// <summary>
	/// A stationary finger raises nothing.
	/// </summary>
	protected void Update() {
		foreach (Touch touch in Input.touches) {
			TouchDelegateType d = null;
			switch (touch.phase) {
			case TouchPhase.Began:
				d = BeginTouchDelegate;
				break;
			case TouchPhase.Moved:
				d = MoveTouchDelegate;
				break;
			case TouchPhase.Ended:
				d = EndTouchDelegate;
				break;
			case TouchPhase.Canceled:
				d = CancelTouchDelegate;
				break;
			}
			if (d != null)
				d(touch);
		}
	}
}
