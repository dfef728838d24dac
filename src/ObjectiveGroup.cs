/*
 * Composite objective: it is current or failed when any child is, and done only when every child
 * is. An empty array makes it done but never current or failed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveGroup : Objective
{
	public Objective[] objectives;

	public override bool current
	{
		get {
			foreach (Objective objective in objectives)
				if (objective.current)
					return true;
			return false;
		}
	}

	public override bool failed
	{
		get {
			foreach (Objective objective in objectives)
				if (objective.failed)
					return true;
			return false;
		}
	}

	public override bool done
	{
		get { 
			foreach (Objective objective in objectives)
				if (!objective.done)
					return false;
			// Latches the stored flag once all children have finished.
			_done = true;
			return true;
		}
		set {
			base.done = value;
		}
	}
}
