/*
 * Opens url through Application.OpenURL whenever ActionSelected is invoked.
 */
using UnityEngine;

public class GoToLinkText : MonoBehaviour
{
    public string url;
    protected bool canGoBack;

    protected void ActionSelected()
    {
        Application.OpenURL(url);
    }
}
