/*
 * Dialogue step that plays only once the baby data is at least birthdayDays old and hadBirthday is
 * false, or whenever test is set. It then activates the birthday object and runs the dialogue;
 * otherwise it ends at once.
 */
using UnityEngine;
using System.Collections;

public class SequenceBirthday : SequenceDialogue {
	public GameObject birthdayObject;
	public string babyStatusDataString = "babyStatus";
	public int birthdayDays = 180;
	public bool test;

	public override IEnumerator act (SwapScene scene)
	{
		BabyStatusData data = scene.data [babyStatusDataString].data as BabyStatusData;
		int days = (System.DateTime.Now - data.creationTime).Days;
		if ((days >= birthdayDays && !data.hadBirthday) || test) {
			birthdayObject.SetActive (true);
			yield return StartCoroutine(showDrLive(scene));
		}
	}
}
