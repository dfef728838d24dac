/*
 * Derives icon size, touch area and spacing from the screen height and broadcasts them to child
 * components on Awake. update broadcasts updateSync.
 */
using UnityEngine;

public class SetupGUI : MonoBehaviour {
	public float iconPortion =0.7f;
	public float iconNumber = 5;
	public float minimumSize = 32;
	public float maximumSize = 128;
	public float touchAreaAdd = 0.1f;
	public bool withoutMaxSize = true;
	
	public void resendGuiSetup(){
		float height = Screen.height;
		// Height 800 with portion 0.7 and 5 icons gives 112, which stays within 32..128 when
		// withoutMaxSize is off.
		float iconSize = height * iconPortion / iconNumber;
		float size;
		if(withoutMaxSize) size = Mathf.Max(iconSize,minimumSize);
		else size = Mathf.Clamp(iconSize, minimumSize, maximumSize);
		// Rounding half the size up makes the icon rect even-sized and centred: size 111 gives
		// position -56 and side 112.
		float iconPos = -Mathf.Ceil(size / 2);
		float realSize = -iconPos*2;
		BroadcastMessage("resizeIcon", new Rect(iconPos,iconPos,realSize,realSize), SendMessageOptions.DontRequireReceiver);
		// The touch rect grows by touchAreaAdd of the side on every edge. Side 112 with 0.1 adds
		// ceil(5.6) = 6 each way, 124 in all.
		float toucalAreaPos = Mathf.Ceil(realSize * touchAreaAdd / 2);
		BroadcastMessage("resizeTouchSizeIcon", new Rect(iconPos-toucalAreaPos,iconPos-toucalAreaPos,realSize + toucalAreaPos*2,realSize + toucalAreaPos*2), SendMessageOptions.DontRequireReceiver);
		// The gap is each icon's share of the height minus the icon: 160 - 112 = 48 in the
		// example.
		float spaceBetween = height / iconNumber - realSize;
		BroadcastMessage("resizeIconInterSpace",spaceBetween, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("numberOfIcons",iconNumber, SendMessageOptions.DontRequireReceiver);
	}
	void Awake () {
		resendGuiSetup();
	}
	public void update () {
		BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
	}
}
