using UnityEngine;

/// <summary>
/// Parent of touchable scene sprites: a touch on one of them activates them all, and using
/// something else (a bar button) makes them inactive.
/// </summary>
public class TouchSpriteManager : MonoBehaviour {
	protected void OnEnable() {
		setup();
	}

	public void setup(bool active = true) {
		foreach (ManageSpriteInScene sprite in GetComponentsInChildren<ManageSpriteInScene>())
			sprite.setup(active);
	}
}
