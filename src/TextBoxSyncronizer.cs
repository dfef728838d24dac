using UnityEngine;

/// <summary>
/// Brings the texts of a text box up to date when an option they show is selected: each
/// SyncronizeText under it gets refresh and each SyncronizeOverText is updated again.
/// </summary>
public class TextBoxSyncronizer : MonoBehaviour {
	public void syncronize() {
		BroadcastMessage("refresh", SendMessageOptions.DontRequireReceiver);
		foreach (SyncronizeOverText s in GetComponentsInChildren<SyncronizeOverText>()) {
			s.update();
		}
	}
}
