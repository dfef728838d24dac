using UnityEngine;

/// <summary>
/// classe de evento que dispara tanto na entrada do game quanto na entrada do tempo relativo de game
/// </summary>
/// 
public class GrowthEventRepeated : GrowthEvent {
	
	/// <summary>
	/// objeto a quem o comportamento deve comunicar das mudan?as no caso do objeto estar ativado
	/// </summary>
	/// 
	public GameObject[] targets;

	/// <summary>
	/// objeto a quem o comportamento deve comunicar das mudan?as no caso do objeto n?o estar ativado ou n?o
	/// </summary>
	/// 
	public GameObject[] broadcastTargets;

	/// <summary>
	/// unidadade de tempo a ser a??o de avan?o de fato
	/// </summary>
	/// 
    public int executeEvery = 28800;

	/// <summary>
	/// ultimo tempo avan?ado que o objeto disparou o evento de mudan?a
	/// </summary>
	/// 
    long lastTimes = -1;

	/// <summary>
	/// objeto que dita o evento comunicado aos componentes
	/// </summary>
	/// 
	public struct Event {
        /// <summary>
        /// nome
        /// </summary>
        public string name;
        /// <summary>
        /// vezes desde a origem
        /// </summary>
        public long times;

        /// <summary>
        /// vezes anteriores da origem
        /// </summary>
        public long oldTimes;
	}

	/// <summary>
	/// acionar a fun??o de teste de execu??o do growth, s? acionando quando bate exatamente o tempo de execu??o
	/// </summary>
	/// <param name="oldTime">tempo antigo.</param>
	/// <param name="time">tempo atual.</param>
	/// 
	protected override void tryEvent(long oldTime, long time)
    {
        // Fires once for each new whole multiple of executeEvery. Example: with 28800, times
        // 100000 gives 3, so nothing is sent again until 115200.
        long times = time / executeEvery;
        // A new instance starts at -1, so its first call always sends the event.
        if (lastTimes == times)
            return;

        lastTimes = times;

        Event evt;
		evt.name = eventName;
		evt.times = times;
        evt.oldTimes = oldTime / executeEvery;

		foreach (var t in targets) {
			t.SendMessage("growthRepeatedEvent", evt, SendMessageOptions.DontRequireReceiver);
		}
		foreach (var t in broadcastTargets) {
			t.BroadcastMessage("growthRepeatedEvent", evt, SendMessageOptions.DontRequireReceiver);
		}
	}
}
