/*
 * Runs a scripted sequence, and is itself a SequenceAction that starts its own act when enabled.
 * After firstWait, it visits child objects sorted by name and, within each child, their
 * SequenceAction components in ascending order, awaiting each coroutine in turn. The tutorial flag
 * decides whether tutorial-only actions run, and tutorialOff can end tutorial mode once all
 * actions finish. Separately, executeActions runs an ad hoc list one action at a time. That list
 * can be registered on the scene back stack so back() can cut it short.
 */
using UnityEngine;
using System.Collections;
using System;

public class Sequence: SequenceAction, IBackStack {
	public SwapScene scene;
	public float firstWait = 2f;
	public string gameDataString = "game";
	public bool permitTutorial = true;
	public bool tutorialOff = false;
	public bool doTutorial = false;
	public GenerateChildren generateChildren;
	public SetupGUI gui;
	/// <summary>
	/// Read by the next doExecution: when set, that run is pushed on the scene back stack, and the
	/// flag is cleared so later runs are not.
	/// </summary>
	[HideInInspector]
	public bool withBack = false;

	/// <summary>
	/// True while an ad hoc list from executeActions runs; it blocks a second list and gates
	/// back().
	/// </summary>
	protected bool inExecution = false;
	protected SequenceAction currentAction;
	protected bool tutorialUpdated;
	protected Coroutine execution, actionExecution;

	/// <summary>
	/// Back is only consumed while an ad hoc list runs; stopping the list and its current action
	/// halts it, leaving the main sequence running, then the current action is told to undo its state.
	/// </summary>
	bool IBackStack.back() {
		if (!inExecution)
			return false;
		inExecution = false;
		StopCoroutine (execution);
		StopCoroutine (actionExecution);
		if (currentAction != null)
			currentAction.SendMessage ("back", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	protected void OnEnable() {
		StartCoroutine (act (scene));
	}

	/// <summary>
	/// Computes tutorial only once per component lifetime; act still recomputes it after the first
	/// wait.
	/// </summary>
	public void updateTutorial() {
		if (tutorialUpdated)
			return;
		GameData data = scene.data [gameDataString].data as GameData;
		tutorial = doTutorial || (data.withTutorial && permitTutorial);
		tutorialUpdated = true;
	}

	public override IEnumerator act(SwapScene scene) {
		updateTutorial ();
		yield return new WaitForSeconds (firstWait);
		scene.destroyer.cleanMemory ();
		GameData gameData = scene.data [gameDataString].data as GameData;
		// doTutorial forces tutorial mode and persists withTutorial through change() before any
		// action runs.
		if (doTutorial) {
			gameData.withTutorial = true;
			gameData.change ();
			tutorial = true;
		} else {
			tutorial = gameData.withTutorial && permitTutorial;
		}
		// Children are copied and sorted by name with string CompareTo, so '10' sorts before '2'
		// and names need padded numbers, e.g. '01', '02', '10'.
		Transform[] children = new Transform[transform.childCount];
		int counter = 0;
		foreach (Transform child in transform) {
			children[counter++] = child;
		}
		Array.Sort (children, delegate(Transform t1, Transform t2) {
			return t1.name.CompareTo (t2.name);
		});
		foreach (Transform child in children) {
			SequenceAction[] actions = child.GetComponents<SequenceAction>();
			Array.Sort (actions, delegate(SequenceAction sa1, SequenceAction sa2) {
				return sa1.order.CompareTo(sa2.order);
			});
			foreach (SequenceAction action in actions) {
				// An action runs only if it is not skipped and is active and enabled; one marked
				// tutorial runs only in tutorial mode.
				if (!action.skip && (!action.tutorial || tutorial || doTutorial) && action.isActiveAndEnabled)
					yield return StartCoroutine(action.act(scene));
			}
		}
		// Once all actions have finished, tutorialOff persists the end of the tutorial,
		// regenerates the children and refreshes the GUI when those references are set.
		if (tutorialOff) {
			gameData.withTutorial = false;
			gameData.withAccount = true;
			gameData.change ();
			if (generateChildren != null)
				generateChildren.generate ();
			tutorial = false;
			if (gui != null)
				gui.update ();
		}
		scene.destroyer.cleanMemory ();
		yield return null;
	}

	/// <summary>
	/// While another list is running the request is dropped, not queued.
	/// </summary>
	public void executeActions(SequenceAction[] actions, HelpAction helpAction = null) {
		if (!inExecution)
			execution = StartCoroutine (doExecution (actions, helpAction));
	}

	protected IEnumerator doExecution(SequenceAction[] actions, HelpAction helpAction=null) {
		inExecution = true;
		// withBack is captured before being cleared, so this same run knows to remove itself from
		// the stack at the end.
		bool onBackStack = withBack;
		if (withBack)
			scene.backStack.addToStack (this);
		withBack = false;
		foreach (SequenceAction action in actions) {
			currentAction = action;
			// actionExecution is kept so back() can stop the running action together with the
			// list.
			yield return actionExecution = StartCoroutine(action.act(scene));
		}
		// A run stopped by back() never reaches these lines, so the stack removal and
		// helpAction.terminated happen only on normal completion.
		if (onBackStack)
			scene.backStack.removeElement (this);
		if (helpAction != null)
			helpAction.terminated ();
		inExecution = false;
	}
}
