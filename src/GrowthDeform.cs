using UnityEngine;

/// <summary>
/// deformador de imagem pelo growth
/// </summary>
/// 
public class GrowthDeform : MonoBehaviour {
	
	/// <summary>
	/// evento nome que o deform pega do growthManager
	/// </summary>
	/// 
	public string eventName;

	/// <summary>
	/// o deformador a ser modificado no evento
	/// </summary>
	/// 
	public CharacterDeformations deformator;

	/// <summary>
	/// a deformacao que esta alteravel
	/// </summary>
	/// 
	public int deformation;

	/// <summary>
	/// evento de avan?o simples do growthManager capturado
	/// </summary>
	/// <param name="evt">evento.</param>
	/// 
	protected void growthSimpleEvent(GrowthEventSimple.Event evt) {
		// Grows the values array to match deformations, keeps the old values and sets new slots to
		// zero, so indexes up to deformations.Length - 1 stay valid.
		if (deformator.values.Length < deformator.deformations.Length) {
			float[] vals = deformator.values;
			deformator.values = new float[deformator.deformations.Length];
			for (int i = 0; i < vals.Length; ++ i) {
				deformator.values [i] = vals [i];
			}
			for (int i = vals.Length; i < deformator.deformations.Length; ++ i) {
				deformator.values [i] = 0;
			}
		}

		if (evt.name == eventName) {
			// Maps the event parameter from 0 to 1 onto -1 to 1; 0.5 gives 0.
			deformator.values [deformation] = (evt.parameter - .5f) * 2;
			deformator.update ();
		}
	}
}
