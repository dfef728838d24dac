/*
 * Keeps the character passed to initialize, and calls startBase and stopBase when the component is
 * enabled or disabled.
 */
using UnityEngine;

public class ChildrenBase : CharacterModifier
{
	protected Character character;
	
	public override void initialize(Character _character)
	{
		character = _character;
	}
	
	protected void Start()
	{

	}
	
	protected void OnEnable()
	{
		startBase();
	}
	
	protected void OnDisable()
	{
		stopBase();
	}
	
	public void startBase()
	{

	}

	public void stopBase()
	{
		
	}
}
