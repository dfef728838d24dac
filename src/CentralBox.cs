using UnityEngine;

// classe che una porzione del gui centrale alla porzione richiesta
[RequireComponent (typeof(GUITexture))]
public class CentralBox : MonoBehaviour {
	
	/// <summary>
	/// Left empty; the GUITexture requirement is all this component adds.
	/// </summary>
	public void OnEnable() {
	}
}
