/*
 * High-chair objective repeated numberOfRecurrences times, with optional spacing of totalTime
 * seconds, and inactive for its first inactiveForDays days. tryDone counts a successful use and
 * grants partial points for each use before the last one. failing counts a use without points.
 * Both stamp the time of use so that progression measures the wait. _param stores "<done flag>
 * <last use ticks> <recurrence count>" for parameterSet to restore.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveHighChair : Objective
{
	public float partialRecurrencePoints;
	[HideInInspector]
	public int currentRecurrences;
	
	protected long lastTime;
	public float totalTime = 21600;
	public string readyBaseName = "highChairNow";
	public int numberOfRecurrences = 2;
	public bool withPreciseTime = true;
	public int inactiveForDays = 15;

	protected BabyStatusData babyStatusData;
	
	public string baseStringWhenElapsed, baseStringWhenNotElapsed;
	public string baseStringWhenElapsed2, baseStringWhenNotElapsed2;
	public int numberOfRecurrencesForNonGoldUsers = 1;

	public float progression
	{
		get { return (System.DateTime.UtcNow.Ticks - lastTime) / (totalTime*10E6f); }
	}

	public override bool inactive ()
	{
		// With the default of 15, the objective stays inactive until elapsedDays reaches 15.
		return elapsedDays < inactiveForDays;
	}

	public override void tryDone()
	{
		currentRecurrences++;
		// Calls after completion only refresh the timestamp and save.
		if (!done) {
			_param = "0 " + System.DateTime.UtcNow.Ticks.ToString() + " " + currentRecurrences.ToString();
			if (currentRecurrences >= numberOfRecurrences)
				done = true;

			// This reads done after it may have just become true, so the completing use grants no
			// partial points. With a target of 2, only the first use pays.
			if (partialRecurrencePoints != 0 && !done)
				manager.addPoints(
					this, 
					(int)(manager.parentPoints * partialRecurrencePoints), 
					done,
					coins);
		}

		lastTime = System.DateTime.UtcNow.Ticks;

		if (manager)
			manager.change();
	}

	public void failing()
	{
		currentRecurrences++;
		lastTime = System.DateTime.UtcNow.Ticks;
		// A failed use still counts toward the recurrences but never sets done.
		if (!done)
			_param = "0 " + lastTime.ToString() + " " + currentRecurrences.ToString();

		if (manager)
			manager.change();
	}
	
	protected override bool canBeCurrent()
	{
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

	public override string ToString()
	{
		return ToString(0);
	}

	public override string ToString(int index)
	{
		// isPositive holds once the inactive period is over. With elapsedDays 12, the days text is
		// "3".
		long elapsed = inactiveForDays - elapsedDays;
		bool isPositive = elapsed <= 0;

		switch (index) {
			case 0: // For the button. Show ready or time left.
				// The text is empty only on an exact match; a count above the target still shows
				// ready or a countdown.
				if (numberOfRecurrences == currentRecurrences)
					return string.Empty;

				if (canBeCurrent()) {
					return manager.scene.internationalization.getValue(readyBaseName);
				} else {
					// For example, a progression of 0.75 with totalTime 21600 leaves 5400 seconds,
					// shown as "1:30:00".
					int seconds = (int)((1 - progression) * totalTime);
					int s = seconds % 60;
					seconds /= 60;
					int m = seconds % 60;
					int h = seconds / 60;
					
					return string.Format("{0:0}:{1:00}:{2:00}", h, m, s);
				}
			case 1: // ready
				return manager.scene.internationalization.getValue(readyBaseName);
			case 2: // number of recurrences
				return currentRecurrences.ToString();
			case 3: // Days
				return elapsed.ToString();
			case 4: // Base
				return isPositive ? baseStringWhenElapsed : baseStringWhenNotElapsed;
			default: // Base 2
				return isPositive ? baseStringWhenElapsed2 : baseStringWhenNotElapsed2;
		}
	}

	protected override void parameterSet()
	{
		try
		{
			string[] values = _param.Split(' ');
			// Short or empty values fall back to a fresh state. Parse errors leave the previous
			// fields in place.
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
		_param = "1 " + lastTime.ToString() + " " + currentRecurrences.ToString();
	}
}
