using UnityEngine;

/// <summary>
/// Material of the renderer named targetName inside the model spawned by instance; it is looked
/// up on each read because the instance is rebuilt when the model changes.
/// </summary>
public class CharacterMaterialReferenceFromInstance : MonoBehaviour
{
	public CharacterAddInstance instance;
	public string targetName;

	/// <summary>
	/// Null until the instance has spawned its model.
	/// </summary>
	public Material material {
		get {
			if (instance == null || instance.instance == null) {
				return null;
			}
			foreach (var renderer in instance.instance.GetComponentsInChildren<Renderer>(true)) {
				if (renderer.name == targetName) {
					return renderer.material;
				}
			}
			return null;
		}
	}
}
