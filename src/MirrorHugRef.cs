/*
 * One frame after Start, places this object at targetReference mirrored in z about
 * pointForMirroring. An offset of (1, 2, 3) lands at the point plus (1, 2, -3).
 */
using UnityEngine;
using System.Collections;

public class MirrorHugRef : MonoBehaviour {
    public Transform targetReference;
    public Transform pointForMirroring;

    protected void update() {
        var offset = targetReference.position - pointForMirroring.position;
        offset.z = -offset.z;
        transform.position = offset + pointForMirroring.position;
    }

    protected IEnumerator Start() {
        yield return null;
        update();
    }
}
