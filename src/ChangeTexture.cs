/*
 * Replaces the main texture of each listed renderer's material once at start, unless onlyNight is
 * set and it is not night.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTexture: MonoBehaviour
{
    public Texture texture;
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
            renderer.material.mainTexture = texture;
        }
    }
}
