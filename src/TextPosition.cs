/*
 * On wake, scales the formatter's maxWidth by screen height over baseHeight; a 1600-pixel-tall
 * screen doubles it.
 */
using UnityEngine;

[RequireComponent(typeof(FontBreakFormatter))]
public class TextPosition : MonoBehaviour
{
	public float baseHeight = 800;

	private void Awake () 
	{
		FontBreakFormatter formatter = GetComponent<FontBreakFormatter>();
		formatter.maxWidth *= Screen.height / baseHeight;
	}
}
