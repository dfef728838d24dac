using UnityEngine;

/// <summary>
/// Puts texture on the renderers, or on the material found by materialReference, at the next
/// frame, then disables itself; enable it again after changing texture to apply the new one.
/// </summary>
public class CharacterSetTexture : MonoBehaviour
{
	public Texture texture;
	public Renderer[] renderers = new Renderer[0];
	public CharacterMaterialReferenceFromInstance materialReference;

	protected void Update ()
	{
		if (materialReference != null) {
			var material = materialReference.material;
			// Keeps trying each frame until the referenced model has been spawned.
			if (material == null) {
				return;
			}
			material.mainTexture = texture;
		}
		foreach (var renderer in renderers) {
			renderer.material.mainTexture = texture;
		}
		enabled = false;
	}
}
