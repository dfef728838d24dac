using UnityEngine;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// classe de gerencia por cima dos eventos de growth que ocorrem no game.
/// esse componente passa o tempo do game a frente e manda mensagem pra todos eventos com recorr?ncia de update. 
/// </summary>
/// 
public class GrowthManager : MonoBehaviour {

	public string[] skipEventNames;
	protected GrowthEvent[] events;
	protected BabyStatusData babyStatusData;
    protected bool initialized = false;

	                public  string babyStatusDataString = "babyStatus";

    /// <summary>
    /// step de update do growth. d? o tempo recorrente pra pegar o momento mais rapido pra atualiza?ao
    /// </summary>
    /// 
                public int    step                  = 60;

    /// <summary>
    /// valor de tempo falso para debug
    /// </summary>
    /// 
                public long   fakeDays              = -1;

    /// <summary>
    /// auxiliar para teste de carregamentos
    /// </summary>
    /// 
                protected bool firstTime            = true;

    /// <summary>
    /// retorna o tempo em segundos desde a tregua do personagem.
    /// </summary>
    /// 
	public long   time {
        get; protected set;
    }

    /// <summary>
    /// comparador
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    /// 
	protected int growthOrder(GrowthEvent a, GrowthEvent b) {
		int c = a.start.CompareTo (b.start);
		if (c != 0)
			return c;
		return a.stop.CompareTo (b.stop);
	}

    /// <summary>
    /// init the growth process only when some character is selected
    /// </summary>
    /// 
    public void initialize() {
        if (initialized)
            return;

		// Events whose name is in skipEventNames are removed before sorting.
		events = GetComponentsInChildren<GrowthEvent>().Where(
			x => System.Array.IndexOf(skipEventNames, x.eventName) < 0
		).ToArray();
		// Events run in order of start and then stop, so later stages are applied after earlier
		// ones.
		System.Array.Sort(events, growthOrder);
		
		babyStatusData = SwapScene.GetScene (transform).data [babyStatusDataString].data as BabyStatusData;

        // Ticks are 100 ns, so dividing by 10000000 gives whole seconds since creation.
        time = babyStatusData.lastGrowthCalculated.Subtract(babyStatusData.creationTime).Ticks / TimeSpan.TicksPerSecond;

        // mainCycle waits one frame before its first update, so firstUpdate below runs first and
        // sets the time.
        StartCoroutine(mainCycle());

        // firstTime is only true during the synchronous firstUpdate, so onlyOnStart events and
        // after-stop catch-up only happen there.
        firstTime = true;
        //fast update
        firstUpdate();
        
        firstTime = false;

        initialized = true;
	}

    /// <summary>
    /// rotina de what ? em n?s.
    /// basicamente ela ? uma fun??o de espera.
    /// espera o momento de atualizar o growth. nesse momento chama uma rotina pra p? fazer os avan?os de espirais.
    /// </summary>
    /// 
    /// <returns></returns>
    /// 
	protected IEnumerator mainCycle() {
        yield return null;

        while (true)
        {
            // Runs every frame; update returns at once until step seconds have passed.
            yield return StartCoroutine(update(true));
        }
	}

    /// <summary>
    /// fun??o de testar a parada
    /// </summary>
    /// <param name="testStep"></param>
    /// <returns></returns>
    /// 
	protected IEnumerator update(bool testStep = true) {
        DateTime now = DateTime.Now;
        long newTime = now.Subtract(babyStatusData.creationTime).Ticks / TimeSpan.TicksPerSecond;

        // Limits growth checks to one every step seconds, 60 by default.
        if (testStep && newTime - time < step) {
			yield break;
		}

        foreach (GrowthEvent e in events) {
            e.tryEventWrapper(time, newTime, firstTime);
            // Spreads the events over frames, one per frame, so a check does not stall a frame.
            if (testStep)
				yield return null;
		}

		time = newTime;
		// Saved so that the next run starts counting from this moment.
		babyStatusData.lastGrowthCalculated = now;
		babyStatusData.change ();
	}

    /// <summary>
    /// testar a fun??o de avanco do growth.
    /// ? feita na inicializa??o n?o tem espera, faz tudo se for mudado o tempo. o ritmo de atualiza??o.
    /// </summary>
    /// 
    protected void firstUpdate() {
        DateTime now = DateTime.Now;
        long newTime = now.Subtract(babyStatusData.creationTime).Ticks / TimeSpan.TicksPerSecond;
        if(fakeDays >= 0)
        {
            // The debug override replaces the real elapsed time with whole days in seconds, 86400
            // a day, only on this first pass. lastGrowthCalculated is still set to the real time.
            newTime = fakeDays * 3600 * 24;
        }
        foreach (GrowthEvent e in events) {
			e.tryEventWrapper (time, newTime, firstTime);
		}
        time = newTime;
        babyStatusData.lastGrowthCalculated = now;
        babyStatusData.change();
    }
}
