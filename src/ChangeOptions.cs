/*
 * Handles one options button whose public flags choose its effects: music, auto sync, account
 * erase, purchase restore, load or save, going back, and connecting or disconnecting Facebook.
 * Load and save subscribe to the DataSync loaded or saved event in Start and unsubscribe in
 * OnDestroy. While they run, the waiter shows and input is disabled; actionComplete or endRetrieve
 * ends the wait. ActionSelected always saves the game data and refreshes the button.
 */
using UnityEngine;

public class ChangeOptions : MonoBehaviour
{
	public SwapScene scene;

	public bool changeMusic;
	public bool music;
	public bool eraseAccount;
	public bool restorePurchases;
	public bool changeSync;
	public bool sync;
	public bool load;
	public bool save;

	public bool changeFacebook;
	public bool connectFacebook;

	public changeContinue change;
	public TextBoxShower retrieveBox;

	public TextBoxShower goBackBox;

	public changeContinue continueButton;

	public string gameDataString = "game";
	public string objectsDataString = "objects";

	protected GameData game;
	protected ObjectsData objectsData;
	
	protected SelectableText selectableText;

	protected DataSync dataSync;

	protected void Start()
	{
		game = scene.data[gameDataString].data as GameData;
		objectsData = scene.data[objectsDataString].data as ObjectsData;

		selectableText = GetComponent<SelectableText>();

		// DataSync is looked up only for load or save buttons, so other buttons never subscribe.
		if (load || save) {
			dataSync = FindObjectOfType(typeof(DataSync)) as DataSync;
		}

		if (dataSync != null) {
			if (load) {
				dataSync.loaded += actionComplete;
			}
			else {
				dataSync.saved += actionComplete;
			}
		}
			
		setup(true);
	}

	protected void OnDestroy()
	{
		if (dataSync != null) {
			if (load) {
				dataSync.loaded -= actionComplete;
			}
			else {
				dataSync.saved -= actionComplete;
			}
		}
	}

	/// <summary>
	/// On success input returns and the continue button is selected; on failure the retrieve box is
	/// shown instead.
	/// </summary>
	protected void actionComplete(bool success)
	{
		scene.waiter.stopWait(false);
		if (success) {
			scene.inputStack.enableInputs();
			if (continueButton != null) {
				continueButton.selectFunction();
			}
		}
		else {
			retrieveBox.show();
		}
	}

	protected void setup(bool fast = false)
	{
		// Only the erase button reflects state: it is enabled while an account exists.
		if (eraseAccount) {
			selectableText.enable(game.withAccount, fast, -1, false);
		}
	}

	protected void ActionSelected()
	{
		if (changeMusic) {
			game.withMusic = music;
		}

		if (changeSync) {
			game.autoSync = sync;
		}

		if (eraseAccount) {
			selectableText.skipNext = true;
			game.withAccount = false;
			// Erasing clears the owned objects and deletes both backup saves.
			objectsData.objects = new System.Collections.Generic.List<ObjectViewerInfo>();
			change.selectFunction();
			objectsData.change();
			scene.data.backup1.deleteSave();
			scene.data.backup2.deleteSave();
		}

		if (restorePurchases) {
			scene.waiter.startWait(false);
			
			scene.inputStack.disableInputs(withBackStack: true);
			// The object list is emptied before the shop repopulates it through retrievePurchases.
			objectsData.objects = new System.Collections.Generic.List<ObjectViewerInfo>();
			StartCoroutine(scene.shop.retrievePurchases(r => { endRetrieve(r); }));
		}

		if (dataSync != null) {
			scene.waiter.startWait(false);
			scene.inputStack.disableInputs(withBackStack: true);
			if (load) {
				dataSync.loadNow();
			}
			else {
				dataSync.discardUpdate();
			}
		}

		if (goBackBox != null) {
			BackStack.getBackStack().goBack(goBackBox);
		}

		if (Social.instance != null && changeFacebook) {
			if (connectFacebook) {
				Social.instance.connect(null);
			}
			else {
				Social.instance.disconnect();
			}
		}

		game.change();
		setup(false);
	}

	protected void endRetrieve(bool result)
	{
		scene.waiter.stopWait(false);
		if (result) {
			scene.inputStack.enableInputs();
		}
		else {
			retrieveBox.show();
		}
	}
}
