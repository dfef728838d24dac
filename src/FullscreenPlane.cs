/*
 * Centres a plane in front of this camera and scales it to fill the screen. When heightPercent is
 * set, the plane instead covers that share of the screen height at the given ratio, capped by
 * widthPercent. The transparence property scales the material alpha against the alpha found on
 * first access, and a negative value hides the plane.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FullscreenPlane : MonoBehaviour
{
	public Renderer plane;
	public bool flip;

	public bool extraSize = true;

	public float heightPercent = -1;
	public float widthPercent = 0.9f;
	public float ratio = 4f/3;

	protected bool started;
	protected float maxAlpha = 1;

	public float transparence
	{
		get
		{
			if(!started)
				start();

			return plane.material.color.a / maxAlpha;
		}

		set
		{
			if(!started)
				start();
			
			var c = plane.material.color;
			// Alpha is clamped to 0..1 of maxAlpha, while the active state uses the unclamped
			// value, so -1 hides the plane.
			c.a = Mathf.Clamp(value, 0, 1) * maxAlpha;
			plane.material.color = c;

			plane.gameObject.SetActive(value >= 0);
		}
	}

	private void start()
	{
		maxAlpha = plane.material.color.a;
		started = true;
	}
	
	private void Start()
	{
		float z = plane.transform.position.z;
		plane.transform.position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, z));

		// v2 is half the plane's screen size in pixels at its current scale.
		var v2 = (Vector2) GetComponent<Camera>().WorldToScreenPoint(plane.bounds.max) - (Vector2) GetComponent<Camera>().WorldToScreenPoint(plane.transform.position);

		// Using 1.95 instead of 2 makes the resulting scale slightly larger than the screen.
		v2 *= extraSize ? 1.95f : 2f;

		if(heightPercent >= 0)
		{
			var v3 = v2 * heightPercent;

			v3.x /= ratio;

			if(v3.x / v2.x > widthPercent)
			{
				v3 = v2 * widthPercent;
				v3.y *= ratio;
			}

			v2 = v3;
		}

		int flipi = flip ? -1 : 1;
		plane.transform.localScale = new Vector3(flipi * Screen.width / v2.x, 1f, flipi * Screen.height / v2.y);
	}
}
