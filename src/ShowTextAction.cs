using UnityEngine;

/// <summary>
/// Menu entry that opens a full-screen text page (terms, credits) when selected; the page's
/// GoBackShowText closes it with goBack. While the page is open only its inputs work, and the
/// inputs that were exclusive before are restored afterwards.
/// </summary>
public class ShowTextAction : MonoBehaviour {
	public GameObject page;
	public InputObject[] pageInputs;

	protected InputStack inputStack;
	protected InputObject[] backInputs;

	protected void ActionSelected() {
		if (page.activeSelf) {
			return;
		}
		inputStack = SwapScene.GetScene(transform).inputStack;
		backInputs = inputStack.exclusiveMode ? inputStack.exclusiveObjects.ToArray() : new InputObject[0];
		page.SetActive(true);
		inputStack.disableInputs(pageInputs);
	}

	public void goBack() {
		page.SetActive(false);
		if (backInputs.Length == 0) {
			inputStack.enableInputs();
		} else {
			inputStack.disableInputs(backInputs);
		}
	}
}
