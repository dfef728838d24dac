/*
 * On ActionSelected, while enabled, hands the scene switch to the linked BuggyMover.
 */
using UnityEngine;

public class LoadSceneBuggy : MonoBehaviour {
    public BuggyMover buggyMover;

    protected void Start() {
    }

    public void ActionSelected() {
        if(!enabled)
            return;
        buggyMover.swapScene();
    }
}
