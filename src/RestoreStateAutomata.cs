/// <summary>
/// A state that, on entry, arms the given ParentAutomata for a saving entry and switches the
/// automaton to it.
/// </summary>
public class RestoreStateAutomata: AutomataState
{
    private ParentAutomata restoreState;

    public RestoreStateAutomata(Automata automata, ParentAutomata state):
        base(automata)
    {
        restoreState= state;
    }

    protected override void OnEnter()
    {
        restoreState.NextStateEnterSavingState();
        automata.setState(restoreState);
    }
}
