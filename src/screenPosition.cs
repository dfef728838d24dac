/*
 * Places the object at a world point built from screen coordinates relative to the camera size. It
 * does this on wake, on each enable, and every frame while continueUpdate is set. x and y are
 * fractions of the camera height, or of its width for x when positionOnlyWithHeight is off, plus
 * swipe and centering offsets. z is the depth given to ScreenToWorldPoint. After each placement,
 * generateRectMessage is sent to the object's components.
 */
using UnityEngine;
using UnityEngine.UI;

public class screenPosition: MonoBehaviour
{
	public Camera referenceCamera;
	
	public float x;
	public float y;
	public float z;
	public Vector3 deltaPoint;
	
	public float lateralSwipe;
	public float verticalSwipe;
	
	public bool continueUpdate;
	
	public bool centerHorizontal;
	public bool centerVertical;
	public float centerHorizontalFactor= 0.5f;
	public float centerVerticalFactor= 0.5f;
	public bool correctionAvoided;
	
	public bool positionOnlyWithHeight= true;
	
	protected void Awake()
	{
		setup();
	}
	
	protected void OnEnable()
	{
		setup();
	}
	
	protected void setup()
	{
		Vector3 screenPoint= new Vector3(x, y, z);

		if (positionOnlyWithHeight)
		{
			// On a 1920x1080 camera, x of 0.5 gives 540 pixels here, before 1920 times
			// lateralSwipe is added.
			screenPoint.x*= referenceCamera.pixelHeight;
		}
		else
		{
			screenPoint.x*= referenceCamera.pixelWidth;
		}
		screenPoint.y*= referenceCamera.pixelHeight;
		
		screenPoint.x+= referenceCamera.pixelWidth * lateralSwipe;
		screenPoint.y+= referenceCamera.pixelHeight * verticalSwipe;
		
		if (centerHorizontal)
		{
			screenPoint.x+= referenceCamera.pixelWidth * centerHorizontalFactor;
		}
		if (centerVertical)
		{
			screenPoint.y+= referenceCamera.pixelHeight * centerVerticalFactor;
		}
		
		// With correctionAvoided, deltaPoint x and y are raw pixels; otherwise they are fractions
		// of the camera size.
		int rPW= correctionAvoided ? 1 : referenceCamera.pixelWidth;
		int rPH= correctionAvoided ? 1 : referenceCamera.pixelHeight;
		Vector3 newDeltaPoint= new Vector3(deltaPoint.x * rPW, deltaPoint.y * rPH, deltaPoint.z);
		
		transform.position = referenceCamera.ScreenToWorldPoint(screenPoint + newDeltaPoint);
		
		// Update stays off unless continueUpdate is set, so a one-off placement costs nothing in
		// later frames.
		enabled= continueUpdate;
		
		SendMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Update()
	{
		setup();
		enabled= continueUpdate;
	}
	
	/// <summary>
	/// Replaces both swipe offsets and repositions at once; the vertical offset resets to 0 when
	/// omitted.
	/// </summary>
	public void changeLateralSwipe(float h, float v= 0)
	{
		lateralSwipe= h;
		verticalSwipe= v;
		setup();
	}
}
