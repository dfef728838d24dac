/*
 * Chains diaper changes through nextDiaper: each reset places the next one's earliest start right
 * after this one's window and resets it in turn. An objective stays current only until the next
 * one's start time, and counts as failed after it. Every frame, Update checks inTime. Once it
 * holds, setupDiaper hands the baby's DiaperCheck to this objective or forwards it to the next
 * diaper, then disables the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDiaper : Objective
{
	public int startInitTime;
	public int stopInitTime;
	public int duration;

	public ObjectiveDiaper nextDiaper;

	public Transform baby;
	public DiaperConfigurator diaperConfigurator;

	protected int currentTime;
	protected DiaperCheck diaperCheck;
	
	public override void reset(int numDays)
	{
		System.Random r = new System.Random();
		base.reset(numDays);
		
		currentTime = r.Next(startInitTime, stopInitTime);
		
		_param = "0 " + currentTime.ToString();

		if (nextDiaper != null) {
			// For example, a start of 3600 with a duration of 1800 makes the next diaper start no
			// earlier than 5400.
			nextDiaper.startInitTime = currentTime + duration;
			nextDiaper.reset(numDays);
		}
	}

	public bool inTime
	{
		get {
			if (failed)
				return false;
			// tooLate must report this diaper's own time as passed, and the next diaper must not
			// be done, failed or itself in time.
			if (!manager.tooLate(currentTime))
				return false;
			if (nextDiaper != null) {
				if (nextDiaper.done || nextDiaper.failed || nextDiaper.inTime)
					return false;
			}
			return current;
		}
	}

	protected override void parameterSet()
	{
		try
		{
			string[] values = _param.Split(' ');
			currentTime = System.Convert.ToInt32(values[1]);
			_done = !(System.Convert.ToInt32(values[0]) == 0);
		}
		catch{}
	}

	protected override void doneTrigger()
	{
		base.doneTrigger();
		_param = "1 0";
	}

	public override bool failed {
		get {
			if (nextDiaper == null)
				return base.failed;
			else
				return base.failed || manager.tooLate(nextDiaper.startTime);
		}
	}

	public override bool current
	{
		get {
			if (nextDiaper == null)
				return base.current;
			else
				return base.current && !manager.tooLate(nextDiaper.startTime);
		}
	}

	protected void Update()
	{
		if (inTime)
			setupDiaper();
	}

	public void setupDiaper()
	{
		diaperCheck = baby.GetComponentInChildren<DiaperCheck>();
		diaperCheck.objective = this;
		// The last diaper of a chain drives the dirty flag even when it is no longer current.
		if (current || nextDiaper == null) {
			diaperCheck.dirty = !done;
		} else if (failed) {
			nextDiaper.setupDiaper();
		}

		// Disabling the component stops Update, so the setup runs only once while it stays
		// disabled.
		enabled = false;

		if (diaperConfigurator != null)
			diaperConfigurator.act();
	}
}
