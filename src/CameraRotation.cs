using UnityEngine;
using System.Collections;

/// <summary>
/// The observe mode: one finger turns the camera within the horizontal and vertical limits
/// (degrees from the centre view, where the local rotation is identity) and a pinch zooms the
/// field of view of fovCamera between minZoom (widest) and maxZoom (closest). It takes the
/// gestures of a DragGesture and a TwoFingersGestures on its object, only while enabled and
/// forced enabled.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraRotation : MonoBehaviour, DragGesture.IDragGesture, TwoFingersGestures.ITwoFingersGestures
{
	public Camera fovCamera;
	public float minHorizontal = -30, maxHorizontal = 30;
	// negative looks up
	public float minVertical = -20, maxVertical = 20;
	public float maxZoom = 40, minZoom = 60;
	public float naturalZoom = 60;
	// degrees per pixel of drag
	public float horizontalDragPower = 0.1f, verticalDragPower = 0.1f;
	public bool permitZoom = true;

	[HideInInspector]
	public bool actived;
	/// <summary>
	/// When set, enabling the component leaves the input off until forceEnable.
	/// </summary>
	[HideInInspector]
	public bool skipEnabling;

	protected bool inputEnabled;
	protected float horizontal, vertical;
	protected float startHorizontal, startVertical, startZoom;
	protected Coroutine moving;

	protected void Awake()
	{
		if (fovCamera == null)
			fovCamera = GetComponent<Camera>();
		Vector3 euler = transform.localRotation.eulerAngles;
		vertical = euler.x > 180 ? euler.x - 360 : euler.x;
		horizontal = euler.y > 180 ? euler.y - 360 : euler.y;
	}

	protected void OnEnable()
	{
		if (!skipEnabling)
			forceEnable();
	}

	protected void OnDisable()
	{
		forceDisable();
	}

	public void forceEnable()
	{
		inputEnabled = true;
	}

	public void forceDisable()
	{
		inputEnabled = false;
	}

	/// <summary>
	/// Drags are applied to the angles taken at their start, so they do not drift.
	/// </summary>
	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if (info.ping || !inputEnabled)
			return;
		if (info.start)
		{
			stopMoving();
			startHorizontal = horizontal;
			startVertical = vertical;
		}
		horizontal = Mathf.Clamp(startHorizontal - info.delta.x * horizontalDragPower, minHorizontal, maxHorizontal);
		vertical = Mathf.Clamp(startVertical + info.delta.y * verticalDragPower, minVertical, maxVertical);
		apply();
	}

	/// <summary>
	/// Spreading the fingers narrows the field of view in proportion.
	/// </summary>
	void TwoFingersGestures.ITwoFingersGestures.rotoScale(TwoFingersGestures.RotoScaleInfo info)
	{
		if (!inputEnabled || !permitZoom)
			return;
		if (info.start)
		{
			stopMoving();
			startZoom = fovCamera.fieldOfView;
		}
		fovCamera.fieldOfView = clampZoom(startZoom / info.deltaSize);
	}

	public void resetRotation(float time)
	{
		moveTo(naturalZoom, time);
	}

	/// <summary>
	/// Back to the centre view, where the baby is, at the closest zoom.
	/// </summary>
	public void zoomBaby(float time)
	{
		moveTo(maxZoom, time);
	}

	/// <summary>
	/// Leaves the observe mode through the rotation buttons that drive this camera, which undo it
	/// from the back stack.
	/// </summary>
	public void back()
	{
		foreach (ButtonRotation button in FindObjectsOfType<ButtonRotation>())
		{
			if (button.cameraRotation == this)
				button.back();
		}
	}

	protected float clampZoom(float zoom)
	{
		return Mathf.Clamp(zoom, Mathf.Min(minZoom, maxZoom), Mathf.Max(minZoom, maxZoom));
	}

	protected void apply()
	{
		transform.localRotation = Quaternion.Euler(vertical, horizontal, 0);
	}

	/// <summary>
	/// Turns back to the centre view and reaches the zoom in time seconds; 0 is immediate.
	/// </summary>
	protected void moveTo(float zoom, float time)
	{
		stopMoving();
		if (time <= 0)
		{
			horizontal = vertical = 0;
			apply();
			fovCamera.fieldOfView = zoom;
			return;
		}
		moving = StartCoroutine(doMove(zoom, time));
	}

	protected IEnumerator doMove(float zoom, float time)
	{
		float h = horizontal, v = vertical, z = fovCamera.fieldOfView;
		float startTime = Time.time;
		while (Time.time - startTime < time)
		{
			float t = (Time.time - startTime) / time;
			horizontal = Mathf.Lerp(h, 0, t);
			vertical = Mathf.Lerp(v, 0, t);
			apply();
			fovCamera.fieldOfView = Mathf.Lerp(z, zoom, t);
			yield return null;
		}
		moving = null;
		moveTo(zoom, 0);
	}

	protected void stopMoving()
	{
		if (moving != null)
			StopCoroutine(moving);
		moving = null;
	}
}
