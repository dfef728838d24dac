using UnityEngine;

/// <summary>
/// classe que ouve ao update do growth com o objetivo de provocar mudan?as no tempo
/// </summary>
/// 
public class GrowthEventSimple : GrowthEvent {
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
    /// flag que indica se para de mudar quando chega no maximo de idade do personagem
    /// </summary>
    /// 
    public bool dontTriggetIfMaximumReached;

    /// <summary>
    /// maximo de idade do personagem ativo
    /// </summary>
    /// 
    public int maximum;

    /// <summary>
    /// personagem ativo
    /// </summary>
    /// 
	public CharacterBase character;

    /// <summary>
    /// objeto que representa o evento desta classe.
    /// </summary>
    /// 
    public struct Event {
        /// <summary>
        /// nome
        /// </summary>
        public string name;
        /// <summary>
        /// parametro de identifica??o aexata da posi??o atual do evento.
        /// normalmente variando de 0 a 1
        /// </summary>
        public float   parameter;
	}

    /// <summary>
    /// try to send te event to growth manager
    /// </summary>
    /// <param name="oldTime">tempo antigo</param>
    /// <param name="time">tempo atual</param>
    /// 
    protected override void tryEvent(long oldTime, long time)
    {
        // Before start nothing is sent; the flag is set so the first tick after start is let
        // through.
        if (time < start)
        {
            updatable = true;
            return;
        }

        if (dontTriggetIfMaximumReached && time > maximum)
        {
            return;
        }

        // Once past stop, only the first pass still sends, so the final state is drawn after a
        // reload.
        if (oldTime > stop && !firstTime)
            return;

        if (!isUpdatable(oldTime, time) && stop <= time)
            return;

		if (character != null)
			character.setupAnimationNow(false);

		float progress = 1;
		if (time < stop) {
            // Linear progress between start and stop. Example: start 0, stop 100, time 25 gives
            // 0.25. At or after stop it stays 1.
            progress = (float)(time - start) / (float)(stop - start);
        }

		Event evt;
		evt.name = eventName;
		evt.parameter = progress;

		foreach (var t in targets) {
			t.SendMessage("growthSimpleEvent", evt, SendMessageOptions.DontRequireReceiver);
		}
		foreach (var t in broadcastTargets) {
			t.BroadcastMessage("growthSimpleEvent", evt, SendMessageOptions.DontRequireReceiver);
		}
	}
}
