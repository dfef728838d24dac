using UnityEngine;

/// <summary>
/// classe de mostrador de objetos de modelagem que reage ao growth
/// </summary>
/// 
public class GrowthTooth : MonoBehaviour {
	
	/// <summary>
	/// change which tooth the current couple will grow
	/// </summary>
	/// 
	public int      increment = 0;
	/// <summary>
	/// modelagem que ? alvo desse componente
	/// </summary>
	/// 
	public Renderer target;
    /// <summary>
    /// bridge do sex do personagem atual
    /// controla o padrao de sorteio de dente por sexo
    /// </summary>
	protected BabyData babyData;
    /// <summary>
    /// valor de qual dente esse dente deve controlar.
    /// </summary>
    /// 
    protected int     tooth;
    /// <summary>
    /// string da bridge de baby
    /// </summary>
	    public  string babyDataString  ="baby";
    /// <summary>
    /// evento prefixo de captura do evento de dente
    /// </summary>
	    public  string teethEventBase    ="tooth";
    /// <summary>
    /// par de dentes controlado por esse componente
    /// </summary>
	public int    couple = 1; // = 0 uses babyData.firstTooth

    /// <summary>
    /// inicializadorr da array de dentes, inicializa individualmente o dente que esse componente rege
    /// </summary>
    /// 
    protected System.Random r = new System.Random();
	/// <summary>
	/// Couple 0 or less uses firstTooth; couple n uses slot n - 1 of teethNextCouples.
	/// </summary>
	protected void initialize() {
		babyData = SwapScene.GetScene (transform).data [babyDataString].data as BabyData;

        //utilizando random no set dos dentes
		if (couple <= 0) {
			// Any value other than 0 or 1 counts as not chosen yet, so the random side is picked
			// once and saved.
			if (babyData.firstTooth != 0 && babyData.firstTooth != 1) {
				babyData.firstTooth = r.Next(0, 2);

				babyData.change ();
			}
			tooth = babyData.firstTooth;
		}
		else {
			// Grows the saved array to hold this couple and fills new slots with -1 so they get a
			// random pick below.
			if (babyData.teethNextCouples.Length < couple) {
				int[] couples = new int[couple];
				for (int i = 0; i < couple; ++ i) {
					couples [i] = (babyData.teethNextCouples.Length > i ? babyData.teethNextCouples [i] : -1);
				}
				babyData.teethNextCouples = couples;
			}

			if (babyData.teethNextCouples [couple - 1] != 0 && babyData.teethNextCouples [couple - 1] != 1) {
                babyData.teethNextCouples [couple - 1] = r.Next(0, 2);

				babyData.change ();
			}
			tooth = babyData.teethNextCouples [couple - 1];
		}
	}

	/// <summary>
	/// aviso a renderizacao do dente, inicializando a array
	/// </summary>
	/// <param name="evt">Evt.</param>
	protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		if (babyData == null) {
			initialize ();
		}

		// Example: couple 2 with increment 1 listens for tooth5 when the chosen tooth is 0 and for
		// tooth4 when it is 1.
		string eventName = this.teethEventBase + (this.couple * 2 + (this.increment + this.tooth) % 2).ToString();

		if (evt.name == eventName) {
			target.enabled = true;
		}
	}
}
