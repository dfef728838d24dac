using UnityEngine;

/// <summary>
/// Frame bank: raises updateDelegate from Update for objects that are not MonoBehaviours.
/// </summary>
public class SelsaNiaBasicEvents : MonoBehaviour {
	public delegate void UpdateDelegateType();
	public UpdateDelegateType updateDelegate;

	protected void Update() {
		if (updateDelegate != null)
			updateDelegate();
	}
}
