using UnityEngine;

/// <summary>
/// Overrides time and distanceMultiplier for every WalkingPerson spawned below it.
/// </summary>
public class WalkingPersonParameters : MonoBehaviour
{
	public float time;
	public float distanceMultiplier = 1f;
}
