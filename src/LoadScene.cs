/*
 * On ActionSelected, asks the scene's manager to load sceneName; it does nothing while disabled.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {
    public string sceneName;

    protected void Start() {
    }

    public void ActionSelected() {
        if(!enabled)
            return;
        SwapScene.GetScene(this.transform).manager.loadScene(sceneName);
    }
}
