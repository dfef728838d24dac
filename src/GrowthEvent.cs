using UnityEngine;

/// <summary>
/// classe base de evento de espiral no qual provoca mudan?as em eventos na modelagem com o tempo da brincadeira
/// </summary>
/// 
public abstract class GrowthEvent : MonoBehaviour {
	
	/// <summary>
	/// nome do evento que se comunica
	/// </summary>
	/// 
	public string eventName;

	/// <summary>
	/// o td anterior que testou o evento
	/// </summary>
	/// 
	protected int lastTime;

	/// <summary>
	/// flag que indica se esse growthEvent tem ou n?o o seu start indicado
	/// </summary>
	/// 
	protected bool updatable = true;

	/// <summary>
	/// flag que indica se nunca foi executado esse growthEvent
	/// </summary>
	/// 
	protected bool firstTime;

	/// <summary>
	/// testar se o gameObject j? est? atualiz?vel
	/// </summary>
	/// <param name="oldTime">tempo velho.</param>
	/// <param name="time">time atual.</param>
	/// 
	protected bool isUpdatable(long oldTime, long time) {
		// With no start set the event can always update; otherwise it updates only after
		// updateEvery seconds. Example: 28800 is eight hours.
		return updatable || time - lastTime > updateEvery;
	}

	/// <summary>
	/// fun??o de testar a??o.
	/// </summary>
	/// <param name="oldTime">tempo velho.</param>
	/// <param name="time">tempo atual.</param>
	/// 
	protected abstract void tryEvent(long oltTime, long time);

	/// <summary>
	/// fun??o a ser wrappeada pro executar o evento
	/// </summary>
	/// <param name="oldTime">tempo velho.</param>
	/// <param name="time">tempo atual.</param>
	/// 
	public void tryEventWrapper(long oldTime, long time, bool ft) {
		firstTime = ft;
		// The updatable flag is recomputed on every call, so a value set inside tryEvent only
		// lasts until the next call.
		updatable = start == -1;
		// Events marked onlyOnStart run only on the first pass after initialization.
		if (!onlyOnStart || firstTime)
			tryEvent (oldTime, time);
	}
	
	/// <summary>
	/// tempo de anima??o em segundos em que o evento inicia
	/// </summary>
	/// 
	public int start = -1;

	/// <summary>
	/// tempo de anima??o em segundos em que o evento acaba
	/// </summary>
	/// 
	public int stop = -1;

	/// <summary>
	/// tempo de anima??o a ser percorrido que eu quero que o evento atualize
	/// </summary>
	/// 
	public int updateEvery = 28800;

    /// <summary>
    /// come?ar animando s? na primeira aparicao
    /// </summary>
    /// 
    public bool onlyOnStart;
}
