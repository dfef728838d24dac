using UnityEngine;

// componente che posiziona una bottone vicino ad un secondo bottone
public class ButtonPositioning : MonoBehaviour {
	// bottone a cui riferirsi
	public MyButton reference;
	// se attivare nello start
	public bool enableInStart = false;
	// al disabling, copia la posizione su un'altro transform
	public Transform copyPositionOnDisabling;
	// posizione assoluta o relativa in coordinate pixel
	public bool directPosition = false;
	// dimensioni relative del bottone (tipicamente 0 o 1)
	public float selfSize = .5f;
	// dimensioni relative del reference (tipicamente 0 o 1)
	public float refSize = .5f;
	// dimensioni relative del gap (tipicamente 1 o .5)
	public float interSize = 1f;
	// moltiplicatore sulla dimensione totale
	public float multiplier = 1f;
	
		// proprio
	protected MyButton button;
		// posizione del bottone corrispondente
	protected Vector2 refPosition;
		// dimensioni del bottone corrispondente
	protected Rect iconSize;
		// inter space
	protected float iconInterSpace;
	protected float exp = 1f;
	
	// start
	protected void Start() {
		// setup runs here only when enableInStart is set; otherwise a caller must call setup
		// before expansion can move anything.
		if (enableInStart) {
			setup();
			// Lets any parent holding a resendGuiSetup handler react to the position just
			// captured; no receiver is required.
			SendMessageUpwards("resendGuiSetup", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Leaves the target transform at the last position this object had, so something else can take
	/// its place.
	/// </summary>
	protected void OnDisable() {
		if (copyPositionOnDisabling) {
			copyPositionOnDisabling.position = transform.position;
		}
	}
	
	/// <summary>
	/// Caches the reference position and size once; later moves of the reference are not followed
	/// until setup is called again.
	/// </summary>
	public void setup () {
		button = GetComponent<MyButton>();
		if (directPosition) {
			// directPosition works in transform (world) coordinates, otherwise in the button's own
			// pixel position.
			refPosition = reference.transform.position;
		} else {
			refPosition = reference.position;
		}
		iconSize = reference.size;
	}
	
	// ridimensione l'inter space cambiando la posizione
	protected void resizeIconInterSpace(float space) {
		// Repositions at once with the last expansion factor, so a new gap shows without waiting
		// for another expansion call.
		iconInterSpace = space;
		expansion(exp);
	}
	
	// espande il bottone fino al raggiungimento della sua posizione finale (per esempio, per gli animali)
	public void expansion(float expansion) {
		// The factor is kept even before setup, so a later resize reuses it.
		exp = expansion;
		if (button == null) {
			return;
		}
		// Example: selfSize .5, width 100, refSize .5, ref width 80, interSize 1, gap 10 gives
		// 50+40+10 = 100 pixels to the right.
		float posOffset = selfSize*button.size.width+refSize*iconSize.width+interSize*iconInterSpace;
		
		posOffset *= multiplier;
		if (directPosition) {
			// expansion 0 puts the button on the reference and 1 at the full offset; values
			// outside 0..1 are clamped by Lerp.
			transform.position = Vector2.Lerp(refPosition, refPosition+Vector2.right*posOffset, expansion);
		} else {
			button.position = Vector2.Lerp(refPosition, refPosition+Vector2.right*posOffset, expansion);
		}
	}
}
