using UnityEngine;

/// <summary>
/// classe que provoca o aumento de peso na medida que os dias se passam
/// </summary>
/// 
public class GrowthWeight : MonoBehaviour {
	
	/// <summary>
	/// nome do evento que essa classe deve reagir
	/// </summary>
	/// 
	public string  eventName;
	/// <summary>
	/// controle sobre quanto o personagem pesa
	/// </summary>
	/// 
	protected BabyData babyData;
	/// <summary>
	/// bridge de status do personagem
	/// </summary>
	/// 
	protected BabyStatusData babyStatusData;
	/// <summary>
	/// tempo que ele pode n?o estar no jogo antes de pegar a sua data de nascimento
	/// </summary>
	/// 
	public    int    startingDays             = 0;
	/// <summary>
	/// string da brige de baby of characthers
	/// </summary>
	/// 
	public    string babyDataString           = "baby";
	/// <summary>
	/// incremento minimo de peso por dia
	/// </summary>
	/// 
	public    float  minimumIncrement         = 0.01f;
	/// <summary>
	/// incremento maximo de peso por dia
	/// </summary>
	/// 
	public    float  maximumIncrement         = 0.04f;
	/// <summary>
	/// dia maximo que o personagem ganha peso
	/// </summary>
	/// 
	public int       maximumDays              = -1;
	/// <summary>
	/// fator de pot?ncia que aumenta o peso do personagem
	/// </summary>
	/// 
	public float     powerFactor              = 1f;
    /// <summary>
    /// bridge com as opcoes dos personagens
    /// </summary>
    /// 
    public  string babyStatusDataString = "babyStatus";
	protected System.Random r = new System.Random();

    /// <summary>
    /// fun??o de teste de crescimento
    /// </summary>
    /// <param name="evt">evento.</param>
    /// 
	protected void growthRepeatedEvent(GrowthEventRepeated.Event evt) {
		if (evt.name == eventName) {
            if (babyData == null)
            {
                babyData = SwapScene.GetScene(transform).data [babyDataString].data as BabyData;
                babyStatusData = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
            }

			// A single random increment per event is used for every day added in this call.
			float incr = (float)r.NextDouble() * (maximumIncrement - minimumIncrement) + minimumIncrement;
			// daysForWeight counts the days already applied, so each day adds weight once across
			// calls.
			int start = startingDays + babyData.daysForWeight;
			int stop = (int)(startingDays + evt.times);
			if (maximumDays != -1) {
				stop = Mathf.Min(stop, maximumDays);
			}

			float divisor = 1;
			if (powerFactor != 1) {
				// A startingDays of 0 counts as 1, so the division below stays finite.
				divisor = Mathf.Pow(Mathf.Max(startingDays, 1), powerFactor);
			}
			for (int i = start; i <= stop; ++ i) {
				// The first day counted only advances the counter and adds no weight.
				if (babyData.daysForWeight != 0) {
					float tincr = incr;
					if (powerFactor != 1) {
						// Scales the increment by (i^p - 1) / startingDays^p. Example: p 2,
						// startingDays 10, day 20 gives 399/100, about 3.99 times.
						tincr *= (Mathf.Pow(i, powerFactor) - 1) / divisor;
					}
					babyData.weight += tincr;
				}
				babyData.daysForWeight ++;
			}
			babyData.change();
		}
	}
}
