using UnityEngine;

/// <summary>
/// Centres a plane in front of this camera and rescales it to fit the screen from its size at scale
/// 1.
/// </summary>
[RequireComponent(typeof(Camera))]
public class FullscreenPlaneBackground : MonoBehaviour
{
	public Renderer plane;

	private void Start()
	{
		// Scale is reset first so the measured bounds are the plane's natural size.
		plane.transform.localScale = new Vector3(1f, 1f, 1f);
		float z = plane.transform.position.z;

		plane.transform.position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, z));

		var v2 = (Vector2) GetComponent<Camera>().WorldToScreenPoint(plane.bounds.max) - (Vector2) GetComponent<Camera>().WorldToScreenPoint(plane.transform.position);

		// v2 is half the plane's screen size in pixels, from its centre to its maximum corner, so the
		// screen over twice v2 gives the new scale.
		plane.transform.localScale = new Vector3(Screen.width / (2f * v2.x), 1f, Screen.height / (2f * v2.y));
	}
}
