/*
 * On fade-in, waits time seconds and then has the manager load sceneName, or continueSceneName
 * when it is set and saved game data has withAccount. If socialSceneName is set and the social
 * data has not yet recorded showing the connection, it waits for the social service, records the
 * flag, and loads socialSceneName instead when not connected.
 */
using UnityEngine;
using System.Collections;

public class SwapSceneAfterTime : SwapSceneAction {
	public string sceneName;
	public string continueSceneName;
	public float time = 4; 
	public string game = "game";
	public string social = "social";
	public string socialSceneName = string.Empty;

	protected override IEnumerator fadeIn() {
		string scene = sceneName;
		if (continueSceneName != string.Empty) {
			GameData gameData = SwapScene.GetScene(transform).data[game].data as GameData;
			bool continuing = gameData.withAccount ;
			if (continuing) {
				scene = continueSceneName;
			}
		}

		float firstTime = Time.time;
		do {
			// Each non-null yield waits one frame, so this action's level lasts about time
			// seconds.
			yield return 1;
		} while (Time.time - firstTime < time);

		if (!string.IsNullOrEmpty(socialSceneName)) {
			Social.SocialData socialData = SwapScene.GetScene(transform).data[social].data as Social.SocialData;
			if (!socialData.showedConnection) {
				while (!Social.instance.isInited()) {
					yield return null;
				}
				socialData.showedConnection = true;
				socialData.change();
				if (!Social.instance.isConnected()) {
					scene = socialSceneName;
				}
			}
		}

		if (swapScene.manager != null) {
			swapScene.manager.loadScene(scene);
		}
	}
}
