using UnityEngine;

/// <summary>
/// classe que faz a sincroniza??o de texto com as avan?as
/// </summary>
/// 
public class GrowthChangeSyncronizeText : MonoBehaviour {

	/// <summary>
	/// eventos de avan?o dos quais a modelagem se interessa
	/// </summary>
	/// 
	public string eventName;

    /// <summary>
    /// nova string de texto a ser atualizado no texto sincronizado.
    /// </summary>
    /// 
	public string newString;

    /// <summary>
    /// texto sincronizado.
    /// </summary>
    /// 
	public SyncronizeText target;

	/// <summary>
	/// evento de avan?o simples do growthManager capturado
	/// </summary>
	/// <param name="evt">evento.</param>
	/// 
	protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		// Replaces the format of the synced text and redraws it when this growth event arrives.
		if (evt.name == eventName) {
			target.baseString = newString;
            target.update ();
		}
	}


}
