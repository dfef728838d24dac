/*
 * Objective that counts buggy runs per day, keeping the run count in _param. It is done after
 * numberOfRunsToCompleteObjective runs, and once numberOfNormalRuns are used, further runs need
 * premium. endInitialization consumes a finished BuggyMover.end result, adding its points and
 * coins to the saved data and counting one run.
 */
using UnityEngine;
using System;

public class ObjectiveBuggy : Objective
{
	public string objectsDataString = "objects";
	public int numberOfRunsToCompleteObjective = 2;
	public int numberOfNormalRuns = 2;
	public float partialRecurrencePoints;

	protected ObjectsData objectsData;
	protected BabyStatusData babyStatusData;

	public int timesInTheDay{
		get;
		protected set;
	}

	public bool canRun{
		get{
			return timesInTheDay<numberOfNormalRuns || objectsData.premium;
		}
	}

	protected void Start(){
		SwapScene s = SwapScene.GetScene();
		objectsData = s.data[objectsDataString].data as ObjectsData;
		babyStatusData = s.data[babyStatusDataString].data as BabyStatusData;
	}

	public override void tryDone ()
	{
		// Each run can add partial points even after the objective is done; the base done setter
		// may still refuse done when the objective is not current.
		timesInTheDay++;
		_param = timesInTheDay.ToString();
		if(!done && numberOfRunsToCompleteObjective<=timesInTheDay){
			done = true;
		}
		if(partialRecurrencePoints!=0)
			manager.addPoints(this,(int)(manager.parentPoints*partialRecurrencePoints),false,coins,true);
		if(manager){
			manager.change();
		}
	}

	public override void reset (int numDays)
	{
		base.reset (numDays);
		timesInTheDay=0;
		_param="0";
		parameterSet();
	}

	public override string ToString ()
	{
		// Capped for display: 3 runs against a target of 2 shows 2.
		return timesInTheDay>numberOfRunsToCompleteObjective?numberOfRunsToCompleteObjective.ToString():timesInTheDay.ToString();
	}

	protected override void parameterSet ()
	{
		try{
			timesInTheDay = Convert.ToInt32(_param);
			_done = numberOfRunsToCompleteObjective<=timesInTheDay;
		}catch{
		}
	}

	public override void endInitialization ()
	{
		base.endInitialization ();
		if(BuggyMover.end==null) return;
		if(objectsData==null){
			Start();
		}
		babyStatusData.parentPoints += BuggyMover.end.points;
		objectsData.winCoins += BuggyMover.end.coins;
		tryDone();
		babyStatusData.change();
		objectsData.change();
		// Cleared so the same result is not applied twice.
		BuggyMover.end = null;
	}
}
