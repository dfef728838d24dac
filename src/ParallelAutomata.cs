/*
 * An automaton state that runs a list of child automata side by side. Acquiring it creates and
 * acquires each child, and releasing it releases and destroys them. Entering plays them all, and
 * exiting calls ExternQuit on each. A child added later is brought to the state's current
 * lifecycle point through refreshAutomata.
 */
using System.Collections.Generic;

public class ParallelAutomata: AutomataState
{
    public List<Automata> automatas;

    public ParallelAutomata(Automata parent, List<Automata> automs= null):
        base(parent)
    {
        // A null argument gets a fresh empty list; a given list is stored by reference and stays
        // shared with the caller.
        if (automs == null)
        {
            automatas= new List<Automata>();
        }
        else
        {
            automatas= automs;
        }
    }

    /// <summary>
    /// Uses the inherited acquired and entered flags. A child added while acquired is created and
    /// acquired, and it is also played when the state is entered and entering is true. A child
    /// added while not acquired is released and destroyed.
    /// </summary>
    public void refreshAutomata(Automata automata, bool entering= true)
    {
        if (acquired)
        {
            automata.Create();
            automata.Acquire();
        }
        else
        {
            automata.Release();
            automata.Destroy();
        }
        if (entered && entering)
        {
            automata.Play();
        }
    }

    public void AddAutomata(Automata automata)
    {
        automatas.Add(automata);
        refreshAutomata(automata);
    }

    protected override void OnAcquire()
    {
        foreach (Automata automata in automatas)
        {
            automata.Create();
            automata.Acquire();
        }
    }

    protected override void OnRelease()
    {
        foreach (Automata automata in automatas)
        {
            automata.Release();
            automata.Destroy();
        }
    }

    protected override void OnEnter()
    {
        foreach (Automata automata in automatas)
        {
            automata.Play();
        }
    }

    protected override void OnExit()
    {
        foreach (Automata automata in automatas)
        {
            automata.ExternQuit();
        }
    }
}
