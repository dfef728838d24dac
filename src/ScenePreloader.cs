/*
 * On fade-in, picks scenes, or continueScenes when that list is non-empty and the saved game data
 * has withAccount set, and passes each name to the manager's preLoadScene; with no manager,
 * nothing is passed.
 */
using UnityEngine;
using System.Collections;

public class ScenePreloader : SwapSceneAction {
	public string[] scenes;
	public string[] continueScenes;
	public string game = "game";
	
	protected override IEnumerator fadeIn() {
		string[] toLoad = scenes;
		if (continueScenes.Length > 0) {
			GameData gameData = SwapScene.GetScene(transform).data[game].data as GameData;
			bool continuing = gameData.withAccount;
			if (continuing) {
				toLoad = continueScenes;
			}
		}
		if (swapScene.manager != null) {
			foreach (string scene in toLoad) {
				swapScene.manager.preLoadScene(scene);
			}
		}
		yield return null;
	}
}
