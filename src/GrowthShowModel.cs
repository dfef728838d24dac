using UnityEngine;

/// <summary>
/// classe de mostrador de objetos de modelagem que reage ao growth
/// </summary>
/// 
public class GrowthShowModel : MonoBehaviour {

	/// <summary>
	/// evento que deve chegar do growth para acionar esse componente
	/// </summary>
	/// 
	public string eventName;

	/// <summary>
	/// renderizador de textura a ser alvo dos efeitos desse componente quando o evento for acionado
	/// </summary>
	/// 
	public Renderer target;

	/// <summary>
	/// flag que indica se quer ou n?o ter os efeitos de cores
	/// </summary>
	/// 
	public bool     changeMaterials = true; 

	/// <summary>
	/// cor do efeito
	/// </summary>
	/// 
	public Color    startColor      = new Color(1,1,1,0);

	/// <summary>
	/// cor final do efeito
	/// </summary>
	/// 
	public Color    endColor        = Color.white;

	/// <summary>
	/// evento de avan?o simples do growthManager capturado
	/// </summary>
	/// <param name="evt">evento.</param>
	/// 
	protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		if (evt.name == eventName) {
			// The renderer is turned on for any matching event and is never turned off here.
			target.enabled = true;
			if (changeMaterials) {
				foreach (var m in target.materials) {
					// Every material takes the same color, from a transparent start to the end
					// color as the parameter goes from 0 to 1.
					m.color = Color.Lerp (startColor, endColor, evt.parameter);
				}
			}
		}
	}
}
