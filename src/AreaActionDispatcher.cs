/*
 * Runs the AreaActionBase components on this object whose type matches the given dragging type. A
 * component runs only if it is enabled or alwaysEnable, and only if activedArea is set;
 * GetComponents also returns disabled components, which is what lets alwaysEnable work.
 * dispatchAction calls act on each match. dispatchPartialAction calls partialAct and may then play
 * a sound.
 */
using UnityEngine;

public class AreaActionDispatcher : MonoBehaviour
{

    public void dispatchAction(InputHighlighterButton.DraggingType type)
    {
        AreaActionBase[] actions = GetComponents<AreaActionBase>();
        foreach (AreaActionBase action in actions)
        {
            if (action.type == type)
            {
                if (action.enabled || action.alwaysEnable)
                {
                    if (action.activedArea)
                        action.act();
                }
            }
        }
    }

    public void dispatchPartialAction(InputHighlighterButton.DraggingType type, bool highlight)
    {
        bool actionDone = false;
        AreaActionBase[] actions = GetComponents<AreaActionBase>();
        foreach (AreaActionBase action in actions)
        {
            if (action.type == type)
            {
                if (action.enabled || action.alwaysEnable)
                {
                    if (action.activedArea)
                    {
                        action.partialAct(highlight);
                        actionDone = true;
                    }
                }
            }
        }

        // The sound plays at most once per call, however many actions matched, and only when
        // highlighting is turned on.
        if (GetComponent<AudioSource>() != null && actionDone && highlight)
            GetComponent<AudioSource>().Play();
    }
}
