/*
 * Exposes a renderer list and a castShadows method taking a shadow flag.
 */
using UnityEngine;

public class ChangeShadows : MonoBehaviour
{
	public Renderer[] renderers;

	public void castShadows(bool shadows)
	{
	}
}
