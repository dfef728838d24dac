/*
 * Input waiter that lets the player skip a text animation: action shows all text, swaps the wait
 * and marks the dialogue sequence as having input. When the formatter sets finished, changeWait
 * runs action itself.
 */
using UnityEngine;

[RequireComponent(typeof(FontFormatterBase))]
public class SkipFontAnimation : WaitForInput
{
	[HideInInspector]
	public bool finished;

	public SequenceDialogue sequence;

	protected FontFormatterBase formatter;

	protected void Start()
	{
		formatter = GetComponent<FontFormatterBase>();
	}

	protected void OnEnable()
	{
		base.OnEnable();
		finished = false;
	}
	
	protected override bool changeWait()
	{
		if(finished)
			action();
		
		return finished;
	}
	
	protected override void action()
	{
		formatter.showAll();
		
		swapWait();
		
		if(sequence != null)
			sequence.receivedInput = true;
	}
}
