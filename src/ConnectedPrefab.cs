using UnityEngine;

/// <summary>
/// Links a catalogue entry to the prefab under Resources that holds the real object. prefabName is
/// its Resources path; baseName, when not empty, is the base of the preview path instead
/// (ObjectViewerShower).
/// </summary>
public class ConnectedPrefab : MonoBehaviour
{
	public string prefabName = "";
	public string baseName = "";

	/// <summary>
	/// A new instance on each call, which the caller parents, activates and later destroys. An empty
	/// prefabName loads the prefab named like this object, the name SlotPositioning then caches.
	/// </summary>
	public GameObject getPrefab()
	{
		return (GameObject) Instantiate(Resources.Load(prefabName == string.Empty ? name : prefabName));
	}
}
