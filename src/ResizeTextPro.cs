/*
 * Scales a TextMeshPro font size with the on-screen height of its RectTransform, measured through
 * the canvas camera. Start records the base font size and canvas data. Update re-measures when the
 * screen size or canvas scale changes. update sets the font size to the base size times factor
 * times height over naturalSizeRect. resize moves factor toward resizeFactor and can run before
 * Start.
 */
using UnityEngine;

using TMPro;

[RequireComponent(typeof(TMP_Text), typeof(RectTransform))]
public class ResizeTextPro : MonoBehaviour
{
	public float resizeFactor = 1.3f;
	public float naturalSizeRect;

	protected TMP_Text text;
	protected float fontSize;
	protected float factor = 1;
	
	protected RectTransform rect;
	protected Camera canvasCamera;
	protected float distance;

	protected Canvas canvas;

	protected Vector2 oldSize;
	protected Vector3 oldCanvasSize;

	protected float rectHeight;

	protected void Start()
	{
		// Already run by an earlier resize; reading the scaled size again as the base would scale twice.
		if(text != null)
			return;
		text = GetComponent<TMP_Text>();
		rect = GetComponent<RectTransform>();
		
		fontSize = text.fontSize;
		
		canvas = GetComponentInParent<Canvas>();
		canvasCamera = canvas.worldCamera;
		distance = canvas.planeDistance;

		oldSize = new Vector2(Screen.width, Screen.height);
		oldCanvasSize = canvas.transform.lossyScale;

		completeUpdate();
	}
	
	protected void Update()
	{
		// hasChanged alone is not enough; the size comparison below filters frames where it is set
		// but nothing relevant changed.
		if(!canvas.transform.hasChanged)
			return;

		var size = new Vector2(Screen.width, Screen.height);
		var csize = canvas.transform.lossyScale;
		
		if(size == oldSize && csize == oldCanvasSize)
			return;

		oldCanvasSize = csize;
		oldSize = size;

		completeUpdate();
	}

	protected void completeUpdate()
	{
		var corners = new Vector3[4];
		rect.GetWorldCorners(corners);

		var c1 = corners[0];
		var c2 = new Vector3();

		// Takes the first corner whose y differs from corners[0], giving a vertical edge of the
		// rect.
		for(int i = 1; i < 4; i++)
		{
			if(corners[i].y != c1.y)
			{
				c2 = corners[i];
				break;
			}
		}

		c1.z += distance;
		c2.z += distance;
		
		// c1 is the lower corner, so this height is negative; the Abs in update removes the sign.
		rectHeight = (canvasCamera.WorldToScreenPoint(c1) - canvasCamera.WorldToScreenPoint(c2)).y;

		update();
	}

	protected void update()
	{
		// Example: fontSize 20, factor 1, rectHeight 400 and naturalSizeRect 200 give size 40.
		// naturalSizeRect must not be zero.
		text.fontSize = Mathf.Abs(fontSize * factor * rectHeight / naturalSizeRect);
	}
	
	public void resize(float f)
	{
		if(text == null)
			Start();
		
		// f 0 gives factor 1, f 1 gives resizeFactor; with 1.3, f 0.5 gives 1.15.
		factor = Mathf.Lerp(1, resizeFactor, f);
		update();
	}
}
