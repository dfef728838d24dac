/*
 * Checks a DataSync every frame. On a conflict, unless blocked, it shows the sync text box and
 * blocks the back stack and inputs. It then waits until running is cleared before unblocking the
 * back stack.
 */
using UnityEngine;
using System.Collections;

public class TextBoxShowerSyncronizer : MonoBehaviour {
	public TextBoxShowerSync box;
	[HideInInspector]
	public bool blocked;
	[HideInInspector]
	public bool running = false;
	protected DataSync dataSync;
	protected SwapScene scene;
	protected void Awake(){
		dataSync = FindObjectOfType(typeof(DataSync)) as DataSync;
		scene = SwapScene.GetScene(transform);
		
	}
	protected IEnumerator Start(){
		// Without a DataSync in the scene, the watching loop never starts.
		if(dataSync == null){
			yield break;
		}
		while(true){
			if(dataSync.conflicting && !blocked){
				scene.backStack.blockForSync = true;
				box.show();
				running = true;
				scene.inputStack.disableInputs((System.Collections.Generic.List<InputObject>) null);
				// Nothing in this class clears running. The loop rechecks it once per frame.
				do{
					yield return null;
				}while(running);
				scene.backStack.blockForSync = false;
			}
			yield return null;
		}
	}

}
