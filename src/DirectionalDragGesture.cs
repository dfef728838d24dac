using UnityEngine;

/// <summary>
/// Gesture che diventa attiva quando il drag è in una data direzione.
/// </summary>
public class DirectionalDragGesture : DragGesture {

	/// <summary>
	/// Direzione da considerare.
	/// </summary>
	public Vector2 direction = Vector2.up;

	/// <summary>
	/// Il drag deve essere immediato?
	/// </summary>
	public bool immediate;

	/// <summary>
	/// Necessita di senso di direzione?
	/// </summary>
	public bool directional;

	/// <summary>
	/// Moltiplicatore della coerenza.
	/// </summary>
	public float coerenceMultiplier = 1.0f;
	
	/// <summary>
	/// Se true, lo skip è già stato superato e non viene più applicato.
	/// </summary>
	protected bool skipped;

	/// <summary>
	/// Priority base della gesture.
	/// </summary>
	/// <value>La priorità.</value>
	public override float basePriority { get { return 0.3f; } }

	/// <summary>
	/// Salvataggio stato.
	/// </summary>
	protected override void OnReset()
	{
		base.OnReset();
		skipped = false;
	}

	/// <summary>
	/// Salta se non è immediato e il drag non è ancora sufficiente.
	/// </summary>
	protected override bool skip(Gesture gesture)
	{
		// Once the gesture has passed the threshold, skipping stays off until the next
		// reset.
		if(immediate || skipped)
		{
			return false;
		}
		else
		{
			if(inputOptions == null)
			{
				inputOptions = InputOptions.current;
			}
			// The minimum step is a fraction of screen height, e.g. 0.05 on a 1080 px screen gives
			// 54 px.
			float minimumDrag = inputOptions.directionalDragMinimumStep * Screen.height;
			float distance = Vector2.Distance(gesture.startPosition, gesture.position);
			// Reaching either the time or the distance threshold ends the waiting phase.
			if((gesture.actionTime >= inputOptions.directionalDragMinimumTime) || (distance >= minimumDrag))
			{
				skipped = true;
				return false;
			}
			else
			{
				// Below both thresholds the gesture is still too short to judge.
				return true;
			}
		}
	}
	
	/// <summary>
	/// Test sulla coerenza di direzione.
	/// </summary>
	protected override bool test(Gesture gesture)
	{
		// Start minus current, so the dot is positive when the finger moves opposite to direction.
		float dot = Vector2.Dot(direction.normalized, (gesture.startPosition - gesture.position).normalized);
		if(!directional)
		{
			// Without a sense of direction, both ways along the axis count.
			dot = Mathf.Abs(dot);
		}
		return dot > (inputOptions.directionalDragCoerence * coerenceMultiplier);
	}

	protected void Start()
	{
	}
}
