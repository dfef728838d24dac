/*
 * Instantiates a prefab as an extra animated model for a Character and keeps it lined up with a
 * target transform. initialize creates the instance, finds its reference bone and registers it
 * through addModel, so it plays the clip currently at the head of the queue. Unless skipTransforms
 * is set, LateUpdate moves and rotates the instance each frame so the reference bone lands on
 * position. With skipTransforms, the instance is snapped to its parent's origin and the component
 * disables itself.
 */
using UnityEngine;

public class CharacterAddInstance : CharacterModifier
{
	public Transform model;
	public Transform position;
	public string reference;
	public Transform baseAnimation;
	public bool skipTransforms = false;

	[HideInInspector]
    public Animation instance;
	/// <summary>
	/// The bone matched to position each frame, or the instance root when reference is empty.
	/// </summary>
	protected Transform refBone;

	protected Character character;

	public void reinit ()
	{
		if (character == null) {
			return;
		}
		character.removeModel (instance);
		// The old instance is removed from the character before it is destroyed, so no destroyed
		// model is left in the animation list; a component disabled at initialize made none.
		if (instance != null) {
			Destroy (instance.gameObject);
		}
		enabled = true;
		initialize (character);
	}

	public void show (bool visible)
	{
		if (instance == null) {
			return;
		}
		foreach (var renderer in instance.GetComponentsInChildren<Renderer>(true)) {
			renderer.enabled = visible;
		}
	}

	public void hide (int layer)
	{
		if (instance == null) {
			return;
		}
		instance.BroadcastMessage ("hideWithLayer", layer, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A component disabled in Character.Start still stores the character, so reinit can enable it
	/// and build the instance later.
	/// </summary>
	public override void initialize (Character c)
	{
		character = c;
		if (!enabled) {
			return;
		}
		instance = Instantiate (model).GetComponent<Animation> ();
		if (!skipTransforms) {
			refBone = (reference == string.Empty) ? instance.transform : find (instance.transform, reference);	
		}
		character.addModel (instance);
		if (baseAnimation) {
			instance.transform.parent = baseAnimation;
		}
		if (skipTransforms) {
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
		}
		// Stays enabled only when LateUpdate has alignment work to do.
		enabled = !skipTransforms;
	}

	/// <summary>
	/// Searches depth-first and checks each level's direct children before descending into them;
	/// returns null when nothing matches.
	/// </summary>
	protected Transform find (Transform parent, string name)
	{
		if (parent.childCount == 0) {
			return null;
		}
		var c = parent.Find(name);
		if (c != null) {
			return c;
		}
		foreach (Transform t in parent) {
			c = find(t, name);
			if (c != null) {
				return c;
			}
		}
		return null;
	}

	public Transform find (string name)
	{
		return find (instance.transform, name);
	}

	protected void LateUpdate ()
	{
		if (instance == null || skipTransforms) {
			return;
		}
		// Resetting the local transform first means each frame starts from the same base instead
		// of adding up earlier corrections.
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		instance.transform.localScale = Vector3.one;
		// Moves the instance by the offset between refBone and the target, placing the bone on
		// position.
		instance.transform.position -= refBone.position - position.position;
		var q = position.rotation * Quaternion.Inverse (refBone.rotation);
		float angle;
		Vector3 axis;
		q.ToAngleAxis (out angle, out axis);
		// Rotating around the bone's position turns the instance to the target rotation while the
		// bone stays where the translation put it.
		instance.transform.RotateAround (refBone.position, axis, angle);
	}

}
