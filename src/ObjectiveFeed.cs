/*
 * Feeding objective that must be repeated numberOfRecurrences times. When withPreciseTime is
 * false, the repeats must be spaced totalTime seconds apart. _param stores "<done flag> <last feed
 * ticks> <recurrence count>", which parameterSet parses back. Both the bottle's minimum opening
 * and the amount shown grow with the day number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveFeed : Objective
{
	public DragAnimation biberon;
	public float partialRecurrencePoints;

	protected long lastTime;
	protected int currentRecurrences;

	public int daysPerIncrement = 7;
	public float baseValue = 60;
	public float incrementValue = 30;
	public float maxValue = 1;
	public float scaleValue = 240;
	public float maxValueShowed = 240;

	public float totalTime = 10800;
	public string readyBaseName = "feedNow";
	public int numberOfRecurrences = 1;
	public bool withPreciseTime = true;

	public float progression
	{
		// DateTime ticks are 100 ns, so dividing by totalTime times 1e7 gives the elapsed seconds
		// as a fraction of totalTime. A value of 1 or more means the wait is over.
		get { return (System.DateTime.UtcNow.Ticks - lastTime) / (totalTime*10E6f); }
	}
	
	public override void tryDone()
	{
		currentRecurrences++;
		// Once the objective is done, _param keeps the values written by doneTrigger.
		if (!done)
			_param = "0 " + System.DateTime.UtcNow.Ticks.ToString() + " " + currentRecurrences.ToString();
			
		if (currentRecurrences >= numberOfRecurrences)
			done = true;
		lastTime = System.DateTime.UtcNow.Ticks;
			
		if (partialRecurrencePoints != 0)
			manager.addPoints(
				this, 
				(int)(manager.parentPoints * partialRecurrencePoints), 
				false,
				coins);
		if (manager)
			manager.change();
	}
	
	protected override bool canBeCurrent()
	{
		// With withPreciseTime true the objective can always be current; otherwise it waits until
		// a full totalTime has passed since the last feed.
		return withPreciseTime || progression >= 1;
	}
	
	public override void reset(int numDays)
	{
		base.reset (numDays);
		
		lastTime = 0;
		currentRecurrences = 0;
		_param = "0 0 0";
		parameterSet();
	}

	public float calculatedMaxValue
	{
		get { 
			// daysNumber / daysPerIncrement is integer division. Day 15 with 7 days per increment
			// gives 2, so 2*30+60 = 120, and 1 - 120/240 gives 0.5.
			return Mathf.Clamp(
				1 - (manager.daysNumber / daysPerIncrement * incrementValue + baseValue) / scaleValue,
				0,
				1); 
		}
	}

	public override string ToString()
	{
		return ((int)Mathf.Clamp(manager.daysNumber / daysPerIncrement * incrementValue + baseValue, 0, maxValueShowed)).ToString();
	}

	public override string ToString(int index)
	{
		switch (index) {
			case 0: // For the button. Show ready or time left.
				if (canBeCurrent()) {
					return manager.scene.internationalization.getValue(readyBaseName);
				} else {
					// For example, a progression of 0.5 with totalTime 10800 leaves 5400 seconds,
					// formatted as "1:30:00".
					int seconds = (int)((1 - progression) * totalTime);
					int s = seconds % 60;
					seconds /= 60;
					int m = seconds % 60;
					int h = seconds / 60;

					return string.Format("{0:0}:{1:00}:{2:00}", h, m, s);
				}
			default: // For the screen.
				return currentRecurrences.ToString();
		}
	}

	protected override void parameterSet()
	{
		try
		{
			// This is set before parsing, so the bottle opening follows the day number even when
			// the parameter is malformed.
			biberon.minimumOpen = calculatedMaxValue;

			string[] values = _param.Split(' ');

            // Short or empty values fall back to a fresh state. Parse errors are swallowed and
            // leave the previous fields in place.
            if (values.Length < 3)
            {
                _param = "0 0 0";
                values = _param.Split(' ');
            }

			lastTime = System.Convert.ToInt64(values[1]);
			currentRecurrences = System.Convert.ToInt32(values[2]);
			_done = !(System.Convert.ToInt32(values[0]) == 0);
		}

		catch{}
	}

	protected override void doneTrigger()
	{
		base.doneTrigger();
		lastTime = System.DateTime.UtcNow.Ticks;
		// Stamps the completion time so the countdown restarts from now.
		_param = "1 " + lastTime.ToString() + " " + currentRecurrences.ToString();
	}
}
