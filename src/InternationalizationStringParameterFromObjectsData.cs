/*
 * Shows a value from the scene's ObjectsData: for Coins, the number of unused coins; any other
 * entry yields "DEFAULT". The scene is found on the first call and cached, and changeScene
 * replaces it.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectsData : InternationalizationStringParameter
{
	public enum Entry {Coins};
	public Entry entry;
	public string objectsDataString = "objects";

	protected SwapScene scene;
	
	public override string ToString ()
	{
		if(scene==null){
			scene = SwapScene.GetScene(transform);
		}
		ObjectsData oD = scene.data[objectsDataString].data as ObjectsData;
		switch(entry){
		case Entry.Coins:
			return oD.unusedCoins.ToString();
		}
		
		return "DEFAULT";
	}
	
	public void changeScene(SwapScene newScene){
		scene = newScene;
	}
}
