/*
 * Supplies a text parameter from a static name-to-value table shared by every instance. Values are
 * written through setupValue and read by name, optionally passed through the scene's translation.
 */
using UnityEngine;
using System.Collections.Generic;

public class InternationalizationNamedParameter : InternationalizationStringParameter
{
	protected SwapScene scene;
	public string parameterName;
	public string defaultValue = "DEFAULT";
	public bool getFromInternationalization;
	/// <summary>
	/// Static, so a value set by any instance or by the static setter is seen by all.
	/// </summary>
	protected static Dictionary<string, string> dictionary = new Dictionary<string, string>();
	public void setupValue(string value)
	{
		dictionary[parameterName] = value;
	}
	public static void setupValue(string index, string value)
	{
		dictionary[index] = value;
	}
	public static string getValue(string index)
	{
		if (dictionary.ContainsKey(index)) return dictionary[index];
		// The static reader returns this literal, while ToString returns the instance's
		// configurable defaultValue.
		return "DEFAULT";
	}
	public override string ToString()
	{
		if (scene == null && getFromInternationalization) scene = SwapScene.GetScene(transform);
		if (dictionary.ContainsKey(parameterName))
		{
			// In this mode the stored value is treated as a translation key, not as final text.
			if (getFromInternationalization) return scene.internationalization.getValue(dictionary[parameterName], null, null);
			return dictionary[parameterName];
		}
		return defaultValue;
	}
}
