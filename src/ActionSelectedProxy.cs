/*
 * Relays ActionSelected messages to receiver, which need not have a handler.
 */
using UnityEngine;

public class ActionSelectedProxy : MonoBehaviour
{
    public GameObject receiver;
	
    protected void ActionSelected()
    {
        receiver.SendMessage("ActionSelected", SendMessageOptions.DontRequireReceiver);
    }
}
