/*
 * Each DragAction call flips the active state of both assigned objects, each relative to its own
 * current state.
 */
using UnityEngine;

public class ExampleMangiare : MonoBehaviour
{
    public GameObject sphere;
    public GameObject biberon;

    public void DragAction()
    {
        biberon.SetActive(!biberon.activeInHierarchy);
        sphere.SetActive(!sphere.activeInHierarchy);
    }
}
