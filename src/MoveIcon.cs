using UnityEngine;

/// <summary>
/// Slides a UI icon horizontally toward currentX (canvas units), easing a little each frame.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MoveIcon : MonoBehaviour {
	public float currentX;
	// share of the remaining distance covered per second
	public float speed = 10f;

	protected RectTransform rect;

	protected void Awake() {
		rect = GetComponent<RectTransform>();
	}

	protected void Update() {
		Vector2 p = rect.anchoredPosition;
		p.x = Mathf.Lerp(p.x, currentX, Mathf.Clamp01(speed * Time.deltaTime));
		rect.anchoredPosition = p;
	}
}
