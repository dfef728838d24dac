/*
 * Produces the localized action text of one objective and, as a side effect, recolours that
 * objective's stroke, renderers and texts to show its state. The scene, the ObjectiveManager and
 * the objective are resolved lazily on the first call and cached. The manager is found by matching
 * a Reference id on the scene, and the objective by a current dynamic slot or by name.
 */
using UnityEngine;
using TMPro;

public class InternationalizationStringParameterFromObjective : InternationalizationStringParameter
{
	public SwapScene scene;
	public ObjectiveManager manager;
	public Objective objective;
	public int dynamic = -1;
	public bool overrideColors;
	public Color normalColor = Color.black;
	public Color endedColor = Color.black;
	public Color failedColor = Color.red;
	public Color earlyColorText = Color.grey;
	public Color normalColorText = Color.black;
	public int managerReference;
	public string objectiveName;

	protected TextMeshPro[] textMeshes;
	
	public override string ToString ()
	{
		if(scene==null){
			scene = SwapScene.GetScene(transform);
		}
		if(manager==null){
			// Only the first Reference with a matching id is used; if none matches, manager stays
			// null.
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
			try{
				if(dynamic>=0){
					objective = manager.currentDynamicObjectives[dynamic];
				}else{
					objective = manager.objectives[objectiveName];
				}
				// Shared colours from a parent InternationalizationObjectiveColors replace the
				// inspector ones unless overrideColors is set.
				if(!overrideColors){
					InternationalizationObjectiveColors iOC = GetComponentInParent<InternationalizationObjectiveColors>();
					if(iOC!=null){
						normalColor = iOC.normalColor;
						endedColor = iOC.endedColor;
						failedColor = iOC.failedColor;
						earlyColorText = iOC.earlyColorText;
						normalColorText = iOC.normalColorText;
					}
				}
			}catch{
				// Any lookup failure, such as a missing name or index, yields an empty string, and
				// the lookup runs again on the next call.
				return string.Empty;
			}
		}
		string oName = scene.internationalization.getValue(objective.showedObjective.actionString);
		if(objective.stroke!=null){
			objective.stroke.actived = objective.actived;
		}
		// Done wins over failed for the line colour, and inactive objectives always get
		// normalColor with the stroke off.
		Color lineColor = (objective.done&&!objective.inactive())?endedColor:((objective.failed&&!objective.inactive())?failedColor:normalColor);
		if(objective.stroke!=null){
			objective.stroke.enabled = (objective.done&&!objective.inactive()) || (objective.failed&&!objective.inactive());
		}
		if(objective.stroke!=null){
			objective.stroke.line.material.color = lineColor;
		}
		Color c = (objective.current || objective.failed || objective.done) && !objective.inactive()?normalColorText:earlyColorText;
		foreach(Renderer r in objective.renderers){
			r.material.color = c;
		}
		foreach(TextMesh t in objective.texts){
			t.color = c;
		}
		foreach(TextMeshPro t in objective.textsPro){
			t.color = c;
		}
		// Texts under the stroke are gathered once and reused on every later call.
		if(textMeshes==null){
			textMeshes = objective.stroke!=null?objective.stroke.GetComponentsInChildren<TextMeshPro>():new TextMeshPro[0];
		}
		foreach(TextMeshPro t in textMeshes){
			t.color = c;
		}
		return oName;
	}

	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
