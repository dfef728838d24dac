using UnityEngine;
using System.Collections;

/// <summary>
/// esse componente seta need for update como false quando acaba o proceso de refresh
/// associa ele ao need for update pra ficar menos ruim
/// espera tudo ser carregado pra n?o dar flick     
/// </summary>
public abstract class UpdaterWaiter : MonoBehaviour {
    /// <summary>
    /// start a coroutine to wait
    /// </summary>
    /// <returns></returns>
    /// 
    protected abstract IEnumerator doWaiter();

    public bool finished { get; protected set; }
    /// <summary>
    /// start the coroutine to wait
    /// </summary>
    /// 
    public void start() {
		// A new start cancels any wait in progress, so only the latest request sets finished.
		StopAllCoroutines();
		StartCoroutine(doWaiterHelper());
    }

	protected IEnumerator doWaiterHelper() {
		finished = false;
		// finished only becomes true after the subclass routine ends; a stopped routine leaves it
		// false.
		yield return StartCoroutine(doWaiter());
		finished = true;
	}
}
