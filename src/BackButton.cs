/*
 * On click, goes back through the shared back stack, blocked during tutorials unless
 * permitInTutorial is set.
 */
using UnityEngine;

[RequireComponent(typeof(MyButton))]
public class BackButton : MonoBehaviour
{
    protected BackStack backStack;
    public bool permitInTutorial;
    protected GameData gameData;
	public string gameDataString = "game";
	
	protected void Start()
	{
		backStack = BackStack.getBackStack();
	}
	
	protected void ButtonClicked()
	{
		if (gameData == null)
			gameData = SwapScene.GetScene (transform).data [gameDataString].data as GameData;
		// In tutorial mode a permitted button works once, then disables its input and its
		// permission.
		if (gameData.withTutorial)
		{
			if (!permitInTutorial)
				return;
			var inputObject = GetComponent<InputObject>();
			inputObject.enabled = false;
			permitInTutorial = false;
		}
		
		backStack.goBack();
	}
}
