/*
 * Returns one of two configured strings depending on the baby's sex.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBabySex : InternationalizationStringParameter
{
	public string maleString, femaleString, babyDataString = "baby";
	protected BabyData baby;
	public override string ToString()
	{
		// The data is cached only once the lookup succeeds. Until then, each call resolves the
		// scene again.
		if (baby == null) baby = SwapScene.GetScene(transform).data[babyDataString].data as BabyData;
		if (baby != null) return baby.male ? maleString : femaleString;
		return "DEFAULT";
	}
}
