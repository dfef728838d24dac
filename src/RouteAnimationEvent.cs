/*
 * Forwards animation events received on this object to a state manager that may sit elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouteAnimationEvent: MonoBehaviour
{
    public AnimationStateManager stateManager;
    
    public void clipCall(AnimationEvent evt)
    {
        stateManager.clipCall(evt);
    }
}
