/*
 * Starts the color change on every listed changer at once.
 */
using UnityEngine;

public class AnimateChangeColorTextMeshPropagator : MonoBehaviour
{
	public AnimateChangeColorTextMesh[] changers;
	
	public void doChange()
	{
		foreach(var changer in changers)
			changer.doChange();
	}
}
