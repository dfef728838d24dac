/*
 * Describes one hair group: a gender and the hair numbers it covers, matched by
 * CharacterGenerateChild.hairGroup.
 */
using UnityEngine;

public class CharacterHairSetup : MonoBehaviour
{
	public bool male;
	public int[] hairColors;
	public int currentColor;
}
