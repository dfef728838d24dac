/*
 * Returns the text of whatever component is assigned.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObject : InternationalizationStringParameter
{
	public MonoBehaviour obj;
	public override string ToString()
	{
		return obj.ToString();
	}
}
