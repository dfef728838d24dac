using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// dialogo, simile ad un popup ma piazzabile nella scena
[RequireComponent (typeof(GUITexture))]
public class Dialog : MonoBehaviour {
	// renderer da abilitare
	public Renderer[] renderers;
	// script da abilitare
	public MonoBehaviour[] behaviours;
	// input da cui prerdere in stack
	public InputObject[] inputs;
	// tempo di transizione, sia in apertura che in chiusura
	public float transitionTime = 1f;
	// meshes da aggiornare dopo l'inizializzazione
	public TextMesh[] meshes;
	
	// t corrente
	protected float t;
	// stack da aggiornare
	protected InputStack inputStack;
	// stack di dialoghi
	[HideInInspector]
	public DialogStack dialogStack;
	
	// inizializza la transizione
	public void start() {
		// Stopping first keeps an opening and a closing transition from running at once over the
		// same t.
		StopAllCoroutines();
		StartCoroutine(swap (true));
	}
	
	// stop la transizione
	public void stop() {
		StopAllCoroutines();
		StartCoroutine(swap (false));
	}
	
	// coroutine di transizione
	protected IEnumerator swap (bool starting) {
		if (inputStack == null) {
			// The input stack is looked up lazily from the scene that owns this transform.
			inputStack = SwapScene.GetScene(transform).inputStack;
		}
		if (starting) {
			foreach (MonoBehaviour behaviour in behaviours) {
				behaviour.enabled = true;
			}
			// While the dialog is shown, only its own inputs stay active.
			inputStack.disableInputs(inputs, true);
		} else {
			// Closing passes null so the stack gets no list of inputs to keep.
			inputStack.disableInputs((List<InputObject>)null, true);
		}
		while (true) {
			// t moves by 1 per transitionTime seconds in either direction.
			float delta = Time.deltaTime/transitionTime;
			bool end = false;
			if (starting) {
				t += delta;
				if (t > 1) {
					t = 1;
					end = false;
				}
			} else {
				t -= delta;
				if (t < 0) {
					t = 0;
					end = true;
				}
			}
			foreach (Renderer r in renderers) {
				Color c = r.material.color;
				// Alpha tops out at half: t = 1 gives 0.5.
				c.a = t/2;
				r.material.color = c;
			}
			if (end) {
				break;
			}
			yield return null;
		}
		if (!starting) {
			foreach (MonoBehaviour behaviour in behaviours) {
				behaviour.enabled = false;
			}
			// Inputs and the next queued dialog are released only after the fade-out reaches 0.
			inputStack.enableInputs();
			dialogStack.removeDialog();
		}
	}
}
