/*
 * A text box variant that shows its frame at once but brings up the options only after waitTime
 * seconds. No option input is enabled during the wait.
 */
using UnityEngine;
using System.Collections;

public class TextBoxShowerSync : TextBoxShower {
	public float waitTime = 2;
		
	protected override void setup (bool enable){
		// Started by name so that a hide stops a show still waiting to bring up the options.
		StopCoroutine("setupCoroutine");
		StartCoroutine("setupCoroutine", enable);
	}
	
	protected IEnumerator setupCoroutine(bool enable){
		inShow = enable;
		gui.enabled = enable;
		text.enabled = enable;
		input.enabled = enable;
		if(inputStack == null){
			inputStack = SwapScene.GetScene(transform).inputStack;
		}
		// Options are hidden first on both show and hide, so on a show they appear only after the
		// wait.
		foreach(var t in texts){
			t.GetComponent<InputObject>().enabled = false;
			t.GetComponent<Renderer>().enabled = false;
		}
		inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null);
		// Only a show waits. A hide goes straight on to restore the inputs.
		if(enable) yield return new WaitForSeconds(waitTime);
		var inputs = new System.Collections.Generic.List<InputObject>();
		foreach(var t in texts){
			var i = t.GetComponent<InputObject>();
			i.enabled = enable;
			inputs.Add(i);
			t.GetComponent<Renderer>().enabled = enable;
		}
		inputs.Add(input);
		if(enable){
			inputStack.disableInputs(inputs.ToArray());
		}
		else if(nextInputs.Length == 0){
			inputStack.enableInputs();
		}
		else{
			inputStack.disableInputs(nextInputs);
			nextInputs = new InputObject[0];
		}
		if(buggyMover != null){
			buggyMover.pause = enable;
		}
	}
}
