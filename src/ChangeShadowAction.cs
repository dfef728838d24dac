/*
 * Shows a shadows on/off button as enabled when the stored setting matches its own value, and
 * applies that value through the scene manager when chosen.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class ChangeShadowAction : MonoBehaviour
{
	public bool shadows;

	public string gameDataString = "game";
	
	protected SelectableText selectableText;
	protected SwapScene scene;

	protected void Start()
	{
		scene = SwapScene.GetScene(transform);

		selectableText = GetComponent<SelectableText>();
		
		var game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
		selectableText.enable(game.withShadows == shadows, true, -1, false);
	}

	protected void ActionSelected()
	{
		// No manager in the scene means the choice is ignored.
		var manager = SwapScene.GetScene(transform).manager;
		if (manager != null) {
			manager.setupShadows(shadows);
		}
	}
}
