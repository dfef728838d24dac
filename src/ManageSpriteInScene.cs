using UnityEngine;

/// <summary>
/// A touchable sprite in the scene: its renderer shows activeTexture while the sprite is active
/// and inactiveTexture otherwise. A touch fires the sprite's action only while it is active.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class ManageSpriteInScene : MonoBehaviour {
	public Texture activeTexture;
	public Texture inactiveTexture;

	protected bool active = true;

	protected void Start() {
		setup(active);
	}

	public void setup(bool isActive) {
		active = isActive;
		GetComponent<Renderer>().material.mainTexture = isActive ? activeTexture : inactiveTexture;
	}

	public bool actived() {
		return enabled && active;
	}
}
