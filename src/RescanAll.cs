/*
 * On the instantiated or deleted message, rescans the input stack, taken from the current scene if
 * unset, and every listed drop area.
 */
using UnityEngine;

public class RescanAll : MonoBehaviour {
	public InputStack input;
	public DropArea[] areas;
	
	protected void instantiated(){
		if(input == null){
			input = SwapScene.GetScene(null).inputStack;
		}
		input.rescan(false);
		foreach(DropArea area in areas)
			area.rescan();
		
	}
	
	protected void deleted(){
		instantiated();
	}
}
