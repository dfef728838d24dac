using UnityEngine;

// questo oggetto imposta la posizione nuova in pixel di un bottone rispetto ad un bottone in coordinate di mondo
public class ButtonPositioningReference : MonoBehaviour {
	// bottone da riferire
	public Transform reference;
	// camera da utilizzare per la conversione
	public Camera referenceCamera;
	public MyButton button { get; protected set; }
	
	/// <summary>
	/// Falls back to the main camera when none is assigned in the inspector.
	/// </summary>
	protected void Awake() {
		button = GetComponent<MyButton>();
		if (referenceCamera == null) {
			referenceCamera = Camera.main;
		}
	}
	
	public void setup () {
		// Converts the world point to screen pixels; z (the depth) is dropped by the pixel
		// position.
		button.position = referenceCamera.WorldToScreenPoint(reference.position);
	}
}
