using UnityEngine;

/// <summary>
/// Body-shape weights of the baby: values[i] (-1 to 1) is applied to the additive clip named
/// deformations[i]; a value below -1 turns that deformation off.
/// </summary>
public class CharacterDeformations : CharacterModifier
{
	public string[] deformations;
	public float[] values = new float[0];

	protected Character character;

	public override void initialize (Character _character)
	{
		character = _character;
		update ();
	}

	public void update ()
	{
		// Entries past the shorter array are left as they are.
		for (int i = 0; i < Mathf.Min (deformations.Length, values.Length); i++) {
			character.deform (deformations [i], values [i]);
		}
	}
}
