using UnityEngine;

/// <summary>
/// Run by ObjectiveDiaper.setupDiaper once the baby's DiaperCheck knows its objective: links the
/// diapers of the catalogue to that objective, so placing one (SlotPositioning.addObject) marks it
/// done.
/// </summary>
public class DiaperConfigurator : MonoBehaviour
{
	public Transform baby;
	public ObjectViewerInfo[] diapers;

	public void act()
	{
		ObjectiveDiaper objective = baby.GetComponentInChildren<DiaperCheck>().objective;
		foreach (ObjectViewerInfo diaper in diapers)
			diaper.objective = objective;
	}
}
