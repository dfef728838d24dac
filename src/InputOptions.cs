/*
 * Holds gesture tuning values; Awake stores the instance in the static current, so the last one
 * woken is the one used.
 */
using UnityEngine;

public class InputOptions: MonoBehaviour
{
	public static InputOptions current;

	public float swipeMinimumTime = 0.1f;
	public float swipeMinimumSpeed = 0.5f;
	public float swipeLocalMinimumSpeed = 0.1f;
	public float swipeLocalWeightSpeed = 20;
	public float swipeLocalMaximumSpeed = 1f;

	public float directionalDragMinimumTime = 0.1f;
	public float directionalDragMinimumStep = 0.05f;
	public float directionalDragCoerence = 0.95f;

	protected void Awake()
	{
		current = this;
	}
}
