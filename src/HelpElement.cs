using UnityEngine;

/// <summary>
/// One help entry of HelpAction: among the entries that are actived, those of the highest
/// priority are candidates, and the chosen one runs its actions on the sequence, which reports
/// the end to the HelpAction.
/// </summary>
public class HelpElement : MonoBehaviour {
	public int priority;
	public Sequence sequence;
	public SequenceAction[] actions;

	public virtual bool actived {
		get {
			return true;
		}
	}

	public void execute(HelpAction helpAction) {
		sequence.executeActions(actions, helpAction);
	}
}
