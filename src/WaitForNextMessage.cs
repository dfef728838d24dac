/*
 * Input waiter whose action tells the dialogue sequence that input arrived.
 */
using UnityEngine;

public class WaitForNextMessage : WaitForInput
{
	public SequenceDialogue sequence;

	protected override void action()
	{
		sequence.receivedInput = true;
	}
}
