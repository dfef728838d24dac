/*
 * Formats one entry of the scene's ObjectiveManager.ObjectiveData, found under objeciveDataString,
 * and caches the scene on the first call. It returns "DEFAULT" when the stored data is not of that
 * type.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveData : InternationalizationStringParameter
{
	public ObjectiveManager.ObjectiveData.Entry entry;
	public string objeciveDataString = "objectives";

	protected SwapScene scene;
	
	public override string ToString ()
	{
		if(scene==null){
			scene = SwapScene.GetScene(transform);
		}
		ObjectiveManager.ObjectiveData oD = scene.data[objeciveDataString].data as ObjectiveManager.ObjectiveData;
		return oD==null?"DEFAULT":oD.ToString(entry,scene);
	}
	
	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
