/*
 * Fades a text component's color from startColor to endColor over duration seconds. It uses
 * TextMeshPro when present and the legacy TextMesh otherwise, then enables resizeText once the
 * fade finishes.
 */
using UnityEngine;
using System.Collections;

public class AnimateChangeColorTextMesh : MonoBehaviour
{
	public Color startColor;
	public Color endColor;
	public float duration;
	protected TextMesh textMesh;
	protected TMPro.TextMeshPro textMeshPro;
	
	protected void Awake()
	{
		textMeshPro = GetComponent<TMPro.TextMeshPro>();
		if(textMeshPro == null)
			textMesh = GetComponent<TextMesh>();
	}

	public void doChange()
	{
		// Restarting stops any fade in progress, so two coroutines never set the color at once.
		StopAllCoroutines();
		StartCoroutine(changeCoroutine());
	}
	
	protected IEnumerator changeCoroutine()
	{
		var startTime = Time.time;
		var t = 0f;
		if(textMeshPro != null)
			textMeshPro.color = startColor;
		else
			textMesh.color = startColor;
		// Clamping makes t reach exactly 1f, so this equality test ends the loop after the final
		// endColor frame.
		while(t != 1f)
		{
			t = Mathf.Clamp((Time.time-startTime)/duration, 0f, 1f);
			var color = Color.Lerp(startColor, endColor, t);
			if(textMeshPro != null)
				textMeshPro.color = color;
			else
				textMesh.color = color;
			yield return false;
		}
		GetComponent<resizeText>().enabled = true;
	}
}
