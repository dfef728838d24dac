/*
 * Sequence step that enables the back button's input and permits it during the tutorial.
 */
using UnityEngine;
using System.Collections;

public class SequencePermitBackButton : SequenceAction {
	public BackButton button;

	public override IEnumerator act (SwapScene scene)
	{
		button.GetComponent<InputObject> ().enabled = true;
		button.permitInTutorial = true;
		yield break;
	}
}
