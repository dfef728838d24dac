/// <summary>
/// An automaton state that wraps one child automaton. The child is created and acquired with the
/// state, played on entry and quit on exit. On every entry after the first, the child is reset
/// while automaticReset is true. NextStateEnterSavingState arms a one-shot entry that uses its own
/// reset flag, and EnterSavingState enters with a temporary reset flag and then restores the old
/// one.
/// </summary>
public class ParentAutomata: AutomataState
{
    private Automata childAutomata;
    public bool automaticReset;

    private bool enteredOneTime; // It's useful to reset automata when entering just one time

    // Restore to the state that it was
    private bool nextStateEnterSaving;
    private bool nextStateAutomaticReset;

    public ParentAutomata(Automata parent, Automata child, bool autoReset= true):
        base(parent)
    {
        childAutomata= child;
        automaticReset= autoReset;
        enteredOneTime= false;
        nextStateEnterSaving= false;
        nextStateAutomaticReset= false;
    }

    protected override void OnAcquire()
    {
        childAutomata.Create();
        childAutomata.Acquire();
    }
    
    protected override void OnRelease()
    {
        childAutomata.Release();
        childAutomata.Destroy();
    }

    protected override void OnEnter()
    {
        // The armed flag is cleared before entering, so each call to NextStateEnterSavingState
        // produces only one saving entry.
        if (nextStateEnterSaving)
        {
            nextStateEnterSaving= false;
            EnterSavingState(nextStateAutomaticReset);
        }
        else
        {
            // The first entry never resets, because the child has not run yet.
            if (automaticReset && enteredOneTime)
            {
                childAutomata.Reset();
            }
            enteredOneTime= true;
            childAutomata.Play();
        }
    }

    public void NextStateEnterSavingState(bool autoReset= false)
    {
        nextStateEnterSaving= true;
        nextStateAutomaticReset= autoReset;
    }

    /// <summary>
    /// The caller's flag replaces automaticReset only while Enter runs; the saved value is put back
    /// afterwards.
    /// </summary>
    public void EnterSavingState(bool autoReset= false)
    {
        bool savedReset= automaticReset;
        automaticReset= autoReset;
        Enter();
        automaticReset= savedReset;
    }

    protected override void OnExit()
    {
        childAutomata.Quit();
    }

    protected override void OnReset()
    {
        childAutomata.Reset();
    }
}
