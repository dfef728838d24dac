/*
 * On selection, a remote box forces the scene manager to reload and update. A local box discards
 * the pending data update, goes back from box and stops the syncronizer.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class SyncBoxAction : MonoBehaviour {

	public TextBoxShowerSyncronizer syncronizer;
	public bool remote;
	public TextBoxShowerSync box;
		
	protected void ActionSelected()
	{
		SwapScene swappable = SwapScene.GetScene(transform);
		MySceneManager manager = swappable.manager;
		if(remote)
		{
			if(manager)
			{
				manager.reloadAndForceUpdate();
			}
		}
		else
		{
			if(manager)
			{
				manager.dataSync.discardUpdate();
			}
			BackStack.getBackStack().goBack(box);
			syncronizer.running = false;
		}
	}
}
