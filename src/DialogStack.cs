using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// stack di dialoghi
public class DialogStack : MonoBehaviour {
	// dialoghi correnti
	protected Queue<Dialog> queue = new Queue<Dialog>();
	
	// aggiunte un dialogo, se necessario fa partire la transzione
	public void addDialog(Dialog dialog) {
		// Dialogs are shown one at a time in arrival order; only the first one added to an empty
		// queue starts immediately.
		queue.Enqueue(dialog);
		dialog.dialogStack = this;
		if (queue.Count == 1) {
			dialog.start();
		}
	}
	
	// rimuove un dialogo, a fine azione
	public void removeDialog() {
		// Expects to be called by the dialog at the front, once its close finishes; on an empty
		// queue Dequeue throws.
		queue.Dequeue();
		if (queue.Count > 0) {
			queue.Peek().start();
		}
	}
}
