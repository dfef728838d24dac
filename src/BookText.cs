using UnityEngine;

/// <summary>
/// A page of a book whose texts pageCamera draws into a texture on the page renderer. The camera
/// runs only after an update, for renderFrames frames and until the Updaters under the page are
/// done, and then stops, so the page keeps its last picture; updated is true once it has stopped.
/// </summary>
public class BookText : MonoBehaviour {
	public Camera pageCamera;
	public Renderer page;
	public int width = 512;
	public int height = 512;
	public int renderFrames = 3;

	protected RenderTexture texture;
	protected Updater[] updaters;
	protected int frames = 0;

	protected bool _updated = true;
	public bool updated {
		get {
			return _updated;
		}
		protected set {
			_updated = value;
		}
	}

	/// <summary>
	/// Width over height of the page picture; every camera that draws the page uses it as aspect.
	/// </summary>
	public float ratio {
		get {
			return (float)width / height;
		}
	}

	protected void Awake() {
		updaters = GetComponentsInChildren<Updater>(true);
		texture = new RenderTexture(width, height, 16);
		pageCamera.targetTexture = texture;
		pageCamera.aspect = ratio;
		pageCamera.enabled = false;
		page.material.mainTexture = texture;
	}

	/// <summary>
	/// The next update draws for renderFrames frames again, not only for what is left of them.
	/// </summary>
	public void resetFrames() {
		frames = 0;
	}

	/// <summary>
	/// Draws the page again with its texts as they are.
	/// </summary>
	public void update() {
		updated = false;
		pageCamera.enabled = true;
	}

	/// <summary>
	/// Refreshes every text of the page through its Updaters, then draws the page from scratch.
	/// </summary>
	public void updateAll() {
		foreach (Updater u in updaters) {
			u.update();
		}
		resetFrames();
		update();
	}

	protected void LateUpdate() {
		if (updated) {
			return;
		}
		if (frames < renderFrames) {
			frames++;
			return;
		}
		foreach (Updater u in updaters) {
			if (!u.updateDone()) {
				return;
			}
		}
		pageCamera.enabled = false;
		updated = true;
	}
}
