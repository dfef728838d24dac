/*
 * Owns every Objective below this object. load restores their saved parameters and the day's list
 * from ObjectiveData, generate picks a new set when the day number moves, and change writes all
 * parameters back. Fixed objectives are always in the day's set, while dynamic ones are drawn at
 * random by weight, up to dynamicNumber. addPoints credits parent points, happy points and coins
 * to the scene data and queues the objective's shower, which objectiveShower plays one at a time.
 * A coroutine refreshes the sorted list of failed objective names every rescanFailedObjectivesTime
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class ObjectiveManager : MonoBehaviour
{
	public string objectiveDataName = "objectives";
	public string babyStatusDataName = "babyStatus";
	public string objectsDataName = "objects";

	public SwapScene scene;
	public Transform baby;
	public GenerateChildren generateChildren;
	public FullscreenFade[] fades;

	public int secondsToChangeDay = 14400;
	public int dynamicNumber = 2;
	public int happyPoints = 50;
	public int parentPoints = 100;
	public int extraHappyPoints = 100;
	public int extraParentPoints = 200;
	public float rescanFailedObjectivesTime = 10;
	public float secondsBeforeShowing = 2;

	[HideInInspector]
	public bool doneSetup;
	[HideInInspector]
	public bool showBlocked;

	[HideInInspector]
	public List<Objective> fixedObjectives = new List<Objective>();
	[HideInInspector]
	public List<Objective> dynamicObjectives = new List<Objective>();
	[HideInInspector]
	public List<Objective> currentObjectives;
	[HideInInspector]
	public List<Objective> currentDynamicObjectives = new List<Objective>();
	[HideInInspector]
	public Dictionary<string, Objective> objectives;

	protected bool initialized;
	protected int currentCompleted;
	protected CharacterBase characterBase;
	protected ObjectiveData data;
	protected ObjectsData objectsData;
	protected bool inAddPoints;

	protected bool firstStart = true;
	
	public void pubblicateMissingDays()
	{
		// Calls any pubblicateMissingDay method on components of this GameObject.
		SendMessage("pubblicateMissingDay");
	}

	protected void updateFailedObjectives()
	{
		List<string> failedNames = new List<string>();
		foreach(Objective objective in currentObjectives) {
			if (objective.failed) {
				failedNames.Add(objective.objectiveName);
			}
		}

		// Sorting and removing duplicates gives a stable array. An unchanged set then compares
		// equal, which avoids a save on every scan.
		string[] newValue = failedNames.OrderBy(x=>x).Distinct().ToArray();

		// I act only if dirty
		if (!data.failedObjectives.SequenceEqual(newValue)) {
			data.failedObjectives = newValue;
			data.change();
		}
	}

	protected IEnumerator rescanFailedObjectivesCoroutine()
	{
		// The first scan runs one frame after the loop starts.
		yield return null;

		while (true) {
			updateFailedObjectives();
			yield return new WaitForSeconds(rescanFailedObjectivesTime);
		}
	}
	
	protected void rescanFailedObjectives()
	{
		// Restarts the loop so that a scan follows shortly after each load.
		StopCoroutine("rescanFailedObjectivesCoroutine");
		StartCoroutine(rescanFailedObjectivesCoroutine());
	}

	public int daysNumber
	{
		get { return data.daysNumber; }
	}

	public bool isObjectiveAlreadyFailed(Objective objective)
	{
		// Before load there is no data, so nothing counts as failed yet.
		if (data == null)
			return false;
		return data.failedObjectives.Contains (objective.objectiveName);
	}

	protected void load()
	{
		// Find objective data
		data = scene.data[objectiveDataName].data as ObjectiveData;

		// Find objects data
		objectsData = scene.data[objectsDataName].data as ObjectsData;
		
		// I find all the objective and save a reference to them in a Dictionary
		objectives = new Dictionary<string, Objective>();
		foreach (Objective objective in GetComponentsInChildren<Objective>(true)) {
			// Objectives are keyed by name. A repeated name keeps only the last one in the
			// dictionary, though both enter the fixed or dynamic list.
			objectives[objective.objectiveName] = objective;
			if (objective.baseObjective)
				fixedObjectives.Add(objective);
			else
				dynamicObjectives.Add(objective);
		}

		currentObjectives = new List<Objective>();

		data.secondsToChangeDay = secondsToChangeDay;
		foreach (KeyValuePair<string, string> pair in data.objectives) {
			if (!objectives.ContainsKey(pair.Key))
				continue;
			Objective objective = objectives[pair.Key];
			// When the day has changed, saved parameters from the previous day are applied only to
			// continuous objectives.
			if (data.currentDay != data.daysNumber && !objective.continuous)
				continue;

			objective.parameter = pair.Value;
		}

		foreach (string objname in data.currentObjectives) {
			if (objectives.ContainsKey(objname)) {
				Objective objective = objectives[objname];
				currentObjectives.Add(objective);

				objective.actived = true;
				if (!objective.baseObjective)
					currentDynamicObjectives.Add(objective);
				// Objectives flagged goDone here are completed further down, while doneSetup is
				// true.
				objective.testGoDone();
			}
		}

		data.secondsToChangeDay = secondsToChangeDay;

		// Setting up objectives
		foreach(Objective objective in GetComponentsInChildren<Objective>(true)) {
			// Every objective is initialized before generation. With nothing saved, a fresh set is
			// generated; otherwise the gap in days is passed to each reset.
			objective.init();
		}

		// Generaing new objectives
		if (!data.loaded)
			generate(0);
		else if (data.daysNumber != data.currentDay)
			generate(data.daysNumber - data.currentDay);

		// Duplicated initialization avoids "check done" to act during initialization.
		doneSetup = true;
		foreach (Objective objective in currentObjectives) {
			if (objective.goDone && !objective.done) {
				objective.goDone = false;
				objective.done = true;
			}
		}
		doneSetup = false;

		currentCompleted = 0;

		rescanFailedObjectives();
		foreach (Objective objective in GetComponentsInChildren<Objective>(true)) {
			objective.endInitialization();
		}
		change();

		// Only the first load starts the shower loop.
		if (firstStart) {
			StartCoroutine(objectiveShower());
			firstStart = false;
		}
	}

	protected bool getFade()
	{
		foreach (FullscreenFade fade in fades) {
			if (fade.factor > 0)
				return true;
		}
		return false;
	}

	protected IEnumerator objectiveShower()
	{
		yield return new WaitForSeconds(secondsBeforeShowing);
		while (true) {
			int step = 0;
			while (step < 2) {
				// Waits while the queue is empty, input is not in its base state, any fade is
				// visible or showing is blocked. Any such frame sets step back to 0.
				while (!data.showObjectives.Any() || !scene.inputStack.isInBasecondition() || getFade() || showBlocked) {
					step = 0;
					yield return null;
				}

				// The conditions must hold on two checks one frame apart before a notice is shown.
				if (step++ == 0)
					yield return null;
			}

			Objective next = data.showObjectives[0].objective;

			next.shower.showCoins = data.showObjectives[0].coins;
			data.showObjectives.RemoveAt (0);

			next.shower.show();
			
			// Only one notice is shown at a time; the next waits until the current one has
			// terminated.
			while (!next.shower.terminated) {
				yield return null;
			}
		}
	}

	protected void generate(int days)
	{
		System.Random r = new System.Random();
		currentObjectives = new List<Objective>();
		currentDynamicObjectives = new List<Objective>();

		// weighted repeats each dynamic objective weight times. With weights 3 and 1, the first
		// objective fills 3 of the 4 entries and so has more chances to come early in the shuffle.
		int remaining = dynamicNumber;
		List<Objective> weighted = new List<Objective>();
		data.failedObjectives = new string[] {};

		foreach (Objective objective in dynamicObjectives) {
			objective.actived = false;
			objective.reset(days);
			for (int i = 0; i < objective.weight; i++)
				weighted.Add(objective);
		}

		foreach (Objective objective in fixedObjectives) {
			objective.actived = false;
			currentObjectives.Add(objective);
			objective.reset(days);
		}

		// Ordering by a random key shuffles the list, and repeats of an already activated
		// objective are skipped. remaining is decremented only after a pick, so even with
		// dynamicNumber 0 one objective is drawn if any qualifies.
		foreach (Objective objective in weighted.OrderBy(x => r.Next()).Where(x => x.generable)) {
			if (objective.actived || objective.unselectable)
				continue;

			currentObjectives.Add(objective);
			currentDynamicObjectives.Add(objective);
			objective.actived = true;
			if (--remaining <= 0)
				break;
		}

		// Saves the names and stamps the current day, so Update stops regenerating until the day
		// number moves again.
		data.currentObjectives = currentObjectives.Select(x => x.objectiveName).ToArray();
		data.updateCurrentDay();
		change();

		doneSetup = true;
		// Pending completions are applied with doneSetup set, after the new set has been saved.
		foreach (Objective objective in currentObjectives) {
			if (objective.goDone) {
				objective.goDone = false;
				objective.done = true;
			}
		}
		doneSetup = false;
	}

	public void initialize()
	{
		if (initialized)
			return;
		initialized = true;

		characterBase = baby.GetComponentInChildren<CharacterBase>();
		load();
	}

	public void change()
	{
		// The first change triggers load, which calls change again; the flag is already set by
		// then, so the second call does not reload.
		initialize();

		// Rebuilds the whole map from every known objective, not only the current ones.
		data.objectives = new Dictionary<string, string>();
		foreach (KeyValuePair<string, Objective> pair in objectives)
			data.objectives[pair.Key] = pair.Value.parameter;
		data.change();
	}

	protected void Update()
	{
		initialize();
		// A day rollover triggers regeneration with the number of days that have passed.
		if (data != null && data.currentDay != data.daysNumber)
			generate(data.daysNumber - data.currentDay);
	}

	public void addPoints(Objective caller, int points, bool end, int coins, bool addExtraPoints = true)
	{
		// The flag is set while the completion check below reads each objective, so any nested
		// call made during that check returns without effect.
		if (inAddPoints)
			return;

		// This method may run before load, so data is fetched directly in order to queue the
		// notice.
		if (data == null)
			data = scene.data[objectiveDataName].data as ObjectiveData;

		if (caller.shower != null && (!caller.showOnlyAtEnd || end)) {
			ObjectiveData.ShowObjectiveStruct show = new ObjectiveData.ShowObjectiveStruct();
			show.objective = caller;
			// The notice's coin flag takes addExtraPoints as passed in, before the completion
			// check can clear it.
			show.coins = addExtraPoints;
			data.showObjectives.Add(show);
		}

		initialize();

		BabyStatusData babyStatus = scene.data[babyStatusDataName].data as BabyStatusData;
		babyStatus.parentPoints += points;
		// Only an ending call pays happy points and the objective's coins.
		if (end) {
			babyStatus.happyPoints += happyPoints;
			currentCompleted++;
			objectsData.winCoins += coins;
			objectsData.change();
		}

		// Extra points only when every objective is completed
		inAddPoints = true;
		foreach (Objective objective in currentObjectives) {
			if (!objective.done && !objective.inactive() && !objective.skipPoints) {
				addExtraPoints = false;
				break;
			}
		}
		inAddPoints = false;

		if (addExtraPoints) {
			babyStatus.parentPoints += extraParentPoints;
			babyStatus.happyPoints += extraHappyPoints;
		}
		babyStatus.change();
	}

	public bool inTime(int start, int stop)
	{
		initialize();
		return generateChildren.inTime(start, stop, false);
	}

	public bool tooLate(int stop)
	{
		float seconds = generateChildren.getSeconds(false);
		// secondsToChangeDay serves as the day boundary. With the default 14400 and stop 30000,
		// seconds of 31000 or 5000 count as too late, while 20000 does not. With stop 10000, 12000
		// counts as too late, while 20000 does not.
		if (stop > secondsToChangeDay)
			return seconds < secondsToChangeDay || seconds > stop;
		return seconds < secondsToChangeDay && seconds > stop;
	}

	/// <summary>
	/// Persisted objective state: the generation date, the current day, per-objective parameters,
	/// today's objective names and the failed names. dataStream does not write the show queue.
	/// </summary>
	public class ObjectiveData : BaseData
	{
		public int currentDay;

		// Time to separate two different days
		public int secondsToChangeDay;

		// The objectives you have today.
		public Dictionary<string, string> objectives = new Dictionary<string, string>();

		// DateTime of the last objective generation
		public DateTime date = DateTime.Now;

		// Objective names of the objectives generatedn
		public string[] currentObjectives = new string[] {};

		public string[] failedObjectives = new string[] {};

		// True if I already got them
		public bool loaded;

		public List <ShowObjectiveStruct> showObjectives = new List <ShowObjectiveStruct>();

		public enum Entry
		{
			DaysNumber,
		};
		
		// Move days of a number of days.
		public void changeDays(int days)
		{
			// Shifts the stored generation date by whole 24-hour steps; moving it forward lowers
			// daysNumber by the same count.
			date = date.Add(new TimeSpan(24*days, 0, 0));
		}

		public void reset()
		{
			date = DateTime.Now;
			objectives = new Dictionary<string, string>();
			currentDay = 0;
			currentObjectives = new string[] {};
		}
		
		public int daysNumber
		{
			get {
				// d becomes the last day start at or before date. With a boundary of 4:00 and date
				// at 02:00, d is 4:00 on the previous calendar day. The result counts whole days
				// from d to now.
				DateTime d = date.Date.AddSeconds(secondsToChangeDay);
				if (d > date)
					d = d.Add(new TimeSpan(-24, 0, 0));

				return (DateTime.Now - d).Days;
			}
		}

		// Update the current day registered
		public void updateCurrentDay()
		{
			currentDay = daysNumber;
		}
		
		// Datastream
		protected override void dataStream()
		{
			dataDateTime(ref date, "date", true);
			dataStringDictionary(ref objectives, "objectives", true);
			dataInt(ref currentDay, "lastDay", true);
			dataStringArray(ref currentObjectives, "currentObjectives", true);
			dataStringArray(ref failedObjectives, "failedbjectives", true);
			// loaded is derived rather than stored: it is true only when a non-empty list of
			// current names was read.
			loaded = currentObjectives.Length != 0;
		}
		
		public string ToString(Entry entry, SwapScene scene)
		{
			switch (entry) {
				case Entry.DaysNumber:
					return daysNumber.ToString();
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Queue entry that pairs an objective with the coin flag passed to its shower.
		/// </summary>
		public struct ShowObjectiveStruct
		{
			public Objective objective;
			public bool coins;
		}
	}
}
