using UnityEngine;
using TMPro;

// componente che matcha un certo valore ad una certa condizione, e, se matcha, aggiunge un valore di testo a tempo di gioco (facoltativamente)
public class ExtraText : MonoBehaviour {
	// condizioni da matchare
	public InfoBoolValue matchCondition;
	// matha
	public bool matched { get; protected set; }
	// testi da aggiornare ad ogni update dei valori
	public InfoValue[] values;
	// parametri dei valori da aggiornare
	public string[] parameters;
	// renderer da disabilitare in alternativa (e viceversa)
	public Renderer[] renderers;
	// textmesh
	public TextMeshPro[] textMeshesPro;
	// syncronizer da aggiornare
	public SyncronizeOverText syncronizer;
	
		// informazioni correnti
	protected ObjectViewerInfo currentInfo;
	
	/// <summary>
	/// Objects are shown only when the last match succeeded and activation is requested;
	/// deactivating hides them regardless.
	/// </summary>
	public void activate(bool doActive) {
		if (doActive) {
			update();
			// Asks every child holding a setupOverlayText handler to refresh after the values were
			// pushed.
			BroadcastMessage("setupOverlayText", null, SendMessageOptions.DontRequireReceiver);
		}
		foreach (Renderer r in renderers) {
			r.gameObject.SetActive(matched && doActive);
		}
		foreach (TextMeshPro tm in textMeshesPro) {
			tm.gameObject.SetActive(matched && doActive);
		}
		if (syncronizer != null) {
			syncronizer.update();
		}
	}
	
	public bool match(ObjectViewerInfo info) {
		currentInfo = info;
		// With no condition every info matches.
		matched = matchCondition == null ? true : matchCondition.computeValue(info);
		activate(true);
		return matched;
	}
	
	// aggiorna i parametri
	public void update () {
		// Extra values or parameters beyond the shorter array are ignored.
		for (int i = 0; i < Mathf.Min(values.Length, parameters.Length); i++) {
			// Each value is computed against the info from the last match call, which may still be
			// null before any match.
			InternationalizationNamedParameter.setupValue(parameters[i], values[i].computeValue(currentInfo).ToString());
		}
		if (syncronizer != null) {
			syncronizer.update();
		}
	}
}
