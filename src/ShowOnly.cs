/*
 * On a drag action of any kind, asks objects to show only objectToShow.
 */
using UnityEngine;

public class ShowOnly : MonoBehaviour
{
    public ShowObjects objects;
    public GameObject objectToShow;

    public void DragAction(Icon.Action action)
    {
        objects.showOnly(objectToShow);
    }
}
