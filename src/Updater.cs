using UnityEngine;

/// <summary>
/// classe que faz mensagem de atualizar pra todos objetos do game
/// </summary>
/// 
public class Updater : MonoBehaviour {

    /// <summary>
    /// classe que controla se ja carregou a informa??o nova.
    /// </summary>
    /// 
	public UpdaterWaiter waiter;

    /// <summary>
    /// em determinados ups, p objeto sendo mostrado pelo bookjump n?o recarrega quando passa p objeto proximo.
    /// isso ocorre pois o loader d objeto j? carregou a parada
    /// ent?o, tem que mandar um aviso que mesmo se n?o carregar ele o mande pra tela
    /// a flag disso ? essa array aqui
    /// </summary>
    /// 
    public MonoBehaviour[] updaterControls;

    /// <summary>
    /// the amount of frames passed since the update started.
    /// </summary>
    /// 
    protected int framesDone = 0;

    /// <summary>
    /// the amount of frames that we need to wait between a call to two updates.
    /// </summary>
    /// 
    public int updateFrames = 1;

    /// <summary>
    /// reset values on enable
    /// </summary>
    ///
    protected void OnEnable() {
		framesDone = 0;
	}

    /// <summary>
    /// try to do a fast update without animations nor any delay. 
    /// </summary>
    /// 
    public void tryFastUpdate() {
        bool anyUpdated = false;
        foreach (MonoBehaviour control in updaterControls) {
            // Every entry must implement UpdaterControl, otherwise this cast throws.
            UpdaterControl up = (UpdaterControl)control;
            if (up.updated()) {
                up.updateValue();
                anyUpdated = true;
            }
        }
        // Refresh is only sent when at least one control reported new data.
        if (anyUpdated) {
            BroadcastMessage("refresh", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// do a normal update
    /// this is not instant, it will take the time to update in every object that
    /// calls this function.
    /// to finalize the update process you need to wait until all children calls the update.
    /// </summary>
    /// 
    public void update() {
        //reset update
        if (waiter != null) {
            waiter.start();
		}

		framesDone = 0;
        // Turning the component back on restarts LateUpdate counting, which updateDone relies on.
        enabled = true;

        //do the update
        BroadcastMessage("refresh", SendMessageOptions.DontRequireReceiver);
	}

    /// <summary>
    /// increase the control counter (as we need to wait a few frames till we can
    /// finalize the update process)
    /// </summary>
    /// 
    protected void LateUpdate() {
		// The count stops at updateFrames, so it cannot overflow however long the object stays on.
		if (++ framesDone >= updateFrames) {
			framesDone = updateFrames;
		}
	}

    /// <summary>
    /// return if the update process has completed and we can finalize it.
    /// </summary>
    /// <returns></returns>
    /// 
    public bool updateDone() {
        // An object inactive itself or under an inactive parent never runs LateUpdate, so it is
        // reported as done so that callers do not wait forever.
        if (!gameObject.activeInHierarchy) {
            return true;
        }
        return framesDone >= updateFrames;
    }
}
