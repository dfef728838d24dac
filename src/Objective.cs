/*
 * Base for daily objectives tracked by an ObjectiveManager. An objective is current while it is
 * initialized, enabled by baseObjective or actived, within its start/stop time, and neither done
 * nor inactive; it fails when past its stop time while not done, or when the manager reports it
 * failed. The first time done is set to true, doneTrigger runs and awards points and coins through
 * manager.addPoints, and every done or parameter change notifies the manager. Subclasses keep
 * extra state in the _param string and react to it in parameterSet.
 */
using UnityEngine;
using System;
using TMPro;

public class Objective : MonoBehaviour
{
	public bool endObjective = true;

	public bool endWithGroup = true;

	public bool withTimeInSync;

	public bool withShouldBeCurrentInSync = true;
	
	public bool withDoneInShouldBeCurrentInSync = true;
	
	public int notificationId = -1;

	public bool showOnlyAtEnd = true;
	
	public float partialPoints = 1f;

	public string babyStatusDataString = "babyStatus";

	public string missingDaysFormatter = "objective{0}MissingDays";

	public ObjectiveManager manager;

	public ObjectiveShower shower;

	public string objectiveName;

	public bool baseObjective;

	public int startTime;

	public int stopTime;

	public string actionString;

	public ObjectiveGroup group;

	public bool forceChangeAnimation;

	public Renderer[] renderers;

	public TextMesh[] texts;

	public TextMeshPro[] textsPro;

	public FontStroke stroke;

	public bool alwaysActive;
	
	public bool allDay;

	public bool updatePoints;

	public bool unselectable;

	public bool neverFail;

	public bool triggerDoneIfNotCurrent;

	public int coins;

	public string baseNameTitleNotification;

	public string baseNameStringNotification;

	public bool continuous;

	public bool skipPoints;

	[HideInInspector]
	public bool goDone;

	protected bool internallyActived;

	protected BabyStatusData babyStatus;

	public long activeAfterDays;

	protected bool triggering;

	protected bool _actived;

	protected bool _done;

	protected bool initialized;

	protected string _param=string.Empty;

	protected long elapsedDays{
		get{
			if(babyStatus==null){
				babyStatus = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
			}
			// Whole days since the baby status was created, using local time: 36 hours gives 1.
			return (DateTime.Now.Subtract(babyStatus.creationTime).Ticks/TimeSpan.TicksPerSecond)/86400;
		}
	}

	public virtual int weight{
		get {
			return 1;
		}
	}

	public virtual Objective showedObjective{
		get {
			return this;
		}
	}

	public virtual void tryDone(){
		if(inactive()) return;
		done = true;
	}
	
	public virtual void testGoDone(){
	}

	public virtual bool generable{
		get {
			return true;
		}
	}
	
	public virtual bool actived{
		get{
			// Reads as ((baseObjective||_actived) && initialized && !inactive()) ||
			// internallyActived, so internallyActived alone makes the objective active.
			return (baseObjective||_actived) && (initialized && !inactive()) || internallyActived;
		}
		set{
			// A baseObjective cannot be deactivated, and the component's enabled flag follows the
			// result.
			_actived = value || baseObjective;
			enabled = _actived;
		}
	}

	public virtual bool done{
		get{
			testGoDone();
			return _done;
		}
		set{
			// Ignored unless the objective is current, triggerDoneIfNotCurrent is set, or the
			// manager is in doneSetup.
			if(!current && !triggerDoneIfNotCurrent && !manager.doneSetup) return;
			// updatePoints is raised only around this change, so trigger awards points for it.
			updatePoints = true;
			// Only a false-to-true change triggers, so setting done twice awards points once.
			bool trig = !_done && value;
			_done = value;
			if(trig){
				doneTrigger();
			}
			updatePoints = false;
			if(manager){
				manager.change();
			}
		}
	}



	public virtual bool failed{
		get{
			return neverFail?false:(initialized && ((!done && !allDay && manager.tooLate(stopTime)) || manager.isObjectiveAlreadyFailed(this)));
		}
	}

	public virtual bool current{
		get{
			return shouldBeCurrent() && canBeCurrent();
		}
	}

	public virtual bool currentForSync{
		get{
			return (!withShouldBeCurrentInSync || shouldBeCurrentInSync()) && canBeCurrent();
		}
	}

	public virtual long missingDays{
		get{
			return calculateMissingDays();
		}
	}
	
	protected long calculateMissingDays(){
		// Positive while still inactive: activeAfterDays 3 with 1 day elapsed gives 2.
		return activeAfterDays - elapsedDays;
	}
	
	public void pubblicateMissingDay(){
		InternationalizationNamedParameter.setupValue(string.Format(missingDaysFormatter,objectiveName),missingDays.ToString());
	}
	
	public virtual bool shouldBeCurrent(){
		return initialized && (baseObjective || _actived)  && (alwaysActive || manager.inTime(startTime,stopTime)) && !done && !inactive();
	}
	
	public virtual bool shouldBeCurrentInSync(){
		return initialized && (baseObjective || _actived)  && (alwaysActive || manager.inTime(startTime,stopTime)) && (!withDoneInShouldBeCurrentInSync || !done) && !inactive();
	}
	
	protected virtual bool canBeCurrent(){
		return !inactive() && (!withTimeInSync || alwaysActive || manager.inTime(startTime,stopTime));
	}
	
	public virtual string parameter{
		get{
			return _param;
		}
		set{
			_param = value;
			parameterSet();
			if(initialized)
				manager.change();
		}
	}
	
	public virtual bool inactive(){
		return elapsedDays < activeAfterDays;
	}
	
	public virtual void reset (int numDays)
	{
		_done = false;
		init();
	}

	public virtual void init ()
	{
		initialized = true;
	}

	public virtual void endInitialization ()
	{
	}

	public virtual void trigger (bool force=false)
	{
		// Without a group, the award uses this objective's own coins and endObjective flag.
		if(group==null) endWithGroup = false;
		// Points are parentPoints scaled by partialPoints and truncated, so 10 × 0.5 gives 5;
		// skipPoints clears the last flag passed to addPoints.
		if(actived && updatePoints)
			manager.addPoints(this,(int)(manager.parentPoints * partialPoints),endObjective || (endWithGroup && group.done),endWithGroup?group.coins:coins,!skipPoints);
	}

	protected virtual void parameterSet ()
	{
	}

	protected virtual void doneTrigger ()
	{
		triggering = true;
		trigger();
		triggering = false;
	}

	public virtual string ToString (int index)
	{
		return string.Empty;
	}
}
