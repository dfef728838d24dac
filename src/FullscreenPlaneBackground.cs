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

		var v2 = (Vector2) GetComponent<Camera>().WorldToScreenPoint(plane.bounds.max);

		// v2 is the screen position of the maximum corner in pixels, and its reciprocal gives the
		// new scale.
		plane.transform.localScale = new Vector3(1f / v2.x, 1f, 1f / v2.y);
	}
}
