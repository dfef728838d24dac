/*
 * Shows how many of the named objectives are done, resolving the scene and manager lazily as the
 * single-objective version does. It then recolours the last listed objective's stroke, renderers
 * and texts from the counts.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveNumeric : InternationalizationStringParameter
{
	public SwapScene scene;
	public ObjectiveManager manager;
	public Objective objective;
	public string[] objectiveNames;
	public int managerReference;
	public Color normalColor = Color.black;
	public Color endedColor = Color.black;
	public Color failedColor = Color.red;
	public Color earlyColorText = Color.grey;
	public Color normalColorText = Color.black;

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
		int count=0;
		int failCount=0;
		int currentCount=0;
		Objective obj = null;
		// Counts overlap: a done or failed objective also adds to currentCount.
		foreach(string s in objectiveNames){
			obj = manager.objectives[s];
			if(obj.done){
				count++;
			}
			if(obj.failed){
				failCount++;
			}
			if(obj.current || obj.failed || obj.done){
				currentCount++;
			}
		}
		// The returned text is only the done count; failures are not shown.
		string oName = count.ToString();
		// The line is endedColor only when all are done and failedColor only when all have failed,
		// so 2 of 3 done stays normalColor.
		Color lineColor = count==objectiveNames.Length?endedColor:(failCount==objectiveNames.Length?failedColor:normalColor);
		if(obj.stroke!=null){
			obj.stroke.enabled = count==objectiveNames.Length || failCount==objectiveNames.Length;
		}
		if(obj.stroke){
			obj.stroke.line.material.color = lineColor;
		}
		// As in the single-objective version, the early colour is used while none of the listed
		// objectives is current, done or failed yet.
		Color c = currentCount==0?earlyColorText:normalColorText;
		foreach(Renderer r in obj.renderers){
			r.material.color = c;
		}
		foreach(TextMesh t in obj.texts){
			t.color = c;
		}
		return oName;
	}

	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
