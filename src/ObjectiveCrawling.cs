/*
 * Counts how many times a repeatable action has been done in the current day. It marks the
 * objective done once that count reaches numberOfRunsToCompleteObjective. The count lives in
 * _param as a single integer, so reset writes "0" and parameterSet parses it back and rederives
 * _done. The premium flag of the scene's ObjectsData lets the action keep running, and keeps the
 * objective current after it is done.
 */
using UnityEngine;
using UnityEngine.UI;


public class ObjectiveCrawling : Objective
{
	public float partialRecurrencePoints;
	protected BabyStatusData babyStatusData;
	public int timesInTheDay { get; protected set; }
	protected ObjectsData objectsData;
	public bool canRun
	{
		get
		{
			// Find object and gold
			if (objectsData == null)
				objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
			// ObjectsData is looked up on first read. With a target of 2 runs, a third run is
			// allowed only for premium.
			return timesInTheDay < numberOfRunsToCompleteObjective || objectsData.premium;
		}
	}

	public string objectsDataString = "objects";
	public string baseStringWhenNotElapsed = string.Empty;
	public string baseStringWhenElapsed = string.Empty;
	public int numberOfRunsToCompleteObjective = 2;

	public override void tryDone()
	{
		timesInTheDay++;
		_param = timesInTheDay.ToString();

		bool isDone = numberOfRunsToCompleteObjective <= timesInTheDay;

		if (!done && isDone)
			done = true;

		// Partial points are granted on every run from the one that reaches the target onward; for
		// example, 100 parent points times 0.25 gives 25.
		if (manager && partialRecurrencePoints != 0 && isDone)
			manager.addPoints(
				this,
				(int)(manager.parentPoints * partialRecurrencePoints),
				false,
				coins);
		if (manager)
			manager.change();
	}

	public override void reset(int numDays)
	{
		base.reset(numDays);
		timesInTheDay = 0;
		_param = "0";
		// Calling parameterSet here rederives the count and _done from the fresh "0".
		parameterSet();
	}

	protected override void parameterSet()
	{
		try
		{
			// Unparsable text is ignored, and the previous count and done flag stay as they were.
			timesInTheDay = System.Convert.ToInt32(_param);
			_done = numberOfRunsToCompleteObjective <= timesInTheDay;
		}
		catch { }
	}

	public override bool shouldBeCurrentInSync()
	{
		// Find object and gold
		if (objectsData == null)
			objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
		// Premium keeps a done objective current; otherwise it drops out once done.
		return base.shouldBeCurrentInSync() && (objectsData.premium || !done);
	}

	public override string ToString(int index)
	{
		// With activeAfterDays 5 and elapsedDays 3 this gives 2, so case 0 shows "2" and case 1
		// shows the not-elapsed text. Once elapsedDays exceeds 5, the days text is empty.
		long elapsed = activeAfterDays - elapsedDays;
		bool isPositive = elapsed < 0;
		switch (index)
		{
			case 0: // Days
				if (isPositive)
					return string.Empty;
				return elapsed.ToString();
			case 1: // Base
				return isPositive ? baseStringWhenElapsed : baseStringWhenNotElapsed;
			default: // Persistent
				// Caps the shown count at the target, so extra premium runs display as the target.
				if (timesInTheDay > numberOfRunsToCompleteObjective)
					return numberOfRunsToCompleteObjective.ToString();
				else
					return timesInTheDay.ToString();
		}
	}
}
