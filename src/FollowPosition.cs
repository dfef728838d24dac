/*
 * Keeps this object at the base object's position plus a fixed offset, once per frame after all
 * Update calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowPosition : MonoBehaviour
{
    public Transform baseObject;
    public Vector3 delta;

    void LateUpdate()
    {
        transform.position= baseObject.position + delta;
    }
}
