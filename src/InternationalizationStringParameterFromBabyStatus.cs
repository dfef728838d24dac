/*
 * Formats one baby-status entry as text. It reads the status data fresh on every call through a
 * cached scene.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBabyStatus : InternationalizationStringParameter
{
	public BabyStatusData.Entry entry;
	public string babyStatusString = "babyStatus";
	protected SwapScene scene;
	public override string ToString()
	{
		if (scene == null) scene = SwapScene.GetScene(transform);
		var babyStatus = scene.data[babyStatusString].data as BabyStatusData;
		if (babyStatus != null) return babyStatus.dataString(entry, scene);
		return "DEFAULT";
	}
	/// <summary>
	/// Replaces the cached scene, so later calls read that scene's data.
	/// </summary>
	public void changeScene(SwapScene newScene)
	{
		scene = newScene;
	}
}
