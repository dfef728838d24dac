/*
 * On click, loads buggyScene through the scene's manager only when the objective allows another
 * run; otherwise it shows the optional text box.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(MyButton))]
public class ButtonBuggy : MonoBehaviour
{
	public TextBoxShower box;
	public string buggyScene;
	public ObjectiveBuggy objective;

	protected void clickAction(){
		if(!objective.canRun){
			if(box!=null){
				box.show();
			}
			return;
		}
		SwapScene.GetScene(transform).manager.loadScene(buggyScene);
	}
}
