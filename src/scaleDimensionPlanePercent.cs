/*
 * Scales a plane once on wake to match the camera's view at the plane's depth, then disables
 * itself. Fit keeps the naturalSizeX:naturalSizeY proportions and uses the tighter of the two axis
 * ratios. Full sets x and z independently. When no camera is set, Camera.main is used.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class scaleDimensionPlanePercent: MonoBehaviour
{
	public enum ResizeMode{Fit, Full};
	public ResizeMode resizeMode;
	
	public Camera referenceCamera;
	
	public float naturalSizeX= 16;
	public float naturalSizeY= 9;
	public float resizePlane= 1;
	
	protected void Awake()
	{
		update();
	}
	
	protected void update()
	{
		if (referenceCamera == null)
		{
			referenceCamera= Camera.main;
		}
		
		// The scale is reset to one so the renderer bounds measure the unscaled mesh.
		transform.localScale= Vector3.one;
		// Both vectors are offsets from the camera: the plane's minimum bound corner and the
		// screen's bottom-left corner at the same depth. Their ratio gives the needed scale.
		Vector3 bound= GetComponent<Renderer>().bounds.min - referenceCamera.transform.position;
		Vector3 boundScreen= referenceCamera.ScreenToWorldPoint(new Vector3(0, 0, bound.z)) - referenceCamera.transform.position;
		
		switch (resizeMode)
		{
		case ResizeMode.Fit:
			bound.x *= naturalSizeX;
			bound.y *= naturalSizeY;
			// Taking the smaller ratio keeps the plane inside both dimensions; resizePlane then
			// scales the result further.
			float resize= -Mathf.Min(boundScreen.x / bound.x, boundScreen.y / bound.y);
			resize*= resizePlane;
			transform.localScale= new Vector3(resize * naturalSizeX, 1, resize * naturalSizeY);
			break;
		case ResizeMode.Full:
			float resizeX= -boundScreen.x / bound.x;
			float resizeY= -boundScreen.y / bound.y;
			transform.localScale= new Vector3(resizeX, 1, resizeY);
			break;
		}
		
		enabled= false;
	}
}
