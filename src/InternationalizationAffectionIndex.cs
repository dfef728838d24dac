/*
 * Turns the average number of points earned per recorded day into a label key, then translates
 * that key through the scene's internationalization. ToString looks up the scene and both data
 * objects on first use and keeps them.
 */
using UnityEngine;

public class InternationalizationAffectionIndex : InternationalizationStringParameter
{
	public string babyStatusDataString = "babyStatus", objectiveDataString = "objectives";
	protected BabyStatusData babyStatusData;
	protected ObjectiveManager.ObjectiveData objectiveData;
	public string unknownString;
	public string[] baseStrings;
	public float[] values;
	protected SwapScene scene;

	protected string getValue()
	{
		int days = objectiveData.daysNumber;
		// With no recorded days there is no average, so the fixed unknown key is used.
		if (days == 0) return unknownString;
		float average = (float)babyStatusData.points / days;
		// Thresholds are checked in order. With values {1, 3}, an average of 2 fails 2<1 and
		// passes 2<3, giving baseStrings[1]. An average of 5 passes neither and falls through to
		// the last entry.
		for (int i = 0; i < values.Length; i++) if (average < values[i]) return baseStrings[i];
		return baseStrings[baseStrings.Length - 1];
	}
	public override string ToString()
	{
		if (scene == null) scene = SwapScene.GetScene(transform);
		if (objectiveData == null) objectiveData = scene.data[objectiveDataString].data as ObjectiveManager.ObjectiveData;
		if (babyStatusData == null) babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;
		return scene.internationalization.getValue(getValue(), null, null);
	}
}
