using UnityEngine;

/// <summary>
/// Shows or hides the diaper renderers of the baby, for example while it is in the bath.
/// </summary>
public class DiaperHide : MonoBehaviour
{
	public Renderer[] renderers;

	public void showDiaper(bool show)
	{
		foreach(Renderer r in renderers)
		{
			r.enabled = show;
		}
	}
}
