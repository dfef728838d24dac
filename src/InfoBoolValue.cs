using UnityEngine;

/// <summary>
/// A condition on a catalogue object; ExtraText shows its texts only for objects that meet it.
/// </summary>
public abstract class InfoBoolValue : MonoBehaviour {
	public abstract bool computeValue(ObjectViewerInfo info);
}
