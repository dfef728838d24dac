/*
 * Accumulates hugging time and converts it to parent points in proportion. Each increase is paid
 * as it happens, and the objective finishes once the total reaches totalPoints. _param stores the
 * points earned so far, and parameterSet rebuilds the elapsed time from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveHug : Objective
{
	public float totalTime = 5 * 60, totalPoints = 200;
	protected float currentTime;
	protected int currentValue;
	
	public override void reset(int numDays)
	{
		// Progress is cleared before base.reset, but only after initialization.
		if (initialized) {
			_param = "0";
			currentValue = 0;
			currentTime = 0;
		}
		base.reset(numDays);
	}
	
	protected override void parameterSet()
	{
		try
		{
			// Values outside the Int16 range throw; the exception is swallowed, leaving the
			// previous state.
			currentValue = System.Convert.ToInt16(_param);
			currentTime = currentValue * totalTime / manager.parentPoints / partialPoints;
			_done = currentValue >= totalPoints;
		}
		catch{}
	}
	
	public void addTime(float time)
	{
		if (!current || _done || failed)
			return;
		currentTime += time;
		
		// For example, 150 of 300 seconds with 100 parent points and partialPoints 2 gives 100
		// points. Only the difference from the last value is added.
		int newValue = (int)(currentTime / totalTime * manager.parentPoints * partialPoints);
		if (newValue != currentValue)
		{
			manager.addPoints(this, newValue - currentValue, false, coins);
			currentValue = newValue;
			_param = currentValue.ToString();
			_done = currentValue >= totalPoints;
			// A zero-point call carries the end flag. Later calls return early once _done is set,
			// so this happens once.
			if (_done)
				manager.addPoints(this, 0, endObjective, coins);
			manager.change();
		}
	}
	
	protected override void doneTrigger()
	{
		base.doneTrigger();
		_param = "1";
	}
	
	public override string ToString()
	{
		// For example, 75 seconds spent out of 300 leaves 225, shown as "3:45".
		int m = (int)(totalTime - currentTime) / 60;
		int s = (int)(totalTime - currentTime) % 60;
		
		return string.Format("{0}:{1:D2}", m, s);
	}
}
