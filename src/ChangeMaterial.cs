/*
 * Replaces the material on each listed renderer once at start, unless onlyNight is set and
 * GenerateChildren.isNight is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeMaterial: MonoBehaviour
{
    public Material material;
    public Renderer[] renderers;
    public bool onlyNight;

    protected void Start()
    {
        if (onlyNight && !GenerateChildren.isNight)
        {
            return;
        }

        foreach (Renderer renderer in renderers)
        {
            renderer.material = material;
        }
    }
}
