using UnityEngine;

// base class for the font formatter, so that we can change it during run time
public abstract class FontFormatterBase : MonoBehaviour {
	// aggiungi freccia?
	public bool addArrow;
	/// <summary>
	/// Setting this replaces the displayed text; subclasses may append the arrow.
	/// </summary>
	public abstract string rawText { get; set; }
	/// <summary>
	/// Index chosen by subclasses to pick the arrow material or sprite.
	/// </summary>
	public int arrowNumber = 1;
	
	// colore del testo
	public virtual Color textColor {
		get {
			return Color.black;
		}
		set {
		}
	}
	
	public virtual void changeArrowMaterial() {
		
	}
	
	public virtual void showAll() {
		
	}
}
