/*
 * Runs a gift-opening sequence. When expanded, it spawns the next gift's prefab under a placement
 * transform, plays an animation and, once the clip ends, marks the gift owned and swaps which
 * behaviours are enabled. Collapsing reverses the swap and clears the spawned prefab.
 * updateObjects writes the remaining gift indices into the objects data and picks button art by
 * how many gifts are left.
 */
using UnityEngine;
using System.Linq;

public class GiftAction : MonoBehaviour {
    public Animation gift;
    public Transform place;
    public GenerateChildren generateChildren;
    public GUIInfo guiInfo;
    public MyButton button;
    public ObjectViewerInput input;
    public MonoBehaviour[] disabling;
    public MonoBehaviour[] enabling;
    public Texture[] normalImages;
    public Texture[] pressedImages;
    public GameObject[] hat;
    public SwapScene scene;
    public int objectLayer = 18;
    public ObjectViewerInfo refGift;
    public string objectiveSceneString = "objectives";
    public string objectsDataString = "objects";
    public ObjectViewerInfo forceGift;
    protected ObjectsData objectsData;

    public void Start() {
        objectsData = scene.data[objectsDataString].data as ObjectsData;
    }
    /// <summary>
    /// Recurses through every descendant so the whole spawned hierarchy, not just its root, ends up
    /// on the given layer.
    /// </summary>
    public static void changeLayer(GameObject go, int layer) {
        go.layer = layer;
        foreach (Transform x in go.transform) {
            changeLayer(x.gameObject, layer);
        }
    }
    protected void secondaryExpansionObject(bool expanded) {
        if (expanded) {
            // With an empty list nothing happens unless forceGift is set, and forceGift always
            // takes precedence over the first queued gift.
            if (generateChildren.giftList.Count == 0 && forceGift == null)
                return;
            var gift = generateChildren.giftList.Count == 0 ? null : generateChildren.giftList[0];
            if (forceGift != null) {
                gift = forceGift;
            }
            // giftTransform is used as a Resources path. If it loads nothing, no prefab is
            // spawned, but the animation, the hat and the timed endExpansion still run.
            var giftObject = Resources.Load(gift.giftTransform) as GameObject;
            if (giftObject != null) {
                var newGift = (GameObject) Instantiate(giftObject);
                var newTransform = newGift.transform;
                newTransform.parent = place;
                // Unless the gift keeps its own transform, the clone is snapped onto place's
                // origin with unit scale and no rotation.
                if (!gift.transformGift) {
                    newTransform.localPosition = Vector3.zero;
                    newTransform.localScale = Vector3.one;
                    newTransform.localRotation = Quaternion.identity;
                }
                changeLayer(newGift,objectLayer);
            }
            this.gift.Rewind();
            this.gift.Play();
            foreach (var g in hat) {
                g.SetActive(true);
            }
            // endExpansion is scheduled to fire when the gift animation clip finishes playing.
            Invoke("endExpansion", this.gift.clip.length);
        }
        else {
            foreach (var x in disabling) {
                x.enabled = true;
            }
            foreach (var x in enabling) {
                x.enabled = false;
            }
            input.blocked = false;
            // Destroy is deferred to the end of the frame, so destroying children while iterating
            // over place does not disturb the loop.
            foreach (Transform x in place) {
                Destroy(x.gameObject);
            }
        }
    }
    protected void endExpansion() {
        foreach (var x in disabling) {
            x.enabled = false;
        }
        foreach (var x in enabling) {
            x.enabled = true;
        }
        input.blocked = false;
        var gift = generateChildren.giftList.Count == 0 ? null : generateChildren.giftList[0];
        if (forceGift != null) {
            gift = forceGift;
        }
        // A forced gift is marked owned but is never taken from the queue, so the list, the button
        // art and the hat are left as they were.
        gift.owned = true;
        if (forceGift == null) {
            generateChildren.giftList.RemoveAt(0);
            updateObjects();
            foreach (var x in hat) {
                x.SetActive(false);
            }
        }
    }
    public void updateObjects(bool enable=false) {
    if (enable)
        enabled = true;
    if (objectsData == null)
        objectsData = scene.data[objectsDataString].data as ObjectsData;
    if (refGift == null) {
        // The saved gifts are the indices of the non-null queued gifts, or only refGift's index
        // when one is set.
        objectsData.gifts = generateChildren.giftList.Where(x => x != null).Select(x => x.index).ToList();
    }
    else
        objectsData.gifts = new ObjectViewerInfo[]{refGift}.Select(x => x.index).ToList();
    // The image index is capped at the last texture. With 3 gifts and 3 images, n is min(3, 2) =
    // 2. With no gifts, n is 0, which also clears guiInfo.gifts.
    int n = Mathf.Min(generateChildren.giftList.Count, normalImages.Length - 1);
    guiInfo.gifts = n != 0;
    if (refGift == null) {
        button.normalImage = normalImages[n];
        button.pressedImage = pressedImages[n];
        button.pressIcon(false);
    }
    guiInfo.change();
    objectsData.change();
}
}
