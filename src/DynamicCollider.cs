using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A moving collider (the buggy on its walk). Every frame its bounds are tested against the
/// colliders under targets: a collider it starts to overlap gets dynamicCollision(this), one it
/// leaves gets dynamicCollisionExit. Coins add to its points and coins monitors.
/// </summary>
public class DynamicCollider : MonoBehaviour
{
    public TextMonitor points;
    public TextMonitor coins;

    public Transform[] targets;

    protected Collider ownCollider;
    protected List<Collider> inside = new List<Collider>();

    protected void Awake()
    {
        ownCollider = GetComponent<Collider>();
    }

    /// <summary>
    /// Runs after the mover has placed the collider for this frame. Inactive objects are not
    /// scanned, so a collected coin counts as left.
    /// </summary>
    protected void LateUpdate()
    {
        Bounds bounds = ownCollider.bounds;
        List<Collider> touching = new List<Collider>();
        foreach (Transform target in targets)
        {
            foreach (Collider c in target.GetComponentsInChildren<Collider>())
            {
                if (c.bounds.Intersects(bounds))
                {
                    touching.Add(c);
                }
            }
        }

        foreach (Collider c in touching)
        {
            if (!inside.Contains(c))
            {
                c.SendMessage("dynamicCollision", this, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Destroyed colliders compare equal to null and get no message.
        foreach (Collider c in inside)
        {
            if (c != null && !touching.Contains(c))
            {
                c.SendMessage("dynamicCollisionExit", SendMessageOptions.DontRequireReceiver);
            }
        }

        inside = touching;
    }
}
