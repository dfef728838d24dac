using UnityEngine;

/// <summary>
/// Objective done once a day; the done flag is saved as the parameter, "0" or "1".
/// </summary>
public class ObjectiveSimple : Objective
{
	public override void reset(int numDays)
	{
		base.reset(numDays);
		_param = "0";
	}

	protected override void parameterSet()
	{
		try
		{
			_done = System.Convert.ToInt32(_param) != 0;
		}
		catch{}
	}

	protected override void doneTrigger()
	{
		base.doneTrigger();
		_param = "1";
	}
}
