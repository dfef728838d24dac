/*
 * On ActionSelected, loads scene, which defaults to Nursery, through swapScene's manager when one
 * is set.
 */
using UnityEngine;

public class NewAccountAction : MonoBehaviour {
    public SwapScene swapScene;
    public string scene = "Nursery";

    public void Start() {

    }

    public void ActionSelected() {
        if(swapScene.manager != null)
            swapScene.manager.loadScene(scene);
    }
}
