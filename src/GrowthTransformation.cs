using UnityEngine;

/// <summary>
/// transformacao de algum grupo por update da modelagem
/// </summary>
/// 
public class GrowthTransformation : MonoBehaviour {
	
	/// <summary>
	/// o nome do evento que o growth manager deve mandar aqui pra ativar o componente
	/// </summary>
	/// 
	public string    eventName;

	/// <summary>
	/// transformacao inicio da movimenta??o
	/// </summary>
	/// 
	public Transform start;

	/// <summary>
	/// transformacao final da movimenta??o
	/// </summary>
	/// 
	public Transform stop;


	/// <summary>
	/// executar a transform
	/// </summary>
	/// <param name="evt"></param>
	/// 
	protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		if (evt.name == eventName) {
			// Position, rotation and scale move from start to stop with the event parameter.
			transform.position = Vector3.Lerp(start.position, stop.position, evt.parameter);
            transform.rotation = Quaternion.Slerp(start.rotation, stop.rotation, evt.parameter);
            transform.localScale = Vector3.Lerp(start.localScale, stop.localScale, evt.parameter);
        }
	}
}
