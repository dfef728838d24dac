/*
 * Returns the string form of any scene data field chosen by name.
 */
using UnityEngine;

public class InternationalizationStringParameterFromData : InternationalizationStringParameter
{
	/// <summary>
	/// Never resolved automatically. Without an assigned scene the result is always the
	/// placeholder.
	/// </summary>
	public SwapScene scene;
	public string propertyName;
	public override string ToString()
	{
		if (scene != null)
		{
			var data = scene.data[propertyName].data;
			if (data != null) return data.ToString();
		}
		return "DEFAULT";
	}
	public void changeScene(SwapScene newScene)
	{
		scene = newScene;
	}
}
