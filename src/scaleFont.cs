/*
 * On wake, treats the GUIText font size as designed for a screen of baseSize pixels and rescales
 * it to the screen's width, height, smaller side or larger side.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GUIText))]
public class scaleFont : MonoBehaviour 
{
	public enum Direction{Width= 0, Height= 1, Minimum= 2, Maximum= 3}
	public Direction direction= Direction.Height;
	public float baseSize = 480;

	private void Awake () 
	{
		// Size 24 with base 480 gives 0.05, so a 1080-pixel height yields 54.
		float scale = GetComponent<GUIText>().fontSize / baseSize;
		
		switch (direction)
		{
			case Direction.Width:
				GetComponent<GUIText>().fontSize = (int)Mathf.Round(scale * Screen.width);
				break;
			case Direction.Height:
				GetComponent<GUIText>().fontSize = (int)Mathf.Round(scale * Screen.height);
				break;
			case Direction.Minimum:
				GetComponent<GUIText> ().fontSize= (int)Mathf.Round (scale * Mathf.Min (Screen.width, Screen.height));
				break;
			// Maximum, and any other value, uses the larger side.
			default:
				GetComponent<GUIText> ().fontSize= (int)Mathf.Round (scale * Mathf.Max (Screen.width, Screen.height));
				break;
		}
	}
}
