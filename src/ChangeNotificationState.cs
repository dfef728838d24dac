/*
 * When selected, initializes notifications and then turns them on or off according to
 * activateNotifications.
 */
using UnityEngine;

public class ChangeNotificationState : MonoBehaviour
{
	public bool activateNotifications;

	protected void ActionSelected(){
		MySceneManager.initializeNotifications();
		UTNotifications.Manager.Instance.SetNotificationsEnabled(activateNotifications);
	}
}
