using UnityEngine;

/// <summary>
/// Sits on a SlotPositioning and records the catalogue object placed in that slot; the
/// ObjectOwnerCollection above it saves and restores the placement.
/// </summary>
public class ObjectOwner : MonoBehaviour
{
	[HideInInspector]
	public ObjectViewerInfo owned;
}
