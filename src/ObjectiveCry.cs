/*
 * Picks a random start time on each reset and keeps the objective open for duration seconds from
 * there. calm marks it done only if it is current, not yet done and not failed. _param holds
 * "<done flag> <start time>".
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveCry : Objective
{
	public int startInitTime;
	public int stopInitTime;
	public int duration;
	protected int currentTime;
	
	public override void reset(int numDays)
	{
		System.Random r = new System.Random();
		base.reset(numDays);

		// System.Random.Next excludes its upper bound, so the start lies in [startInitTime,
		// stopInitTime).
		currentTime = r.Next(startInitTime, stopInitTime);
		
		_param = "0 " + currentTime.ToString();		
		
		startTime = currentTime;
		stopTime = currentTime + duration;
	}
	
	protected override void parameterSet()
	{
		try
		{
			string[] values = _param.Split(' ');
			currentTime = System.Convert.ToInt32(values[1]);
			_done = System.Convert.ToInt32(values[0]) >= 1;
		}
		catch{}
	}
	
	public void calm(float time)
	{
		if (!current || _done || failed)
			return;
		done = true;
	}

	protected override void doneTrigger()
	{
		base.doneTrigger();
		_param = "1 0";
	}
}
