using UnityEngine;
using System.Collections;

/// <summary>
/// The visible half of a GUITexture button: its place and rects in screen pixels, the normal and
/// pressed images, and the fade between active (shown) and inactive (transparent) that sets
/// endActivation when it ends. ButtonInput and ButtonDragInput are the input half.
/// </summary>
[RequireComponent(typeof(GUITexture))]
public class MyButton : MonoBehaviour {
	/// <summary>
	/// Payload of ButtonDragging, ButtonContinueDragging and ButtonDragged.
	/// </summary>
	public class DragInfo {
		public GameObject button;
		public Vector2 position;
	}

	public Texture normalImage;
	public Texture pressedImage;
	// the bar hides it as its active button after a drop on an area
	public bool activable;
	public float activationTime = 0.2f;
	// raise of the draw order while dragged
	public float dragDepth = 1f;

	[HideInInspector]
	public bool pressed;
	[HideInInspector]
	public bool endActivation = true;

	protected GUITexture gui;
	protected DropAreaRect dropArea;
	protected float baseAlpha;
	// 1 is fully shown, 0 fully transparent
	protected float visibility = 1f;
	protected bool active = true;
	protected bool _skipTransparence;
	protected Rect _size;
	protected Rect touchSize;
	protected float dragZ;
	protected Coroutine fading;

	/// <summary>
	/// Screen pixels; the transform holds the same point as a fraction of the screen, as
	/// GUITexture positions do.
	/// </summary>
	public Vector2 position {
		get {
			return new Vector2(transform.position.x * Screen.width, transform.position.y * Screen.height);
		}
		set {
			transform.position = new Vector3(value.x / Screen.width, value.y / Screen.height, transform.position.z);
		}
	}

	/// <summary>
	/// Pixels from the parent; z is the draw order, kept as it is.
	/// </summary>
	public Vector3 localPosition {
		get {
			Vector3 p = transform.localPosition;
			return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		}
		set {
			transform.localPosition = new Vector3(value.x / Screen.width, value.y / Screen.height, value.z);
		}
	}

	/// <summary>
	/// The icon rect centred on the position, as the pixel inset.
	/// </summary>
	public Rect size {
		get {
			initialize();
			return _size;
		}
	}

	/// <summary>
	/// The touch rect placed at the position.
	/// </summary>
	public Rect area {
		get {
			initialize();
			Vector2 p = position;
			return new Rect(p.x + touchSize.x, p.y + touchSize.y, touchSize.width, touchSize.height);
		}
	}

	/// <summary>
	/// With skipTransparence an inactive button stays opaque; the change shows at once.
	/// </summary>
	public bool skipTransparence {
		set {
			initialize();
			_skipTransparence = value;
			stopFading();
			endFade();
		}
	}

	protected float targetVisibility {
		get {
			return active || _skipTransparence ? 1f : 0f;
		}
	}

	protected void Awake() {
		initialize();
	}

	/// <summary>
	/// Messages can arrive before Awake (BarDragInfo reaches its buttons from its own Awake), so
	/// every entry point initializes first.
	/// </summary>
	protected void initialize() {
		if (gui != null)
			return;
		gui = GetComponent<GUITexture>();
		dropArea = GetComponent<DropAreaRect>();
		baseAlpha = gui.color.a;
		if (normalImage == null)
			normalImage = gui.texture;
		_size = gui.pixelInset;
		touchSize = _size;
	}

	/// <summary>
	/// Sets up now the button of an object enabled late, which missed the sizes SetupGUI sent.
	/// </summary>
	public void forceSetupNow() {
		initialize();
		SendMessageUpwards("resendGuiSetup", SendMessageOptions.DontRequireReceiver);
		pressIcon(pressed);
		applyAlpha();
	}

	protected void resizeIcon(Rect rect) {
		initialize();
		_size = rect;
		gui.pixelInset = rect;
	}

	protected void resizeTouchSizeIcon(Rect rect) {
		initialize();
		touchSize = rect;
	}

	/// <summary>
	/// A button without a pressed image keeps the normal one.
	/// </summary>
	public void pressIcon(bool p) {
		initialize();
		pressed = p;
		gui.texture = p && pressedImage != null ? pressedImage : normalImage;
	}

	public void show(bool visible) {
		initialize();
		gui.enabled = visible;
	}

	public void startDrag() {
		Vector3 p = transform.localPosition;
		dragZ = p.z;
		p.z += dragDepth;
		transform.localPosition = p;
	}

	public void stopDrag() {
		Vector3 p = transform.localPosition;
		p.z = dragZ;
		transform.localPosition = p;
	}

	public void setActive() {
		setActivation(true, false);
	}

	public void setInactive() {
		setActivation(false, false);
	}

	protected void fastSetActive() {
		setActivation(true, true);
	}

	protected void fastSetInactive() {
		setActivation(false, true);
	}

	/// <summary>
	/// endActivation is false while the fade runs. With nothing to fade, or an inactive object
	/// that cannot run a coroutine, the change is immediate.
	/// </summary>
	protected void setActivation(bool a, bool fast) {
		initialize();
		active = a;
		stopFading();
		if (fast || visibility == targetVisibility || !gameObject.activeInHierarchy) {
			endFade();
			return;
		}
		endActivation = false;
		fading = StartCoroutine(fade());
	}

	protected IEnumerator fade() {
		float start = visibility;
		float startTime = Time.time;
		while (Time.time - startTime < activationTime) {
			visibility = Mathf.Lerp(start, targetVisibility, (Time.time - startTime) / activationTime);
			applyAlpha();
			yield return null;
		}
		fading = null;
		endFade();
	}

	/// <summary>
	/// A fade cut short by a disable ends at once, so endActivation is never left false.
	/// </summary>
	protected void OnDisable() {
		if (fading == null)
			return;
		stopFading();
		endFade();
	}

	protected void stopFading() {
		if (fading != null)
			StopCoroutine(fading);
		fading = null;
	}

	protected void endFade() {
		visibility = targetVisibility;
		applyAlpha();
		endActivation = true;
	}

	protected void applyAlpha() {
		Color c = gui.color;
		c.a = baseAlpha * visibility;
		gui.color = c;
	}

	/// <summary>
	/// A DropAreaRect on the button, the touch area of its gestures, follows the touch rect.
	/// </summary>
	protected void LateUpdate() {
		if (dropArea != null)
			dropArea.rect = area;
	}
}
