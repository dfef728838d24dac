/*
 * Keeps the room's quilt choice in the scene's RoomData and shows the matching texture on this
 * renderer, loaded from Resources by formatQuiltString (value 3 gives quilts/3).
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Renderer))]
public class QuiltManager : MonoBehaviour {
    public string roomDataString = "room";
    public string babyDataString = "baby";
    public string formatQuiltString = "quilts/{0}";
    
    protected RoomData roomData;
    
    public int quilt {
        get {
            return roomData.quiltNumber;
        }
        set {
            roomData.quiltNumber = value;
            roomData.change();
            GetComponent<Renderer>().material.mainTexture = Resources.Load(String.Format(formatQuiltString, value)) as Texture;
        }
    }
    
    protected void Awake () {
        Data sceneData = SwapScene.GetScene(transform).data;
        roomData = sceneData[roomDataString].data as RoomData;
        BabyData baby = sceneData[babyDataString].data as BabyData;
        // Quilt 0 becomes 1 for a baby that is not male, and 1 becomes 0 for a male one. Any other
        // value is reassigned to itself only so the setter loads its texture.
        if (quilt == 0 && !baby.male) {
            quilt = 1;
        } else if (quilt == 1 && baby.male) {
            quilt = 0;
        } else {
            quilt = quilt;
        }
    }
}
