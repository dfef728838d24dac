/*
 * Shows or hides the shop's buttons as the attached PlayAnimation finishes or reverses, refreshing
 * store data on the way in. Coming forward, connect hides the buttons, blocks input behind a
 * waiter while Shop.updateInformations runs, then shows the buttons only if that succeeded;
 * reversing runs exit to hide them. playAnimation stays locked while either runs.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayAnimation))]
public class ShopLoader : MonoBehaviour {
	public ButtonPositioningReference[] buttons;

    public SwapScene scene;
	
	public string gameDataString = "game";
	
	public BuyAction buyAction;

    public TextBoxShower textBox;

    public InputObject[] inputObjects;

	public Objective objective;

    protected PlayAnimation playAnimation;

    protected GameData game;

    protected InputStack inputStack;

	protected void Awake() {
		playAnimation = GetComponent<PlayAnimation>();
        inputStack = SwapScene.GetScene(null).inputStack;
    }
	
	protected void startPlayAnimation(bool reversing) {
		if(!enabled || !reversing)
		{
			return;
		}

		// Stops a connect still in progress before hiding.
		StopAllCoroutines();
		StartCoroutine("exit");
	}
	
	protected IEnumerator connect(bool load = true)
    {
        playAnimation.locked = true;

		bool result = true;
        
        if (load)
        {
            yield return StartCoroutine(setupButtons(false, true));

            scene.waiter.startWait(false);
            inputStack.disableInputs((System.Collections.Generic.List<InputObject>)null, true);
            result = false;

            yield return StartCoroutine(scene.shop.updateInformations(delegate(bool s) { result = s; }));

            inputStack.enableInputs();
            scene.waiter.stopWait(false);

            // On failure the text box is shown and the buttons stay hidden.
            if(!result)
            {
                textBox.show();
            }
        }

        yield return StartCoroutine(setupButtons(result, load));

        playAnimation.locked = false;
    }
	
	protected void endPlayAnimation(bool reversing) {
		if(game == null)
		{
			// Game data is looked up lazily on the first animation end.
			game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
		}

		if(!enabled || reversing) 
		{
			return;
		}

		//skip connection if tutorial is started
		Sequence seq = 	SwapScene.GetScene(null).GetComponentInChildren<Sequence>();

		StopAllCoroutines();
		// While a tutorial runs, the store refresh is skipped and the buttons are shown without
		// toggling inputs.
		StartCoroutine(connect(!seq.tutorial));
    }
	
	protected IEnumerator exit() {
		playAnimation.locked = true;
		yield return StartCoroutine(setupButtons(false, true));
		playAnimation.locked = false;
	}
	
	protected IEnumerator setupButtons(bool show, bool activeInputs = true) {
		if(show && activeInputs)
		{
			foreach(InputObject io in inputObjects)
			{
				io.enabled = true;
			}
		}

		foreach(ButtonPositioningReference button in buttons) {
			button.setup();

			// Cleared before each transition so the wait below sees this one finish.
			button.button.endActivation = false;
			if(show) {
				button.button.setActive();
			}
			else {
				button.button.setInactive();
			}
		}

		foreach(ButtonPositioningReference button in buttons) {
			while(!button.button.endActivation) {
                yield return null;
			}
		}
		
		// Inputs are enabled before showing and disabled only after every button has finished
		// hiding.
		if(!show && activeInputs)
		{
			foreach(InputObject io in inputObjects)
			{
				io.enabled = false;
			}
		}
	}

}
