/*
 * Sets every listed object active to the value of enable when a dynamic collision starts, and to
 * the opposite when it ends. Both handlers do nothing if onlyNight is set and it is not night.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnableObjects: MonoBehaviour
{
    public GameObject[] objects;

    public bool enable;

    public bool onlyNight;

    protected void dynamicCollision()
    {
        if (onlyNight && !GenerateChildren.isNight)
        {
            return;
        }

        foreach (GameObject obj in objects)
        {
            obj.SetActive(enable);
        }
    }

    protected void dynamicCollisionExit()
    {
        if (onlyNight && !GenerateChildren.isNight)
        {
            return;
        }

        foreach (GameObject obj in objects)
        {
            obj.SetActive(!enable);
        }
    }
}
