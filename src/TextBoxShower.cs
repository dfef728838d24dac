/*
 * Shows and hides a modal text box with selectable options, and registers it on the back stack.
 * The static inShow flag makes show do nothing while any box is up. While shown, the box's own
 * inputs and the option inputs go to the input stack's disableInputs, and an attached BuggyMover
 * is paused. Hiding either re-enables all inputs or hands nextInputs over once.
 */
using UnityEngine;

public class TextBoxShower : MonoBehaviour, IBackStack,TouchGesture.ITouchGesture {
	public GUITexture gui;
	public Renderer text;
	public InputObject input;
	public SelectableText[] texts;
	protected static bool inShow = false;
	public BuggyMover buggyMover;
	[HideInInspector]
	public InputObject[] nextInputs;
	
	public bool blockForSync = true;
	protected InputStack inputStack;
	protected BackStack backStack;
	void TouchGesture.ITouchGesture.act (){		
		// A touch is routed through the back stack rather than hiding the box directly.
		backStack.goBack(this);	
	}
	
	bool IBackStack.back(){
		 setup(false);
		 return true;
	}
	
	public static void resetAll(){
		// Clears the shared flag so that show works again.
		inShow = false;
	}	
	
	protected virtual void setup(bool enable){
		inShow = enable;
		gui.enabled = enable;
		text.enabled = enable;
		input.enabled = enable;
		if(inputStack == null){
			inputStack = SwapScene.GetScene(transform).inputStack;
		}

		var inputs = new System.Collections.Generic.List<InputObject>();
		foreach(var t in texts){
			var inp = t.GetComponent<InputObject>();
			inp.enabled = enable;
			inputs.Add(inp);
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
	public void show(){
		if(inShow) return;
		if(backStack == null){
			backStack = BackStack.getBackStack();
		}
		// With blockForSync off, the box is not pushed onto the back stack, and the stack's own
		// blockForSync is set instead.
		if(blockForSync){
			backStack.addToStack(this);
		}
		else{
			backStack.blockForSync = true;
		}
		setup (true);
	}
}
