using UnityEngine;

/// <summary>
/// Root of a menu of SelectableText entries; activeText is the entry active at this level, and an
/// entry that changes its state clears it.
/// </summary>
public class TopLevelGUI : MonoBehaviour {
	[HideInInspector]
	public SelectableText activeText;
}
