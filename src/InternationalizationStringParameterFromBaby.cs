/*
 * Produces text for a chosen baby entry. The scene is cached, but the baby data is read again on
 * every call.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBaby : InternationalizationStringParameter
{
	public BabyData.Entry entry;
	public string babyDataString = "baby";
	protected SwapScene scene;
	public override string ToString()
	{
		if (scene == null) scene = SwapScene.GetScene(transform);
		// A missing or wrongly typed data object makes the cast yield null, which gives the
		// placeholder text.
		var baby = scene.data[babyDataString].data as BabyData;
		if (baby != null) return baby.ToString(entry, scene);
		return "DEFAULT";
	}
	public void changeScene(SwapScene newScene)
	{
		scene = newScene;
	}
}
