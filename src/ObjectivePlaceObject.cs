/*
 * Asks the player to place one object, chosen at random among the entries marked forBaby. The
 * chosen entry is linked back to this objective and described through localized keys built from
 * basePlace and baseObject. _param stores "<object index> <done flag>", and parameterSet finds the
 * entry by index and moves the link to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ObjectivePlaceObject : ObjectiveSimple
{
	public ObjectViewerInfo[] objects;

	protected ObjectViewerInfo obj;

	protected InternationalizationBase internationalization;
	public string basePlace = "objective_place_", baseObject = "objective_obj_";

	protected System.Random r = new System.Random();

	public override string ToString(int i)
	{
		if (internationalization == null)
			internationalization = SwapScene.GetScene(null).internationalization;

		// Returns an empty string until an object has been chosen or restored.
		if (obj == null)
			return string.Empty;

		switch (i) {
			case 0:
				return internationalization.getValue(basePlace + obj.placeIndex);
			default:
				return internationalization.getValue(baseObject + obj.index);
		}
	}

	public override int weight 
	{
		// The weight equals the number of forBaby entries, so the manager draws this objective
		// more often when it has more choices.
		get { return objects.Where(x => x.forBaby).ToList().Count; } 
	}
	
	public override void reset (int numDays)
	{
		base.reset (numDays);

		// Revert old chosen
		if (obj != null)
			obj.objective = null;

		// Choose a new one at random
		ObjectViewerInfo[] candidates = objects.Where(x => x.forBaby).ToArray();
		// The previous entry's link is cleared first, so only the newly chosen entry points at
		// this objective.
		obj = candidates[r.Next(candidates.Length)];
		obj.objective = this;
		_param = obj.index + " 0";
	}
	
	protected override void parameterSet()
	{
		try
		{
			// Split without separators splits on whitespace.
			string[] values = _param.Split();

			if (obj != null)
				obj.objective = null;

			ObjectViewerInfo foundObj = null;
			foreach (ObjectViewerInfo candidate in objects) {
				// The index is compared as text against the first field.
				if (candidate.index == values[0]) {
					foundObj = candidate;
					break;
				}
			}

			if (foundObj != null) {
				_done = !(System.Convert.ToInt32(values[1]) == 0);
				obj = foundObj;
				obj.objective = this;
			} else {
				_done = false;
				obj = null;
				obj.objective = this;
			}
		}
		catch{}
	}
	
	protected override void doneTrigger()
	{
		// Keeps the index from the value held before base.doneTrigger runs, then marks the
		// objective done with "1".
		string param = _param;
		base.doneTrigger();
		_param = param.Split()[0] + " 1";
	}
}
