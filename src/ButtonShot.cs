using UnityEngine;

/// <summary>
/// The photo button: a click saves a screenshot under persistentDataPath, plays the flash of a new
/// shotPrefab and sends shot to receiver. Clicks are ignored while wait is set, as while the help
/// slides are open.
/// </summary>
[RequireComponent(typeof(MyButton))]
public class ButtonShot : MonoBehaviour {
	public ShotManager shotPrefab;
	public string photoString = "photo{0:yyyyMMddHHmmss}.png";

	[HideInInspector]
	public GameObject receiver;
	[HideInInspector]
	public bool wait;

	protected void ButtonClicked() {
		if (wait) {
			return;
		}
		Application.CaptureScreenshot(Application.persistentDataPath + "/" + string.Format(photoString, System.DateTime.Now));
		// The flash is a new copy each time, since ShotManager destroys its camera when the clip ends.
		ShotManager shot = Instantiate(shotPrefab) as ShotManager;
		shot.transform.parent = SwapScene.GetScene(transform).transform;
		shot.button = this;
		if (receiver != null) {
			receiver.SendMessage("shot", SendMessageOptions.DontRequireReceiver);
		}
	}
}
