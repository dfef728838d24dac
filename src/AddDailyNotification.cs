/*
 * Schedules seven weekly notifications on Awake, one per day index 0–6. Each gets a random
 * title/text pair and goes through MySceneManager's internationalized or plain weekly call.
 */
using UnityEngine;

public class AddDailyNotification : MonoBehaviour
{
	public int seconds;
	public int id;
	public string[] titles;
	public string[] texts;
	public int weekId = 1000000;
	public bool internationalize = true;

	protected static System.Random random = new System.Random();

	public void setupNotifications(){
		for(int i=0;i<7;i++){
			int pair = random.Next() % Mathf.Min(titles.Length,texts.Length);
			if(internationalize){
				// Ids step by weekId per day: id 5 gives 5, 1000005, and so on up to 6000005.
				MySceneManager.addInternationalizedWeeklyNotification(seconds,i,id + i*weekId,titles[pair],texts[pair]);
			}else{
				MySceneManager.addWeeklyNotification(seconds,i,id + i*weekId,titles[pair],texts[pair]);
			}
		}
	}

	protected void Awake ()
	{
		setupNotifications();
	}
}
