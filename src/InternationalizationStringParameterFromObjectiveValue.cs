/*
 * Returns an objective's ToString for display. On the first call it resolves and caches the scene,
 * the manager by Reference id and the objective by dynamic index or name.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveValue : InternationalizationStringParameter
{
	public SwapScene scene;
	public ObjectiveManager manager;
	public Objective objective;
	public int dynamic = -1;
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
				objective = manager.dynamicObjectives[dynamic];
			}else if(objective==null){
				objective = manager.objectives[objectiveName];
			}
		}
		// Calls the parameterless ToString, so ToString(int) overrides such as the illness status
		// are not used here.
		return objective.ToString();
	}
	
	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
