/*
 * On Awake, activates either the male or the female object according to the current scene's baby
 * data. The other object is left as it is.
 */
using UnityEngine;

public class MaleFemaleEnable : MonoBehaviour {
    public GameObject maleObject;
    public GameObject femaleObject;
    public string babyDataString = "baby";

    private void Awake() {
        var scene = MySceneManager.getCurrent();
        BabyData babyData = scene.data[babyDataString].data as BabyData;
        (babyData.male ? maleObject : femaleObject).SetActive(true);
    }
}
