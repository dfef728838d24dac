/*
 * Calls the caller's goBack once per enable, either from ActionSelected or while Escape is held.
 */
using UnityEngine;

public class GoBackShowText : MonoBehaviour
{
    public ShowTextAction caller;

    protected bool canGoBack;

    protected void OnEnable()
    {
        canGoBack=true;
    }

    protected void ActionSelected()
    {
        // Holding Escape calls this every frame; the flag lets only the first call act until the
        // next OnEnable.
        if(!canGoBack)
        {
            return;
        }
        canGoBack=false;
        caller.goBack();
    }

    protected void Update()
    {
        if(Input.GetKey(KeyCode.Escape))
        {
            ActionSelected();
        }
    }
}
