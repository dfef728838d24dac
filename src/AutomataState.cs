/*
 * Base for automaton states that track three flags: entered, registered and acquired. Register,
 * UnRegister, Acquire and Release check their flag first, so a repeated call does not rerun its
 * hook. Enter registers before OnEnter and Exit unregisters after OnExit, so both hooks run while
 * registered. The finalizer calls Release.
 */
using UnityEngine;

public abstract class AutomataState
{
	public Automata automata;
	protected bool entered;
	protected bool registered;
	protected bool acquired;
	
	public AutomataState(Automata autom)
	{
		automata = autom;
		entered = false;
		registered = false;
	}
	
	public void Enter()
	{
		Register();
		
		OnEnter();
		
		entered = true;
	}
	
	public void Exit()
	{
		OnExit();
		
		entered = false;
		
		UnRegister();
	}
	
	protected virtual void OnEnter()
	{
	}
	
	protected virtual void OnExit()
	{
	}
	
	public void Register()
	{
		if (registered)
			return;
		
		OnRegister();
		
		registered = true;
	}
	
	public void UnRegister()
	{
		if (!registered)
			return;
		
		OnUnRegister();
		
		registered = false;
	}
	
	protected virtual void OnRegister()
	{
	}
	
	protected virtual void OnUnRegister()
	{
	}
	
	public void Acquire()
	{
		if (acquired)
			return;
		
		OnAcquire();
		
		acquired = true;
	}
	
	public void Release()
	{
		if (!acquired)
			return;
		
		// Unregistering first means OnRelease never runs while the state is still registered.
		UnRegister();
		
		OnRelease();
		
		acquired = false;
	}
	
	protected virtual void OnAcquire()
	{
	}
	
	protected virtual void OnRelease()
	{
	}
	
	/// <summary>
	/// Acquires temporarily for OnReset if not already held, then restores the previous acquired
	/// and registered state.
	/// </summary>
	public void Reset()
	{
		bool lastAcquired = acquired;
		bool lastRegistered = registered;
		if (!lastAcquired)
			Acquire();
		
		OnReset();
		
		if (!lastAcquired)
			Release();
		// Restores the registration that the Release above removed.
		if (lastRegistered)
			Register();
	}
	
	protected virtual void OnReset()
	{
	}
	
	~AutomataState()
	{
		Release();
	}
}
