using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Container of AutomataState objects: Create builds the states through OnCreate, Play enters the
/// current state (initialState the first time), setState exits the current state and enters the
/// next one. Quit exits without forgetting the current state, so a later Play resumes it; Reset
/// goes back to initialState.
/// </summary>
public class Automata
{
	public AutomataState initialState;
	public AutomataState currentState { get; protected set; }

	protected ArrayList banks;
	protected List<AutomataState> states;
	protected bool created;
	protected bool playing;

	public Automata(ArrayList banks)
	{
		this.banks = banks;
		states = new List<AutomataState>();
	}

	/// <summary>
	/// Builds the states and sets initialState; called once per Create.
	/// </summary>
	public virtual void OnCreate()
	{
	}

	public void addState(AutomataState state)
	{
		states.Add(state);
	}

	/// <summary>
	/// The new state becomes current before it is entered, so a state may call setState again
	/// from its own OnEnter.
	/// </summary>
	public void setState(AutomataState state)
	{
		if (playing && currentState != null)
			currentState.Exit();
		currentState = state;
		playing = true;
		state.Enter();
	}

	public void Create()
	{
		if (created)
			return;
		created = true;
		OnCreate();
		currentState = initialState;
	}

	public void Play()
	{
		if (playing)
			return;
		if (currentState == null)
			currentState = initialState;
		playing = true;
		currentState.Enter();
	}

	public void Acquire()
	{
		foreach (AutomataState state in states)
			state.Acquire();
	}

	public void Release()
	{
		foreach (AutomataState state in states)
			state.Release();
	}

	/// <summary>
	/// Quits and releases, then drops the states; the next Create builds them again.
	/// </summary>
	public void Destroy()
	{
		Quit();
		Release();
		states.Clear();
		currentState = null;
		initialState = null;
		created = false;
	}

	public void Quit()
	{
		if (!playing)
			return;
		playing = false;
		currentState.Exit();
	}

	/// <summary>
	/// The quit of a parent that runs this automata beside others.
	/// </summary>
	public void ExternQuit()
	{
		Quit();
	}

	/// <summary>
	/// Resets every state and returns to initialState; a playing automata enters it again.
	/// </summary>
	public void Reset()
	{
		bool wasPlaying = playing;
		Quit();
		foreach (AutomataState state in states)
			state.Reset();
		currentState = initialState;
		if (wasPlaying)
			Play();
	}
}
