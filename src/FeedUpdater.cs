using UnityEngine;

// aggiorna l'immagine di un bottone in base alla progressione di un obiettivo
[RequireComponent(typeof(MyButton), typeof(GUITexture), typeof(ProgressiveTexture))]
public class FeedUpdater : MonoBehaviour {
	// obiettivo da monitorare
	public ObjectiveFeed objective;
	// texture da mostrare a progressione completa
	public Texture2D lastTexture;
	// info da aggiornare al completamento
	public GUIInfo guiInfo;
	// progressione forzata, se non negativa
	public float progression = -1f;
	
		// bottone da aggiornare
	protected MyButton button;
		// texture progressiva
	protected ProgressiveTexture progressive;
		// indica se l'ultima progressione era completa
	protected bool lastProgressiveEnded;
	
	protected void Awake() {
		button = GetComponent<MyButton>();
		progressive = GetComponent<ProgressiveTexture>();
	}
	
	protected void Update() {
		// A non-negative forced progression overrides the objective's own value.
		float factor = progression >= 0 ? progression : objective.progression;
		if (!objective.shouldBeCurrent()) {
			// Objectives that should not be current always show as empty.
			factor = 0;
		}
		progressive.factor = factor;
		bool ended = progressive.ended;
		bool changed = progressive.changed;
		// Reaching 1 forces a redraw with the final texture once, even if the progressive texture
		// reported no change.
		if (!lastProgressiveEnded && factor >= 1) {
			changed = true;
			ended = true;
		}
		// Remembered so the completion swap and guiInfo.change happen only on the transition to 1.
		lastProgressiveEnded = factor >= 1;
		if (changed) {
			Texture2D texture = progressive.texture;
			if (ended) {
				texture = lastTexture;
				if (guiInfo != null) {
					guiInfo.change();
				}
			}
			button.pressedImage = texture;
			button.GetComponent<GUITexture>().texture = texture;
			// Clears the flag so the same texture is not reassigned every frame.
			progressive.changed = false;
		}
	}
}
