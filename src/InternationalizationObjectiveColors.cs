/*
 * Stores five inspector-editable colors with defaults. It has no behavior.
 */
using UnityEngine;

public class InternationalizationObjectiveColors : MonoBehaviour
{
	public Color normalColor = Color.black, endedColor = Color.black, failedColor = Color.red, earlyColorText = Color.grey, normalColorText = Color.black;
}
