/*
 * Rescales the GUITexture's pixel inset once on wake, from a base resolution to the current screen
 * size.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GuiTextureScale : MonoBehaviour
{
	public float baseWidth = 800;
	public float baseHeight = 600;
	public bool fixedRatio = true;

	private void Awake () 
	{
		float widthScale = Screen.width / baseWidth;
		float heightScale = Screen.height / baseHeight;
		float defaultScale = widthScale;

		GUITexture gui = GetComponent<GUITexture>();
		Rect pos = gui.pixelInset;
		
		// With fixedRatio, x and width also use the height scale, keeping the aspect; at 1600x900
		// from 800x600 the scales are 2 and 1.5, so a 100-wide inset becomes 150, not 200.
		if (fixedRatio)
			defaultScale= heightScale;
		
		pos.x = Mathf.Round(pos.x * defaultScale);
		pos.y = Mathf.Round(pos.y * heightScale);
		pos.width = Mathf.Round(pos.width * defaultScale);
		pos.height = Mathf.Round(pos.height * heightScale);
		
		gui.pixelInset = pos;
	}
}
