/*
 * Declares one internal method through which implementers receive a Unity AnimationEvent.
 */
using UnityEngine;

internal interface AnimationEventRouter {
	void clipCall (AnimationEvent evt);
}
