/*
 * Relays a ButtonClicked message to the clicked button's clickAction handler, then calls change()
 * on guiInfo if one is set.
 */
using UnityEngine;

public class ButtonContainer : MonoBehaviour {
    public GUIInfo guiInfo;
    protected void ButtonClicked(GameObject button) {
        button.SendMessage("clickAction", null, SendMessageOptions.DontRequireReceiver);
        if (guiInfo) {
            guiInfo.change();
        }
    }
}
