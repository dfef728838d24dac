using UnityEngine;

/// <summary>
/// A value computed from a catalogue object; ExtraText puts its ToString() into a text parameter.
/// </summary>
public abstract class InfoValue : MonoBehaviour {
	public abstract object computeValue(ObjectViewerInfo info);
}
