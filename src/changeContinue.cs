using UnityEngine;

/// <summary>
/// The continue entry of a menu, whose function depends on the saved account: selectFunction turns
/// on the behaviours for the current state (for example a LoadScene to the room with an account,
/// a LoadScene to the nursery without) and turns off the others.
/// </summary>
public class changeContinue : MonoBehaviour {
	public MonoBehaviour[] withAccount;
	public MonoBehaviour[] withoutAccount;
	public string gameDataString = "game";

	protected void Start() {
		selectFunction();
	}

	/// <summary>
	/// Called again after the account changes, such as after erasing it or loading a save.
	/// </summary>
	public void selectFunction() {
		GameData game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
		foreach (MonoBehaviour m in withAccount) {
			m.enabled = game.withAccount;
		}
		foreach (MonoBehaviour m in withoutAccount) {
			m.enabled = !game.withAccount;
		}
	}
}
