/*
 * Holds the scene references BirthdayAction uses to present and open one gift.
 */
using UnityEngine;

public class BirthdayPackAction : MonoBehaviour {
    public SphereCollider reference;
    public GameObject icons;
    public ObjectViewerInfo giftObject;
    public GameObject giftPack;
    public GameObject gift;
}
