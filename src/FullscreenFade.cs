/*
 * Darkens the screen by tinting a plane's shared material from clear to black by factor. The
 * camera is enabled only while factor is non-zero, and Awake reapplies the stored value.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class FullscreenFade : MonoBehaviour
{
	[SerializeField]
	protected float currentFactor = 0f;
	
	public Renderer plane;
	
	public float factor
	{
		get
		{
			return currentFactor;
		}
		
		set
		{
			plane.sharedMaterial.color = Color.Lerp(Color.clear, Color.black, value);
			currentFactor = value;
			GetComponent<Camera>().enabled = (currentFactor != 0);
		}
	}
	
	protected void Awake()
	{
		factor = currentFactor;
	}
}
