/*
 * Returns an objective's text for display: the whole ToString when stringIndex is negative,
 * otherwise ToString(stringIndex). The manager is found by Reference id and the objective by
 * dynamic slot or name, and both are cached after the first call.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveString : InternationalizationStringParameter
{
	public SwapScene scene;
	public ObjectiveManager manager;
	public Objective objective;
	public int dynamic = -1;
	public int stringIndex = -1;
	public int managerReference;
	public string objectiveName;

	public override string ToString ()
	{
		if(scene==null){
			scene = SwapScene.GetScene(transform);
		}
		if(manager==null){
			Reference[] refs = scene.GetComponents<Reference>();
			foreach(Reference r in refs){
				if(r.reference==managerReference){
					manager = r.referenced.GetComponent<ObjectiveManager>();
					break;
				}
			}
		}
		manager.initialize();
		if(objective==null){
			if(dynamic>=0){
				// Reads dynamicObjectives, not the currentDynamicObjectives list that the
				// colouring parameter uses.
				objective = manager.dynamicObjectives[dynamic];
			}else{
				objective = manager.objectives[objectiveName];
			}
		}
		return stringIndex<0?objective.ToString():objective.ToString(stringIndex);
	}
	
	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
